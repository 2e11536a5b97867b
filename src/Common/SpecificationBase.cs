namespace Common
{
   /*
        https://en.wikipedia.org/wiki/Specification_pattern
    */

   /// <summary>
   /// Base of the specifications: a derived class gives only <see cref="IsSatisfiedBy"/>; the
   /// combinators build the composite specifications around this one and leave it unchanged.
   /// </summary>
   public abstract class SpecificationBase<T> : ISpecification<T>
   {
      /// <summary>
      /// Tells whether the candidate satisfies this specification.
      /// </summary>
      /// <param name="candidate">The object to test.</param>
      public abstract bool IsSatisfiedBy(T candidate);

      /// <summary>
      /// A specification satisfied when both this one and <paramref name="other"/> are.
      /// </summary>
      public ISpecification<T> And(ISpecification<T> other)
      {
         return new AndSpecification<T>(this, other);
      }

      /// <summary>
      /// A specification satisfied when this one is and <paramref name="other"/> is not.
      /// </summary>
      public ISpecification<T> AndNot(ISpecification<T> other)
      {
         return new AndNotSpecification<T>(this, other);
      }

      /// <summary>
      /// A specification satisfied when this one or <paramref name="other"/> (or both) are.
      /// </summary>
      public ISpecification<T> Or(ISpecification<T> other)
      {
         return new OrSpecification<T>(this, other);
      }

      /// <summary>
      /// A specification satisfied when this one is or <paramref name="other"/> is not.
      /// </summary>
      public ISpecification<T> OrNot(ISpecification<T> other)
      {
         return new OrNotSpecification<T>(this, other);
      }

      /// <summary>
      /// A specification satisfied when this one is not.
      /// </summary>
      public ISpecification<T> Not()
      {
         return new NotSpecification<T>(this);
      }
   }
}
