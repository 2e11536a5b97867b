using System;

namespace Common
{
   /// <summary>
   /// 组合谓词。null 谓词视为不存在：null.Or(p) 与 p.Or(null) 都是 p，两者都为 null 时结果为 null。
   /// 组合得到新的谓词，原谓词不变；两边都按 C# 的 &amp;&amp;、|| 短路求值。
   /// </summary>
   public static class PredicateExtensions
   {
      /// <summary>
      /// 且
      /// </summary>
      public static Predicate<T> And<T>(this Predicate<T> one, Predicate<T> another)
      {
         if (one == null) return another;
         if (another == null) return one;
         return x => one(x) && another(x);
      }

      /// <summary>
      /// 或
      /// </summary>
      public static Predicate<T> Or<T>(this Predicate<T> one, Predicate<T> another)
      {
         if (one == null) return another;
         if (another == null) return one;
         return x => one(x) || another(x);
      }
   }
}
