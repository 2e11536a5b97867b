using System.Linq.Expressions;

namespace Common
{
   /// <summary>
   /// A specification that is satisfied when another specification is not.
   /// </summary>
   public class NotSpecification<T> : SpecificationBase<T>
   {
      /// <summary>
      /// The specification to invert the meaning of.
      /// </summary>
      private ISpecification<T> other;

      /// <summary>
      /// Creates a new specification that is satisfied only
      /// when a given speciticiation is not.
      /// </summary>
      /// <param name="other">The specification to invert.</param>
      public NotSpecification(ISpecification<T> other)
      {
         // The wrapped specification is kept by reference, so wrapping a NotSpecification again
         // restores the original result.
         this.other = other;
      }

      /// <summary>
      /// Indicates satisfaction when the constructor-provided
      /// specification does not indicate satisfaction.
      /// </summary>
      /// <param name="candidate">The object to test.</param>
      /// <returns><see langword="true"/> if <paramref name="candidate"/> does not satisfy the
      /// specification provided to the constructor;
      /// <see langword="false"/> otherwise.</returns>
      public override bool IsSatisfiedBy(T candidate)
      {
         // The wrapped specification is evaluated exactly once per call. Any exception it throws
         // propagates unchanged.
         return !other.IsSatisfiedBy(candidate);
      }
   }
}
