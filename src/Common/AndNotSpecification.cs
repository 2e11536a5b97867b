namespace Common
{
   /// <summary>
   /// Same result as AndSpecification with a NotSpecification on the right. Example: spec1 true and
   /// spec2 false gives true; spec1 true and spec2 true gives false.
   /// </summary>
   public class AndNotSpecification<T> : SpecificationBase<T>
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
      public AndNotSpecification(ISpecification<T> left, ISpecification<T> right)
      {
         spec1 = left;
         spec2 = right;
      }

      /// <summary>
      /// Defines the logical condition that is satisfied when
      /// the first specification is satisfied and the second one is not.
      /// </summary>
      /// <param name="candidate">The object to be tested.</param>
      /// <returns><see langword="true"/> if <paramref name="candidate"/> would make
      /// <see cref="spec1"/> return true and <see cref="spec2"/> return false;
      /// <see langword="false"/> otherwise.</returns>
      public override bool IsSatisfiedBy(T candidate)
      {
         // Short-circuits like AndSpecification: spec2 is evaluated only when spec1 is true.
         return spec1.IsSatisfiedBy(candidate) && !spec2.IsSatisfiedBy(candidate);
      }
   }
}
