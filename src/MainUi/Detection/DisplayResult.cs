/*
 * Keeps a UI-bindable, flattened view of one detection result. Each record in the current IResult
 * is expanded into display items and held in AllItems: two items (host and pipe), or three for
 * opening checks. SetResult swaps the result, rebuilds the items and subscribes to the result's
 * add, remove and clear events, so later changes to that result are mirrored here; Clear detaches
 * it. Every change to AllItems is sent through the UI dispatcher, and most operations raise a
 * RecordCount change notification so bound views refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Common;
using Common.Collections;
using Detection;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Threading;

namespace MainUi.Detection
{
    public class DisplayResult : ObservableObject, IDisplayResult
    {
        private IResult _result;

        public IResult Result
        {
            get => _result;
            private set => _result = value;
        }

        /// <summary>
        /// Created once and never replaced, so UI bindings to AllItems stay attached; only its
        /// contents change.
        /// </summary>
        private readonly ObservableCollection<IResultItem> _allItems;

        public ObservableCollection<IResultItem> AllItems => _allItems;

        public DisplayResult()
        {
            _allItems = new ObservableCollection<IResultItem>();
        }

        /// <summary>
        /// Null detaches the current result and empties the view. Passing the result already held
        /// does nothing, so the same handlers are never subscribed twice. Otherwise the old result
        /// is unsubscribed before Result is replaced, because UnBindResult acts on whatever Result
        /// holds at that moment.
        /// </summary>
        public void SetResult(IResult result)
        {
            if (result == null)
            {
                Clear();
                return;
            }
            if (result == Result)
                return;

            UnBindResult();
            Result = result;
            //refresh ui item
            UpdateItems();
            BindResult();

            RaisePropertyChanged(nameof(RecordCount));
        }

        /// <summary>
        /// Null while no result is held, which lets a view tell "no result" apart from a result
        /// with 0 records.
        /// </summary>
        public int? RecordCount => Result?.Count;

        /// <summary>
        /// Unsubscribes first, because once Result is null UnBindResult can no longer reach the old
        /// result's events.
        /// </summary>
        public void Clear()
        {
            UnBindResult();
            Result = null;
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                AllItems.Clear();
                RaisePropertyChanged(nameof(RecordCount));
            });
        }

        /// <summary>
        /// Each record is removed from the underlying result by its two element wrappers, and its
        /// display items are dropped only when that removal succeeds. The count is of items, not
        /// records: a collision record normally accounts for two items, and an opening record for
        /// three.
        /// </summary>
        public int RemoveRecords(params IResultRecord[] resultRecords)
        {
            if (resultRecords.IsEmpty())
                return 0;

            int removeCount = 0;
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                foreach (var resultRecord in resultRecords)
                {
                    bool isSuccess = Result.Remove(resultRecord.ElemWrap1, resultRecord.ElemWrap2);
                    if (isSuccess)
                        removeCount += AllItems.RemoveAll((item) => item.Record.Equals(resultRecord));
                }

                RaisePropertyChanged(nameof(RecordCount));
            });

            return removeCount;
        }

        public void ClearItems()
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() => { AllItems.Clear(); });
        }

        /// <summary>
        /// Clears the underlying result only and does not touch AllItems directly; the bound
        /// ResultCleared handler empties the view if the result raises that event.
        /// </summary>
        public void ClearRecords()
        {
            Result?.Clear();
            RaisePropertyChanged(nameof(RecordCount));
        }

        /// <summary>
        /// BindResult and UnBindResult both act on the current Result and do nothing when it is
        /// null, so they must bracket every change of Result.
        /// </summary>
        private void BindResult()
        {
            if (Result == null)
                return;
            Result.RecordAdded += Result_RecordAdded;
            Result.RecordRemoved += Result_RecordRemoved;
            Result.ResultCleared += Result_ResultCleared;
        }

        private void UnBindResult()
        {
            if (Result == null)
                return;
            Result.RecordAdded -= Result_RecordAdded;
            Result.RecordRemoved -= Result_RecordRemoved;
            Result.ResultCleared -= Result_ResultCleared;
        }

        /// <summary>
        /// Rebuilds from scratch: the old items are dropped and every record of the current result
        /// is expanded again, all within one dispatched action.
        /// </summary>
        private void UpdateItems()
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                AllItems.Clear();

                if (Result != null)
                    foreach (var record in Result.Records)
                    {
                        var items = GetItems(record);

                        AllItems.AddRange(items);
                    }
            });
        }

        /// <summary>
        /// Chooses the expansion by the result's DetectType, so every record must be of the record
        /// class that matches that type; an unknown type throws NotImplementedException. Each item
        /// also gets a back-reference to this DisplayResult.
        /// </summary>
        private IList<IResultItem> GetItems(IResultRecord resultRecord)
        {
            IList<IResultItem> items;
            switch (Result.DetectType)
            {
                case global::Detection.DetectType.Collision:
                    items = GetCollisionItems(resultRecord);
                    break;
                case global::Detection.DetectType.Cross:
                    items = GetCrossItems(resultRecord);
                    break;
                case global::Detection.DetectType.Parallel:
                    items = GetParallelItems(resultRecord);
                    break;
                case global::Detection.DetectType.Opening:
                    items = GetOpeningItems(resultRecord);
                    break;
                default:
                    throw new NotImplementedException();
            }

            items.ForEach((item) => { item.DisplayResult = this; });

            return items;
        }

        /// <summary>
        /// The host item shows ElemWrap1 and the pipe item ElemWrap2; a record of any other class
        /// raises ArgumentException.
        /// </summary>
        private IList<IResultItem> GetCollisionItems(IResultRecord resultRecord)
        {
            var record = resultRecord as CollisionResultRecord;
            if (record == null) throw new ArgumentException("record：类型不正确。");

            IList<IResultItem> items = new List<IResultItem>();

            var hostItem = new CollisionResultItem(ItemType.Host, record);
            hostItem.ElemWrap = record.ElemWrap1;
            items.Add(hostItem);

            var pipeItem = new CollisionResultItem(ItemType.Pipe, record);
            pipeItem.ElemWrap = record.ElemWrap2;
            items.Add(pipeItem);

            return items;
        }

        /// <summary>
        /// Built like the collision items, but both items also carry the Distance from the record's
        /// CrossRuleRecord, read once and copied to the pipe item.
        /// </summary>
        private IList<IResultItem> GetCrossItems(IResultRecord resultRecord)
        {
            var record = resultRecord as CrossResultRecord;
            if (record == null) throw new ArgumentException("record：类型不正确。");

            IList<IResultItem> items = new List<IResultItem>();

            var hostItem = new CrossResultItem(ItemType.Host, record);
            hostItem.ElemWrap = record.ElemWrap1;
            hostItem.Distance = (record.GetRuleRecord() as CrossRuleRecord).Distance;
            items.Add(hostItem);

            var pipeItem = new CrossResultItem(ItemType.Pipe, record);
            pipeItem.ElemWrap = record.ElemWrap2;
            pipeItem.Distance = hostItem.Distance;
            items.Add(pipeItem);

            return items;
        }

        /// <summary>
        /// Same pattern as the cross items, with the Distance taken from a ParallelRuleRecord.
        /// </summary>
        private IList<IResultItem> GetParallelItems(IResultRecord resultRecord)
        {
            var record = resultRecord as ParallelResultRecord;
            if (record == null) throw new ArgumentException("record：类型不正确。");

            IList<IResultItem> items = new List<IResultItem>();

            var hostItem = new ParallelResultItem(ItemType.Host, record);
            hostItem.ElemWrap = record.ElemWrap1;
            hostItem.Distance = (record.GetRuleRecord() as ParallelRuleRecord).Distance;
            items.Add(hostItem);

            var pipeItem = new ParallelResultItem(ItemType.Pipe, record);
            pipeItem.ElemWrap = record.ElemWrap2;
            pipeItem.Distance = hostItem.Distance;
            items.Add(pipeItem);

            return items;
        }

        /// <summary>
        /// After the host and pipe items, adds a third item of type Opening that shows the record's
        /// OpeningElemWrap.
        /// </summary>
        private IList<IResultItem> GetOpeningItems(IResultRecord resultRecord)
        {
            var record = resultRecord as OpeningResultRecord;
            if (record == null) throw new ArgumentException("record：类型不正确。");

            IList<IResultItem> items = new List<IResultItem>();

            var hostItem = new OpeningResultItem(ItemType.Host, record);
            hostItem.ElemWrap = record.ElemWrap1;
            items.Add(hostItem);

            var pipeItem = new OpeningResultItem(ItemType.Pipe, record);
            pipeItem.ElemWrap = record.ElemWrap2;
            items.Add(pipeItem);

            var ruleRecord = record.GetRuleRecord() as OpeningRuleRecord;
            var openingItem = new OpeningResultItem(ItemType.Opening, record);
            openingItem.ElemWrap = record.OpeningElemWrap;
            items.Add(openingItem);

            return items;
        }

        /// <summary>
        /// Builds the items on the calling thread and hands only the finished list to the UI thread
        /// for insertion.
        /// </summary>
        private void AddItems(IResultRecord resultRecord)
        {
            resultRecord.AssertNotNull(nameof(resultRecord));
            var items = GetItems(resultRecord);
            DispatcherHelper.CheckBeginInvokeOnUI(() => { AllItems.AddRange(items); });
        }

        /// <summary>
        /// Removes every item whose Record equals one of the given records without touching the
        /// underlying result. It serves the handler for removals that the result itself reports.
        /// </summary>
        private int RemoveItems(params IResultRecord[] resultRecords)
        {
            if (resultRecords.IsEmpty())
                return 0;

            int removeCount = 0;
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                foreach (var resultRecord in resultRecords)
                {
                    removeCount += AllItems.RemoveAll((item) => item.Record.Equals(resultRecord));
                }
            });

            return removeCount;
        }

        /// <summary>
        /// The sender must be the currently held result, matched by UniqueId; an event from any
        /// other result raises InvalidOperationException instead of altering the view.
        /// </summary>
        private void Result_RecordAdded(object sender, RecordAddedEventArgs e)
        {
            sender.AssertNotNull(nameof(sender));
            e.ResultRecord.AssertNotNull(nameof(e.ResultRecord));
            var result = sender as IResult;
            result.AssertNotNull(nameof(result));
            if (result.UniqueId != Result.UniqueId)
                throw new InvalidOperationException("结果不匹配");

            AddItems(e.ResultRecord);
            RaisePropertyChanged(nameof(RecordCount));
        }

        /// <summary>
        /// Uses the same sender check as additions, then drops the matching items from the view.
        /// </summary>
        private void Result_RecordRemoved(object sender, RecordRemovedEventArgs e)
        {
            sender.AssertNotNull(nameof(sender));
            e.ResultRecord.AssertNotNull(nameof(e.ResultRecord));
            var result = sender as IResult;
            result.AssertNotNull(nameof(result));
            if (result.UniqueId != Result.UniqueId)
                throw new InvalidOperationException("结果不匹配");

            int removeCount = RemoveItems(e.ResultRecord);
            RaisePropertyChanged(nameof(RecordCount));
        }

        /// <summary>
        /// Empties only the view, because the result has already cleared itself.
        /// </summary>
        private void Result_ResultCleared(object sender, EventArgs e)
        {
            sender.AssertNotNull(nameof(sender));
            var result = sender as IResult;
            result.AssertNotNull(nameof(result));
            if (result.UniqueId != Result.UniqueId)
                throw new InvalidOperationException("结果不匹配");

            ClearItems();
            RaisePropertyChanged(nameof(RecordCount));
        }
    }
}
