/*
 * Has the same shape as CrossResultItem: a ResultItemBase plus a plain Distance value. Its setter
 * raises no PropertyChanged and the base refresh method leaves Distance out, so bound views keep
 * the value they first read.
 */
using System.Runtime.CompilerServices;
using Common;
using GalaSoft.MvvmLight;
using RevitCommon;

namespace Detection
{
	/// <summary/>
	public class ParallelResultItem : ResultItemBase
	{
        private double distance;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ParallelResultItem(ItemType itemType, IResultRecord record)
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
