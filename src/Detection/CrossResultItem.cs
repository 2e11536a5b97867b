/*
 * A ResultItemBase that also carries a Distance value. Setting it raises no PropertyChanged, and
 * the base RaisePropertyChanged() leaves Distance out, so this class pushes no later change of it
 * to bound views.
 */
using System.Runtime.CompilerServices;
using Common;
using GalaSoft.MvvmLight;
using RevitCommon;

namespace Detection
{
	/// <summary/>
	public class CrossResultItem : ResultItemBase
	{
        private double distance;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CrossResultItem(ItemType itemType, IResultRecord record)
            : base(itemType, record)
		{
		}

		/// <summary/>
		public double Distance
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return distance;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                distance = value;
            }
        }
	}
}
