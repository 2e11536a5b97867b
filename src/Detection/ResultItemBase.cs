/*
 * Serves as the base for result items shown through data binding. Each item pairs an ItemType and
 * an IResultRecord with an ElemWrap, exposes element details read through that wrapper, and can
 * hold child items to form a tree. Several items can share one record, and renaming through Name
 * updates the shared record and refreshes the other items that show it. The property setters raise
 * no notifications themselves; a row is refreshed through the parameterless RaisePropertyChanged.
 * The constructor does not set ElemWrap or DisplayResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;
using Autodesk.Revit.DB;
using Common;
using GalaSoft.MvvmLight;
using RevitCommon;

namespace Detection
{
    /// <summary>
    /// 检测结果的基类
    /// </summary>
    public abstract class ResultItemBase : ObservableObject, IResultItem
    {
        private IDisplayResult displayResult;
        private ItemType itemType;
        private IResultRecord record;
        private ElemWrap elemWrap;
        /// <summary>
        /// Shared by every result item and filled in asynchronously by the static constructor, so
        /// it can still be null when LinkImage is first read.
        /// </summary>
        private static BitmapImage linkImage;

        #region Properties

        public IDisplayResult DisplayResult
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return displayResult;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                displayResult = value;
            }
        }

        public ItemType ItemType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return itemType;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                itemType = value;
            }
        }

        public IResultRecord Record
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return record;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                record = value;
            }
        }

        public ElemWrap ElemWrap
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return elemWrap;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                elemWrap = value;
            }
        }

        public bool IsLinked
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Dereferences ElemWrap without a null check, unlike the detail properties below,
                // so ElemWrap must be set before IsLinked, LinkImage or IsValid are read.
                return ElemWrap.IsLinked;
            }
        }

        public BitmapImage LinkImage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (!IsLinked)
                {
                    return null;
                }

                return linkImage;
            }
        }

        public virtual string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Only Host rows show the record name; Pipe and Opening rows leave the column blank.
                return ItemType != ItemType.Host ? null : Record.Name;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Record.Name = value;

                // Finds the other items holding the same record, excluding this one through the
                // ElemWrap test, and refreshes them. For example, if two Host items share record R
                // with wrappers W1 and W2, setting Name on the first writes R.Name and raises
                // notifications on the second, whose getter then returns the new text. Nothing is
                // raised here for the item being set, and DisplayResult must already be assigned.
                var list = DisplayResult.AllItems.Where(t => t.Record.Equals(Record) && !t.ElemWrap.Equals(ElemWrap)).ToList();
                list.ForEach(t => t.RaisePropertyChanged());
            }
        }

        public virtual string CategoryName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The element details use null-conditional access, so they read as null while
                // ElemWrap is unset instead of throwing.
                return ElemWrap?.CategoryName;
            }
        }

        public virtual string FamilyName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ElemWrap?.FamilyName;
            }
        }

        public virtual string SymbolName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ElemWrap?.SymbolName;
            }
        }

        public string LevelName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ElemWrap?.LevelName;
            }
        }

        public double? Offset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ElemWrap?.Offset;
            }
        }

        public bool IsValid
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ElemWrap.IsValid;
            }
        }

        #endregion

        #region Ctors

        static ResultItemBase()
        {
            // The image is created through the main dispatcher, so as a WPF object it belongs to
            // that thread; InvokeAsync returns at once, leaving linkImage null until the queued
            // work runs.
            Workspace.MainDispatcher.InvokeAsync(() =>
            {
                linkImage = new BitmapImage(new Uri(@"pack://application:,,,/MainUi;component/Resource/Image/Detect/link_sign_16.png"));
            });
        }

        protected ResultItemBase(ItemType itemType, IResultRecord record)
        {
            record.AssertNotNull("record");

            ItemType = itemType;
            Record = record;
        }

        public void RaisePropertyChanged()
        {
            // Raises only these seven names; IsLinked, LinkImage, IsValid and properties added by
            // subclasses are not refreshed by this call.
            RaisePropertyChanged(nameof(Name));
            RaisePropertyChanged(nameof(CategoryName));
            RaisePropertyChanged(nameof(FamilyName));
            RaisePropertyChanged(nameof(SymbolName));
            RaisePropertyChanged(nameof(LevelName));
            RaisePropertyChanged(nameof(Offset));
            RaisePropertyChanged(nameof(ElemWrap));
        }
        #endregion

        #region IResultItem

        // Implement IResultItem

        public IList<IResultItem> Children { get; } = new List<IResultItem>();

        /// <summary>
        /// 将对象添加到子级节点
        /// </summary>
        public void Add(IResultItem resultItem)
        {
            resultItem.AssertNotNull("resultItem");
            Children.Add(resultItem);
        }

        /// <summary>
        /// Children is created for each instance and is never null, so HasChildren is false for a
        /// fresh item.
        /// </summary>
        public bool HasChildren => Children.Any();
        #endregion
    }
}
