using System.Linq.Expressions;

namespace Common
{
   /*
        https://en.wikipedia.org/wiki/Specification_pattern#Or_(%E2%88%A8)
    */

   /// <summary>
   /// A Specification that is satisfied when either one or both of 
   /// its component specifications are satisfied.
   /// </summary>
   /// <remarks>
   /// <para>
   ///   This class fully supports composition and provides the
   ///   implementation for <see cref="ISpecification{T}.Or(ISpecification{T})"/>.
   /// </para>
   /// </remarks>
   public class OrSpecification<T> : SpecificationBase<T>
   {
      /// <summary>
      /// The left specification in the composition.
      /// </summary>
      private ISpecification<T> spec1;

      /// <summary>
      /// The right specification in the composition.
      /// </summary>
      private ISpecification<T> spec2;

      /// <summary>
      /// Creates a new specification that borrows its logic from
      /// two given specifications.
      /// </summary>
      /// <param name="left">The first specification in the composition.</param>
      /// <param name="right">The two specification in the composition.</param>
      public OrSpecification(ISpecification<T> left, ISpecification<T> right)
      {
         // Both parts are stored as given; either may be any ISpecification, including another
         // composite.
         this.spec1 = left;
         this.spec2 = right;
      }

      /// <summary>
      /// Defines the logical condition that is satisfied when
      /// either one or both original specifications are satisfied.
      /// </summary>
      /// <param name="candidate">The object to be tested.</param>
      /// <returns><see langword="true"/> if <paramref name="candidate"/> would make
      /// either <see cref="spec1"/> or <see cref="spec2"/> (or both) return true;
      /// <see langword="false"/> otherwise.</returns>
      public override bool IsSatisfiedBy(T candidate)
      {
         // || short-circuits: spec2 runs only when spec1 is false. Any side effects or exceptions
         // of spec2 therefore occur only in that case, and its work is skipped whenever spec1
         // already passes.
         return spec1.IsSatisfiedBy(candidate) || spec2.IsSatisfiedBy(candidate);
      }
   }
}
