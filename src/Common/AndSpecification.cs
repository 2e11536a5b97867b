namespace Common
{
   /*
        https://en.wikipedia.org/wiki/Specification_pattern
    */

   /// <summary>
   /// A Specification that is satisfied when both of its component specifications are satisfied.
   /// </summary>
   public class AndSpecification<T> : SpecificationBase<T>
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
      public AndSpecification(ISpecification<T> left, ISpecification<T> right)
      {
         this.spec1 = left;
         this.spec2 = right;
      }

      /// <summary>
      /// Defines the logical condition that is satisfied when
      /// both original specifications are satisfied.
      /// </summary>
      /// <param name="candidate">The object to be tested.</param>
      /// <returns><see langword="true"/> if <paramref name="candidate"/> would make
      /// both <see cref="spec1"/> and <see cref="spec2"/> return true;
      /// <see langword="false"/> otherwise.</returns>
      public override bool IsSatisfiedBy(T candidate)
      {
         // && short-circuits: spec2 runs only when spec1 is true.
         return spec1.IsSatisfiedBy(candidate) && spec2.IsSatisfiedBy(candidate);
      }
   }
}
