/*
 * Combines predicate expression trees into new lambdas. Not wraps the existing body and keeps its
 * parameter. And and Or build a fresh parameter, pass both bodies through a ParameterReplacer
 * built on it, and join them into one single-parameter lambda.
 */
using Common.Specification;
using System;
using System.Linq.Expressions;

namespace Common
{
   public static class SpecificationExpressionExt
   {
      /// <summary>
      /// 取反
      /// </summary>
      /// <typeparam name="T"></typeparam>
      /// <param name="one"></param>
      /// <returns></returns>
      public static Expression<Predicate<T>> Not<T>(this Expression<Predicate<T>> one)
      {
         var param = one.Parameters[0];
         // Reusing one.Parameters[0] suffices here because only one body is involved.
         var unary = Expression.Not(one.Body);
         return Expression.Lambda<Predicate<T>>(unary, param);
      }
      /// <summary>
      /// and 
      /// </summary>
      /// <typeparam name="T"></typeparam>
      /// <param name="one"></param>
      /// <param name="another"></param>
      /// <returns></returns>
      public static Expression<Predicate<T>> And<T>(this Expression<Predicate<T>> one, Expression<Predicate<T>> another)
      {
         var param = Expression.Parameter(typeof(T));
         var replacer = new ParameterReplacer(param);
         // Both bodies go through the one replacer built on param, which is the only parameter the
         // returned lambda declares; any reference a body kept to its own parameter would be left
         // unbound.
         var bodyOne = replacer.Replace(one.Body);
         var bodyAnother = replacer.Replace(another.Body);

         // This uses Expression.And rather than AndAlso, so a compiled delegate evaluates both
         // operands; Or likewise uses the non-short-circuit Expression.Or.
         var binary = Expression.And(bodyOne, bodyAnother);
         return Expression.Lambda<Predicate<T>>(binary, param);
      }

      /// <summary>
      /// 或
      /// </summary>
      /// <typeparam name="T"></typeparam>
      /// <param name="one"></param>
      /// <param name="another"></param>
      /// <returns></returns>
      public static Expression<Predicate<T>> Or<T>(this Expression<Predicate<T>> one, Expression<Predicate<T>> another)
      {
         var param = Expression.Parameter(typeof(T));
         var replacer = new ParameterReplacer(param);
         var bodyOne = replacer.Replace(one.Body);
         var bodyAnother = replacer.Replace(another.Body);

         var binary = Expression.Or(bodyOne, bodyAnother);
         return Expression.Lambda<Predicate<T>>(binary, param);
      }
   }
}
