/*
 * A ResultItemBase that also carries a Size text. Setting Size raises no PropertyChanged, and the
 * base RaisePropertyChanged() covers only its own seven properties, so a Size changed after
 * binding is not pushed to bound views by this class.
 */
using System.Runtime.CompilerServices;
using Common;
using GalaSoft.MvvmLight;
using RevitCommon;

namespace Detection
{
    /// <summary/>
    public class OpeningResultItem : ResultItemBase
    {
        private string size;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OpeningResultItem(ItemType itemType, IResultRecord record)
            : base(itemType, record)
        {
        }

        /// <summary/>
        public string Size
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return size;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                size = value;
            }
        }
    }
}
