using System.Linq.Expressions;

namespace Common.Specification
{
   /// <summary>
   /// 将表达式中的参数全部替换为同一个参数，用于合并两个 lambda 的表达式体
   /// </summary>
   public class ParameterReplacer : ExpressionVisitor
   {
      private readonly ParameterExpression parameter;

      /// <summary>
      /// 构造
      /// </summary>
      /// <param name="parameter">替换后的参数</param>
      public ParameterReplacer(ParameterExpression parameter)
      {
         this.parameter = parameter;
      }

      /// <summary>
      /// 替换表达式中的参数
      /// </summary>
      /// <param name="expression">表达式</param>
      /// <returns>替换了参数的新表达式，原表达式不变</returns>
      public Expression Replace(Expression expression)
      {
         return Visit(expression);
      }

      /// <inheritdoc />
      protected override Expression VisitParameter(ParameterExpression node)
      {
         // Each predicate lambda has one parameter, so every parameter found is the candidate.
         return parameter;
      }
   }
}
