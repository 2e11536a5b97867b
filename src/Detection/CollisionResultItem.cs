/*
 * Adds nothing to ResultItemBase: its constructor only forwards the item type and record, and the
 * base rejects a null record.
 */
using System.Runtime.CompilerServices;
using Common;
using GalaSoft.MvvmLight;
using RevitCommon;

namespace Detection
{
	/// <summary/>
	public class CollisionResultItem : ResultItemBase
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CollisionResultItem(ItemType itemType, IResultRecord record)
            : base(itemType, record)
		{
		}
	}
}
