using System;
using System.Linq.Expressions;

namespace Common
{
   /// <summary>
   /// An empty static class marked obsolete, so any reference to it produces a compiler warning.
   /// </summary>
   [Obsolete("作为扩展方法调用时与 Predicate 类中的扩展方法有二义性")]
   public static class SpecificationExt
   {
   }
}
