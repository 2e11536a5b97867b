/*
 * Runs rule checks over Revit elements. Each granule record names two element kinds, and elements
 * of those kinds are gathered from the host document and, when RevitLink is set, from link
 * instances. Every candidate pair goes to a per-type checker that decides whether to emit a result
 * record. Detect does a full run: it clears the checked-pair cache, rebuilds the granule records,
 * initializes the shared DetectCache and precomputes the pair total used for progress.
 * DetectAddRelated and DetectModifyRelated rerun the same record loop restricted to changed
 * elements, and calls nest from the record loop to host and link passes, then to a cross-product
 * or triangular pair loop. Cancellation through ProgressManager's token is polled at every level
 * and returns partial results; errors either prompt the user through the UI dispatcher or, when
 * AutoDetecting, are logged and skipped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using Autodesk.Revit.DB;
using Common;
using Common.Collections;
using RevitCommon;
using UiCommon;

namespace Detection
{
    /// <summary>
    /// Holds the detection settings (document, rule, range, view, filter name or selection) and a
    /// DetectCache constructed with a reference to this instance. The internal GetLinkInstances and
    /// FilterDocByKind read the range settings at the moment they are called, so they reflect
    /// whatever values are set then.
    /// </summary>
    public class Detector : IDetect
    {
        private readonly Document doc;
        private readonly Guid project_guid;
        /// <summary>
        /// Range view, required when DetectRange is View; it selects the host collector, the link
        /// visibility test and, for 3D views, the export context.
        /// </summary>
        private View view;
        /// <summary>
        /// Separate from View: only its UniqueId is written into each result's DetectInfo.
        /// SetResultParams reads it unconditionally, so it must be set before Detect.
        /// </summary>
        private View detect_view;
        private IRule rule;
        /// <summary>
        /// Created once and refilled by DetectUtils.CreateGranuleRecords on each full Detect;
        /// incremental runs reuse whatever the last full run left here.
        /// </summary>
        private readonly IList<IRuleRecord> granule_records;
        private DetectRange detect_range;
        private readonly DetectCache cache;
        /// <summary>
        /// When true, each link instance in Cache.LinkInstances is checked against the host in
        /// addition to the host-against-host pairs.
        /// </summary>
        private bool revit_link;
        private string selection_filter_name;
        /// <summary>
        /// Filled by the SelectionFilter getter on the first lookup that finds an element.
        /// </summary>
        private SelectionFilterElement selection_filter;
        private ICollection<ElemWrap> selection_elements;

        /// <summary>
        /// Throws DocumentHasNoGuidException when DocInfoManager has no Guid for the document. The
        /// cache is created last, after doc, rule, range and Guid are assigned.
        /// </summary>
        public Detector( Document doc, IRule rule, DetectRange range )
        {
            granule_records = new List<IRuleRecord>();
            detect_check_timer = new Stopwatch();

            doc.AssertNotNull( nameof( doc ) );
            rule.AssertNotNull( nameof( rule ) );
            if (!DocInfoManager.TryGetGuid( doc, out var doc_guid ))
                throw new DocumentHasNoGuidException( "文档没有 Guid" );

            this.doc = doc;
            this.Rule = rule;
            this.DetectRange = range;
            project_guid = doc_guid;
            cache = new DetectCache( this );
        }

        public Document Doc => doc;
        public Guid DocGuid => project_guid;


        public View View
        {
            get => view;
            set => view = value;
        }

        public View DetectView
        {
            get => detect_view;
            set => detect_view = value;
        }


        public IRule Rule
        {
            get => rule;
            set => rule = value;
        }

        internal IList<IRuleRecord> GranuleRecords => granule_records;

        public DetectRange DetectRange
        {
            get => detect_range;
            set => detect_range = value;
        }

        internal DetectCache Cache => cache;

        public bool RevitLink
        {
            get => revit_link;
            set => revit_link = value;
        }

        /// <summary>
        /// When true, no message boxes are shown: an invalid rule passes without notice, and pair
        /// or record exceptions are only logged before moving on.
        /// </summary>
        public bool AutoDetecting { get; set; } = false;

        public ColliderCache ColliderCache => Cache.ColliderCache;

        /// <summary>
        /// Sum of expected pairs computed by PrepareCount; it is the denominator of the progress
        /// fraction in PushProgress.
        /// </summary>
        protected long TotalCheckCount
        {
            get => total_check_count;
            set => total_check_count = value;
        }

        /// <summary>
        /// Reset by PrepareCount and incremented once per examined pair in both pair loops,
        /// including pairs later skipped by the element or checked-set filters.
        /// </summary>
        protected long CheckedCount
        {
            get => checked_count;
            set => checked_count = value;
        }

        /// <summary>
        /// Throws when the document is invalid, the rule is missing or the range is not one of the
        /// four supported values. It also throws when the input a range needs is absent: a name and
        /// valid selection filter for Filter, a non-empty selection for Selection, a valid View for
        /// View. Document needs nothing extra.
        /// </summary>
        protected virtual void Validate()
        {
            Doc.AssertNotNullAndValid( nameof( Doc ) );
            Rule.AssertNotNull( nameof( Rule ) );

            if (DetectRange != DetectRange.Document &&
                DetectRange != DetectRange.View &&
                DetectRange != DetectRange.Filter &&
                DetectRange != DetectRange.Selection)
                throw ExceptionHelper.EnumValueNotFound( typeof( DetectRange ), nameof( DetectRange ) );

            if (DetectRange == DetectRange.Filter)
            {
                SelectionFilterName.AssertNotNullOrEmpty( nameof( SelectionFilterName ) );
                SelectionFilter.AssertNotNullAndValid( nameof( SelectionFilter ) );
            }
            else if (DetectRange == DetectRange.Selection)
                SelectedElements.AssertNotNullOrEmpty( nameof( SelectedElements ) );
            else if (DetectRange == DetectRange.View)
                View.AssertNotNullAndValid( nameof( View ) );

            // An invalid rule is not fatal. The user is only told on the UI thread that invalid
            // filters or categories will be ignored, and the record loop later skips each invalid
            // record.
            if (!IsRuleValid( Rule ) && !AutoDetecting)
            {
                Workspace.MainDispatcher.Invoke( new Action( () =>
                    UiUtil.ShowMessageBox( "使用规则存在无效的过滤器或类别，分析时会忽略无效的项。",
                        "信息", MessageBoxButton.OK, MessageBoxImage.Information ) ), null );
            }
        }

        public string SelectionFilterName
        {
            get => selection_filter_name;
            set => selection_filter_name = value;
        }

        /// <summary>
        /// Returns null outside the Filter range or without a name. Otherwise the lookup result is
        /// stored in selection_filter, so a found element is returned on later calls without
        /// looking it up again; a null result is looked up again next time because ?? only
        /// short-circuits on non-null.
        /// </summary>
        protected SelectionFilterElement SelectionFilter
        {
            get
            {
                if (DetectRange != DetectRange.Filter)
                    return null;

                if (string.IsNullOrEmpty( SelectionFilterName ))
                    return null;

                return selection_filter ??
                       (selection_filter = Doc.GetSelectionFilter( SelectionFilterName ));

            }
        }

        public ICollection<ElemWrap> SelectedElements
        {
            get => selection_elements;
            set => selection_elements = value;
        }


        /// <summary>
        /// Resets DetectInfo, then records the range and the detect view. Filter also stores the
        /// filter name and returns, View stores the range view's UniqueId, and Document or
        /// Selection add nothing more.
        /// </summary>
        protected void SetResultParams( IResult result )
        {
            result.DetectInfo.Reset();
            result.DetectInfo.DetectRange = DetectRange;
            result.DetectInfo.DetectViewUniqueId = DetectView.UniqueId;

            if (DetectRange == DetectRange.Filter)
            {
                result.DetectInfo.SelectionFilterName = SelectionFilterName;
                return;
            }

            if (DetectRange == DetectRange.View)
                result.DetectInfo.ViewUniqueId = View.UniqueId;
        }

        /// <summary>
        /// Full run, and the order matters. Validation comes first, then the checked-pair cache is
        /// cleared so pairs remembered by an earlier run are not skipped. The result is created if
        /// null and then cleared, granule records are rebuilt and the cache is initialized. Only
        /// then does PrepareCount read the filtered sets to compute the progress total. Returns the
        /// records added to result during this run.
        /// </summary>
        public virtual IList<IResultRecord> Detect( IResult result )
        {
            var rule_type = Rule.RuleType;
            string result_type = EnumExt.GetDescription(rule_type);

            Logger.Info( "开始{0}分析，项目名称：“{1}”。", result_type, Doc.Title );

            Logger.Trace( "检查器验证。" );
            Validate();

            Logger.Trace( "清空已检查构件记录缓存。" );
            Cache.CheckedCache.Clear();

            Logger.Trace( "构造或者清空结果对象。" );
            if (result == null)
                result = CreateNewResult( rule_type );

            result.Clear();

            Logger.Trace( "设置检查结果参数。" );
            SetResultParams( result );

            // CheckAndSetOverlaping runs on the freshly built records before any pair loop reads
            // their IsOverlapping flag.
            DetectUtils.CreateGranuleRecords( Rule, GranuleRecords );
            DetectUtils.CheckAndSetOverlaping( GranuleRecords );

            Logger.Trace( "调用规则条目检查。" );
            var watch = new Stopwatch();
            watch.Start();

            Cache.InitializeCache();

            PrepareCount();
            // Null element and link sets mean no restriction: every host pair and, with RevitLink,
            // every cached link instance is checked.
            var ri_list = Detect( GranuleRecords, null, null, result );
            watch.Stop();
            Logger.Info( "所有规则条目检查完成，用时 {0} 秒。", watch.Elapsed.PreciseSeconds() );
            return ri_list;
        }

        /// <summary>
        /// Runs the granule records in order and skips invalid ones with a warning. It stops and
        /// returns what it has on cancellation, on ExitHandlingException from a pair loop, or when
        /// the user answers No after an exception. Under AutoDetecting an exception only abandons
        /// that record. detect_check_timer is restarted here because PushProgress divides by its
        /// elapsed time.
        /// </summary>
        private IList<IResultRecord> Detect( IList<IRuleRecord> granuleRecords, ICollection<ElemWrap> elemSet,
            ICollection<LinkInstanceWrap> linkInsSet, IResult result )
        {
            granuleRecords.AssertNotNull( nameof( granuleRecords ) );
            result.AssertNotNull( nameof( result ) );

            Logger.Trace( "开始分析检查。" );

            detect_check_timer.Restart();

            var stopwatch = new Stopwatch();
            var granule_count = 0;

            var result_infos = new List<IResultRecord>();

            foreach (var granule_record in granuleRecords)
            {
                // Counted before the validity check, so the number logged is the record's 1-based
                // position, skipped records included.
                granule_count++;

                if (!granule_record.IsValid( out var error ))
                {
                    Logger.Warn( "规则条目 {0} 无效，忽略不查。", granule_count );
                    continue;
                }

                stopwatch.Restart();
                try
                {
                    var ri = Detect( granule_record, elemSet, linkInsSet, result );
                    result_infos.AddRange( ri );
                    if (ProgressManager.CancellationTokenSource != null)
                    {
                        if (ProgressManager.CancellationTokenSource.Token.IsCancellationRequested)
                        {
                            detect_check_timer.Stop();

                            return result_infos;
                        }
                    }
                }
                catch (ExitHandlingException)
                {
                    detect_check_timer.Stop();

                    return result_infos;
                }
                catch (Exception ex)
                {
                    // Reached for exceptions from the triangular pair loop, which has no catch of
                    // its own, and for failures outside the cross-product loop's per-pair try
                    // block.
                    var message = ex.Message;
                    Logger.Error( message );
                    if (AutoDetecting)
                        continue;

                    // The dialog runs on the UI thread; Invoke returns object, hence the cast to
                    // MessageBoxResult.
                    var answer = (MessageBoxResult)Workspace.MainDispatcher.Invoke( new Func<MessageBoxResult>( () =>
                        UiUtil.ShowMessageBox( $"分析时发生异常：{message} 要继续吗？", "错误",
                            MessageBoxButton.YesNo, MessageBoxImage.Question ) ), null );
                    if (answer == MessageBoxResult.No)
                    {
                        detect_check_timer.Stop();

                        return result_infos;
                    }
                }
                finally
                {
                    stopwatch.Stop();
                }

                Logger.Info( "规则条目 {0} 检查完成，用时 {1} 秒。", granule_count, stopwatch.Elapsed.PreciseSeconds() );
            }

            detect_check_timer.Stop();

            return result_infos;
        }

        private long total_check_count;
        private long checked_count;
        private readonly Stopwatch detect_check_timer;

        /// <summary>
        /// Sums the expected number of pairs over all records: host pairs plus, with RevitLink,
        /// host-versus-link pairs for each cached link instance. The sum assumes no element or link
        /// restriction, which matches a full run. The incremental entry points do not call this
        /// method, so their progress is measured against the totals left by the last full run.
        /// </summary>
        private void PrepareCount()
        {
            CheckedCount = 0;
            TotalCheckCount = 0;

            long sum = 0;
            foreach (var recordInfo in GranuleRecords)
            {
                sum += GetCheckCount( null, null, recordInfo );

                if (RevitLink)
                {
                    foreach (var instance in Cache.LinkInstances)
                    {
                        sum += GetCheckCount( null, instance, recordInfo );
                    }
                }
            }

            TotalCheckCount = sum;
        }


        /// <summary>
        /// elemSet and linkInsSet restrict an incremental run. The host pass runs when nothing is
        /// restricted or when changed host elements are given; when only link instances are given
        /// it is skipped.
        /// </summary>
        private IList<IResultRecord> Detect( IRuleRecord granuleRecord, ICollection<ElemWrap> elemSet,
            ICollection<LinkInstanceWrap> linkInsSet, IResult result )
        {
            granuleRecord.AssertNotNull( nameof( granuleRecord ) );
            result.AssertNotNull( nameof( result ) );

            var revit_elems = elemSet != null || linkInsSet != null;
            var record_list = new List<IResultRecord>();
            if (!revit_elems || elemSet != null)
            {
                var res_list = Detect( null, null, granuleRecord, elemSet, result );

                record_list.AddRange( res_list );
                if (ProgressManager.CancellationTokenSource != null)
                {
                    if (ProgressManager.CancellationTokenSource.Token.IsCancellationRequested)
                    {
                        return record_list;
                    }
                }
            }

            if (!RevitLink)
                return record_list;

            // Each cached instance gets an element restriction chosen from the two sets. With
            // neither set, everything is checked. With only link instances, listed instances are
            // checked fully and the rest are skipped. With only elements, every instance is
            // checked but only for pairs touching those elements. With both, listed instances are
            // checked fully and the others are restricted to the elements. Example: elemSet {A}
            // and linkInsSet {L1} check L1 in full and L2 only for pairs involving A.
            foreach (var instance in Cache.LinkInstances)
            {
                ICollection<ElemWrap> singleInstanceElemSet;
                if (elemSet == null)
                {
                    if (linkInsSet == null)
                    {
                        singleInstanceElemSet = null;
                    }
                    else
                    {
                        if (!linkInsSet.Contains( instance ))
                            continue;

                        singleInstanceElemSet = null;
                    }
                }
                else
                {
                    if (linkInsSet == null)
                    {
                        singleInstanceElemSet = elemSet;
                    }
                    else
                    {
                        if (linkInsSet.Contains( instance ))
                        {
                            singleInstanceElemSet = null;
                        }
                        else
                        {
                            singleInstanceElemSet = elemSet;
                        }
                    }
                }

                var res_list = Detect( null, instance, granuleRecord, singleInstanceElemSet, result );

                record_list.AddRange( res_list );
                if (ProgressManager.CancellationTokenSource != null)
                {
                    if (ProgressManager.CancellationTokenSource.Token.IsCancellationRequested)
                    {
                        return record_list;
                    }
                }
            }

            return record_list;
        }

        /// <summary>
        /// Chooses the element sets for one pass. Every call in this class passes null as
        /// linkInstance1 and either null (host only) or a link instance as linkInstance2. When the
        /// instances are equal, same kinds go to the triangular loop and different kinds to the
        /// cross product. Otherwise two cross products run: host Kind1 against link Kind2, then
        /// link Kind1 against host Kind2.
        /// </summary>
        private IList<IResultRecord> Detect( LinkInstanceWrap linkInstance1, LinkInstanceWrap linkInstance2,
            IRuleRecord granuleRecord,
            ICollection<ElemWrap> elemSet,
            IResult result )
        {
            granuleRecord.AssertNotNull( nameof( granuleRecord ) );
            result.AssertNotNull( nameof( result ) );

            var instance_filter_result = Cache.FilteredCache.GetOrCreateInstanceCache( linkInstance1 );
            var linkInstance_filter_result = Cache.FilteredCache.GetOrCreateInstanceCache( linkInstance2 );

            // TryGetValue leaves a set null when its kind is absent from the instance's cache, and
            // the pair loops assert that their sets are non-null.
            instance_filter_result.TryGetValue( granuleRecord.Kind1, out var ins_kind1_set );
            instance_filter_result.TryGetValue( granuleRecord.Kind2, out var ins_kind2_set );
            linkInstance_filter_result.TryGetValue( granuleRecord.Kind1, out var link_ins_kind1_set );
            linkInstance_filter_result.TryGetValue( granuleRecord.Kind2, out var link_ins_kind2_set );

            // For a record flagged as overlapping, CheckedCache supplies one CheckedSet per
            // instance pair, shared by every overlapping record for that pair and cleared at the
            // start of each full Detect.
            CheckedSet checkedSet = null;
            if (granuleRecord.IsOverlapping)
                checkedSet = Cache.CheckedCache.GetOrCreateCheckedCache( linkInstance1, linkInstance2 );


            var result_infos = new List<IResultRecord>();
            // Both arguments null means a host-against-host pass.
            if (Equals( linkInstance1, linkInstance2 ))
            {
                if (granuleRecord.IsTwoKindsSame())
                {
                    var res_list = Detect( granuleRecord, checkedSet,
                        ins_kind1_set,
                        elemSet, result );
                    result_infos.AddRange( res_list );
                }
                else
                {
                    var res_list = Detect( granuleRecord, checkedSet,
                        ins_kind1_set, ins_kind2_set,
                        elemSet,
                        result );
                    result_infos.AddRange( res_list );
                    if (ProgressManager.CancellationTokenSource != null)
                    {
                        if (ProgressManager.CancellationTokenSource.Token.IsCancellationRequested)
                        {
                            return result_infos;
                        }
                    }
                }
            }
            else
            {
                // In the link case with overlapping kinds and no cached set, a fresh set is shared
                // by both cross-product passes. It keeps an element pair added in the first pass
                // from being checked again in the second, and it lives only for this call.
                var check_set = checkedSet;
                if (RevitLink && check_set == null &&
                    granuleRecord.Kind1.Overlaps( granuleRecord.Kind2 ))
                    check_set = new CheckedSet() { RequireUnorderedIdPair = true };

                var res_list = Detect( granuleRecord, check_set,
                    ins_kind1_set, link_ins_kind2_set,
                    elemSet,
                    result );
                result_infos.AddRange( res_list );
                if (ProgressManager.CancellationTokenSource != null)
                {
                    if (ProgressManager.CancellationTokenSource.Token.IsCancellationRequested)
                    {
                        return result_infos;
                    }
                }

                var res_list2 = Detect( granuleRecord, check_set,
                    link_ins_kind1_set, ins_kind2_set,
                    elemSet,
                    result );
                result_infos.AddRange( res_list2 );
                if (ProgressManager.CancellationTokenSource != null)
                {
                    if (ProgressManager.CancellationTokenSource.Token.IsCancellationRequested)
                    {
                        return result_infos;
                    }
                }
            }

            return result_infos;
        }

        /// <summary>
        /// Checks every elem1 in elemSet1 against every elem2 in elemSet2, building one checker per
        /// elem1 and reusing it for every elem2. A pair is skipped when revitElemSet is given and
        /// neither element is a host member of it, or when checkedSet already holds it. A record is
        /// added to result and to the returned list only when result.Exists reports false.
        /// </summary>
        private IList<IResultRecord> Detect( IRuleRecord granuleRecord, CheckedSet checkedSet,
            ICollection<ElemWrap> elemSet1, ICollection<ElemWrap> elemSet2,
            ICollection<ElemWrap> revitElemSet, IResult result )
        {
            granuleRecord.AssertNotNull( nameof( granuleRecord ) );
            elemSet1.AssertNotNull( nameof( elemSet1 ) );
            elemSet2.AssertNotNull( nameof( elemSet2 ) );
            result.AssertNotNull( nameof( result ) );

            var list = new List<IResultRecord>();
            foreach (var elem1 in elemSet1)
            {
                var detectOne = CreateDetectOne( granuleRecord, elem1 );
                foreach (var elem2 in elemSet2)
                {
                    if (ProgressManager.CancellationTokenSource != null)
                    {
                        var token = ProgressManager.CancellationTokenSource.Token;
                        if (token.IsCancellationRequested)
                        {
                            Logger.Warn( "检查被取消。" );
                            return list;
                        }
                    }

                    // Counted before any skip, so progress advances over the same pair total that
                    // PrepareCount computed.
                    CheckedCount++;
                    PushProgress();

                    if (revitElemSet != null)
                    {
                        // Linked elements never count as members of revitElemSet, so a pair passes
                        // this filter only through a changed host element; link-side changes are
                        // handled by the per-instance choice in the caller.
                        var elem1_has = false;
                        if (!elem1.IsLinked)
                            elem1_has = revitElemSet.Contains( elem1 );

                        var elem2_has = false;
                        if (!elem2.IsLinked)
                            elem2_has = revitElemSet.Contains( elem2 );

                        if (!elem1_has && !elem2_has)
                            continue;
                    }

                    // Add returning false means the pair was already recorded, so it is not
                    // checked again.
                    if (checkedSet != null && !checkedSet.Add( elem1, elem2 ))
                        continue;

                    IResultRecord record = null;
                    try
                    {
                        record = CheckOne( detectOne, elem2 );
                    }
                    catch (Exception ex)
                    {
                        var message = ex.Message;
                        Logger.Error( message );
                        if (AutoDetecting)
                            continue;

                        // On No with a token, cancelling it makes the next pair check return.
                        // Without a token, ExitHandlingException ends the whole run in the record
                        // loop, which returns what was gathered.
                        var answer = (MessageBoxResult)Workspace.MainDispatcher.Invoke( new Func<MessageBoxResult>( () =>
                            UiUtil.ShowMessageBox( $"分析时发生异常：{message} 要继续吗？", "错误",
                                MessageBoxButton.YesNo, MessageBoxImage.Question ) ), null );
                        if (answer == MessageBoxResult.No)
                        {
                            if (ProgressManager.CancellationTokenSource != null)
                            {
                                ProgressManager.CancellationTokenSource.Cancel();
                                continue;
                            }

                            throw new ExitHandlingException();
                        }
                    }

                    if (record != null && !result.Exists( record ))
                    {
                        result.Add( record );
                        list.Add( record );
                    }
                }
            }

            return list;
        }


        /// <summary>
        /// Checks same-kind pairs from one set. It copies the set to a list and pairs index i with
        /// every later index j, so each unordered pair is visited once and no element meets itself.
        /// For 4 elements that is 3+2+1 = 6 pairs, matching n*(n-1)/2 in GetCheckCount. Throws
        /// ArgumentException when the record's two kinds differ. Unlike the cross-product loop it
        /// has no per-pair catch.
        /// </summary>
        private IList<IResultRecord> Detect( IRuleRecord granuleRecord, CheckedSet checkedSet,
            ICollection<ElemWrap> elemSet,
            ICollection<ElemWrap> revitElemSet, IResult result )
        {
            granuleRecord.AssertNotNull( nameof( granuleRecord ) );
            if (granuleRecord.Kind1.Equals( granuleRecord.Kind2 ) == false)
                throw new ArgumentException( "规则条目的 Kind1 与 Kind2 必须相同。" );

            elemSet.AssertNotNull( nameof( elemSet ) );
            result.AssertNotNull( nameof( result ) );

            var list = new List<IResultRecord>();

            var ordered_list = elemSet.ToList();
            var count = ordered_list.Count;
            // The last element has no later partner, hence count - 1; with zero or one element the
            // body never runs.
            for (var i = 0; i < count - 1; i++)
            {
                var elem1 = ordered_list[i];
                var detectOne = CreateDetectOne( granuleRecord, elem1 );

                for (var j = i + 1; j < count; j++)
                {
                    if (ProgressManager.CancellationTokenSource != null)
                    {
                        if (ProgressManager.CancellationTokenSource.Token.IsCancellationRequested)
                        {
                            Logger.Warn( "检查被取消。" );
                            return list;
                        }
                    }

                    CheckedCount++;
                    PushProgress();

                    var elem2 = ordered_list[j];

                    if (revitElemSet != null)
                    {
                        var elem1_has = false;
                        if (!elem1.IsLinked)
                            elem1_has = revitElemSet.Contains( elem1 );

                        var elem2_has = false;
                        if (!elem2.IsLinked)
                            elem2_has = revitElemSet.Contains( elem2 );

                        if (!elem1_has && !elem2_has)
                            continue;
                    }

                    if (checkedSet != null && !checkedSet.Add( elem1, elem2 ))
                        continue;

                    var record = CheckOne( detectOne, elem2 );
                    if (record != null && !result.Exists( record ))
                    {
                        list.Add( record );
                        result.Add( record );
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Predicts the pairs the matching Detect overload visits with no restriction. Same kinds
        /// in one instance give n*(n-1)/2, and different kinds give n1*n2. Across instances it is
        /// host Kind1 times link Kind2 plus link Kind1 times host Kind2. Example: 5 same-kind host
        /// elements give 10, while 3 host and 4 link elements, plus 2 link and 6 host, give 12+12 =
        /// 24.
        /// </summary>
        private long GetCheckCount( LinkInstanceWrap linkInstance1, LinkInstanceWrap linkInstance2,
            IRuleRecord granuleRecord )
        {
            granuleRecord.AssertNotNull( nameof( granuleRecord ) );

            var instance_filter_cache = Cache.FilteredCache.GetOrCreateInstanceCache( linkInstance1 );
            var linkInstance_filter_cache = Cache.FilteredCache.GetOrCreateInstanceCache( linkInstance2 );

            instance_filter_cache.TryGetValue( granuleRecord.Kind1, out var instance_kind_1_set );
            instance_filter_cache.TryGetValue( granuleRecord.Kind2, out var instance_kind_2_set );
            linkInstance_filter_cache.TryGetValue( granuleRecord.Kind1, out var linked_kind_1_set );
            linkInstance_filter_cache.TryGetValue( granuleRecord.Kind2, out var linked_kind_2_set );


            long count = 0;
            if (Equals( linkInstance1, linkInstance2 ))
            {
                if (granuleRecord.IsTwoKindsSame())
                {
                    count += instance_kind_1_set.Count * (instance_kind_1_set.Count - 1) / 2;
                }
                else
                {
                    count += instance_kind_1_set.Count * instance_kind_2_set.Count;
                }
            }
            else
            {
                count += instance_kind_1_set.Count * linked_kind_2_set.Count;
                count += linked_kind_1_set.Count * instance_kind_2_set.Count;
            }

            return count;
        }

        /// <summary>
        /// Runs the checker on one pair. A failing Check is logged with the record and element ids
        /// and treated as no hit, so it never reaches the pair loops' catch blocks. On a hit, a
        /// record of the rule record's detect type is built and tagged with that record's UniqueId;
        /// opening rules also get opening data attached.
        /// </summary>
        private IResultRecord CheckOne( IDetectOne detectOne, ElemWrap elem2 )
        {
            detectOne.AssertNotNull( nameof( detectOne ) );
            elem2.AssertNotNull( nameof( elem2 ) );

            var ruleRecord = detectOne.RuleRecord;
            var elem1 = detectOne.Elem;

            try
            {
                if (!detectOne.Check( elem2 ))
                    return null;
            }
            catch (Exception exception)
            {
                var logInfo = MakeRuleRecordElemFailLog( ruleRecord, elem1, elem2, exception );
                Logger.Error( logInfo );
                return null;
            }

            var record = MakeResultRecord( ruleRecord.DetectType, elem1, elem2, detectOne.ResultAppendage );
            record.RuleRecordId = ruleRecord.UniqueId;

            if (Rule.RuleType == DetectType.Opening)
                DetectUtils.HandleOpeningData( record, detectOne );

            return record;
        }

        /// <summary>
        /// Incremental run for added elements. Cache.SeparateLinkInstances sees the set before its
        /// emptiness test, an empty set becomes null (no host restriction), and link instances are
        /// passed only when RevitLink is on. result is not cleared, so existing records stay and
        /// repeats are dropped by result.Exists.
        /// </summary>
        public virtual IList<IResultRecord> DetectAddRelated( IResult result, ISet<ElemWrap> addRelated )
        {
            result.AssertNotNull( nameof( result ) );

            var instanceSet = Cache.SeparateLinkInstances( addRelated );

            return Detect( result, addRelated.IsEmpty() ? null : addRelated,
                RevitLink ? instanceSet : null );
        }

        /// <summary>
        /// Appends the changed elements and link instances to the cache before running the record
        /// loop restricted to them; the pair loops draw their element sets from that cache.
        /// </summary>
        private IList<IResultRecord> Detect( IResult result, ICollection<ElemWrap> elemSet,
            ICollection<LinkInstanceWrap> linkInsSet )
        {
            result.AssertNotNull( nameof( result ) );

            if (elemSet != null)
                Cache.AppendElements( elemSet );
            if (linkInsSet != null)
                Cache.AppendLinkInstances( linkInsSet );

            return Detect( GranuleRecords, elemSet, linkInsSet, result );
        }


        /// <summary>
        /// Changed elements are removed from the cache here and appended again by the shared Detect
        /// before rechecking. The null-or-set choice is made before RemoveElements runs. Link
        /// instances leave the cache only when RevitLink is on, but instanceCache is passed on
        /// either way; the per-record pass ignores link instances when RevitLink is off.
        /// </summary>
        public IList<IResultRecord> DetectModifyRelated( IResult result, ISet<ElemWrap> modifyRelated )
        {
            result.AssertNotNull( nameof( result ) );

            var instanceCache = Cache.SeparateLinkInstances( modifyRelated );
            var set = modifyRelated.IsEmpty() ? null : modifyRelated;

            Cache.RemoveElements( modifyRelated );
            if (RevitLink && instanceCache != null)
                Cache.RemoveLinkInstances( instanceCache );

            return Detect( result, set, instanceCache );
        }

        /// <summary>
        /// Only updates the cache; no detection runs and no result is touched here.
        /// </summary>
        public void DetectDeleteRelated( ISet<ElemWrap> deleteSet )
        {
            deleteSet.AssertNotNull( nameof( deleteSet ) );

            var instanceCache = Cache.SeparateLinkInstances( deleteSet );
            Cache.RemoveElements( deleteSet );
            if (RevitLink && instanceCache != null)
                Cache.RemoveLinkInstances( instanceCache );
        }

        /// <summary>
        /// One checker per first element, chosen by the record's detect type; any other type throws
        /// InvalidOperationException.
        /// </summary>
        private IDetectOne CreateDetectOne( IRuleRecord ruleRecord, ElemWrap elem )
        {
            ruleRecord.AssertNotNull( nameof( ruleRecord ) );

            switch (ruleRecord.DetectType)
            {
                case DetectType.Collision:
                    return new DetectOneCollision( elem, this, ruleRecord );
                case DetectType.Parallel:
                    return new DetectOneParallel( elem, this, ruleRecord );
                case DetectType.Cross:
                    return new DetectOneCross( elem, this, ruleRecord );
                case DetectType.Opening:
                    return new DetectOneOpening( elem, this, ruleRecord );
            }

            throw new InvalidOperationException( "不支持的规则条目类别。" );
        }

        /// <summary>
        /// Used only when Detect receives a null result; the result type follows the rule's type,
        /// not a record's.
        /// </summary>
        private IResult CreateNewResult( DetectType type )
        {
            switch (type)
            {
                case DetectType.Collision:
                    return new CollisionResult( Doc, Rule );
                case DetectType.Parallel:
                    return new ParallelResult( Doc, Rule );
                case DetectType.Cross:
                    return new CrossResult( Doc, Rule );
                case DetectType.Opening:
                    return new OpeningResult( Doc, Rule );
            }

            throw new InvalidOperationException( "不支持的规则条目类别。" );
        }

        /// <summary>
        /// Only collision records carry a position, taken from the checker's appendage when one
        /// exists.
        /// </summary>
        private IResultRecord MakeResultRecord( DetectType detectType, ElemWrap elem1, ElemWrap elem2,
            ResultAppendage appendage )
        {
            switch (detectType)
            {
                case DetectType.Collision:
                    var rrc = new CollisionResultRecord( elem1, elem2 );
                    rrc.Position = appendage?.Position;
                    return rrc;

                case DetectType.Parallel:
                    return new ParallelResultRecord( elem1, elem2 );
                case DetectType.Cross:
                    return new CrossResultRecord( elem1, elem2 );
                case DetectType.Opening:
                    return new OpeningResultRecord( elem1, elem2 );
            }

            throw new InvalidOperationException( "不支持的规则条目类别。" );
        }

        /// <summary>
        /// Lists link instances in range: all in the document, those in the range view, or the
        /// distinct instances owning selected linked elements. Filter yields an empty list, so a
        /// filter range checks host elements only. Each goto ends at the Filter label's return.
        /// </summary>
        internal IList<LinkInstanceWrap> GetLinkInstances()
        {
            var list = new List<LinkInstanceWrap>();

            switch (DetectRange)
            {
                case DetectRange.Document:
                    list.AddRange( Doc.GetLinkInstances().Select( a => (LinkInstanceWrap)a ) );
                    goto case DetectRange.Filter;
                case DetectRange.View:
                    list.AddRange( View.GetLinkInstances().Select( a => (LinkInstanceWrap)a ) );
                    goto case DetectRange.Filter;
                case DetectRange.Selection:
                    var hashSet = new HashSet<LinkInstanceWrap>();
                    foreach (var elemWrap in SelectedElements)
                    {
                        if (elemWrap.IsLinked)
                        {
                            hashSet.Add( elemWrap.LinkInstanceWrap );
                        }
                    }

                    list.AddRange( hashSet );
                    goto case DetectRange.Filter;
                case DetectRange.Filter:
                    return list;
                default:
                    throw new ArgumentOutOfRangeException( nameof( DetectRange ), DetectRange, "不支持的检查范围。" );
            }
        }


        /// <summary>
        /// Host collector for the range, excluding element types. For Filter and Selection an empty
        /// id list gets InvalidElementId added, so the collector is built from a non-empty list
        /// that matches no real element.
        /// </summary>
        private FilteredElementCollector GeAllElemCollector()
        {
            FilteredElementCollector col;
            switch (DetectRange)
            {
                case DetectRange.Document:
                    col = new FilteredElementCollector( Doc );
                    break;

                case DetectRange.View:
                    col = new FilteredElementCollector( Doc, View.Id );
                    break;

                case DetectRange.Filter:
                    var idSet = SelectionFilter.GetElementIds();
                    if (idSet.IsEmpty())
                        idSet.Add( ElementId.InvalidElementId );

                    col = new FilteredElementCollector( Doc, idSet );
                    break;

                case DetectRange.Selection:
                    var elemIdList = SelectedElements.Select( a => a.Id ).ToList();
                    if (elemIdList.IsEmpty())
                        elemIdList.Add( ElementId.InvalidElementId );

                    col = new FilteredElementCollector( Doc, elemIdList );
                    break;
                default:
                    throw new ArgumentException( "DetectRange" );
            }

            col = col.WhereElementIsNotElementType();
            return col;
        }


        /// <summary>
        /// Collector for one link's document, or null when nothing of that link is in range. In a
        /// 3D view the export context supplies the link's elements; in other views the whole link
        /// document is used only if the link instance is visible. Selection uses that link's cached
        /// selected elements, and Filter throws.
        /// </summary>
        private FilteredElementCollector GetLinkAllElemCollector( LinkInstanceWrap linkInstance )
        {
            linkInstance.AssertNotNull( nameof( linkInstance ) );

            FilteredElementCollector col;
            switch (DetectRange)
            {
                case DetectRange.Document:
                    col = new FilteredElementCollector( linkInstance.LinkDocument );
                    break;
                case DetectRange.View:
                    if (View is View3D)
                    {
                        var set = GetLinkAllElemIn3DView( linkInstance );
                        if (set == null)
                            return null;

                        col = new FilteredElementCollector( linkInstance.LinkDocument,
                            set.Select( a => a.Id ).ToList() );
                    }
                    else
                    {
                        var visible = View.IsHostElemVisible( linkInstance.RevitLinkInstance );
                        if (visible)
                            col = new FilteredElementCollector( linkInstance.LinkDocument );
                        else
                        {
                            return null;
                        }
                    }

                    break;
                case DetectRange.Selection:
                    col = new FilteredElementCollector( linkInstance.LinkDocument,
                        Cache.LinkSelectionCache[linkInstance].Select( a => a.Id ).ToList() );
                    break;
                default:
                    throw new ArgumentException( "DetectRange" );
            }

            col = col.WhereElementIsNotElementType();
            return col;
        }

        /// <summary>
        /// Gathers the elements of one kind from the host (null linkInstance) or from one link,
        /// wrapped with that link. A null link collector yields an empty set. Wall categories go
        /// through the stacked-wall helper, other categories are widened by ExtendCategory, and
        /// filter kinds apply their categories and optional element filter. The outcome is narrowed
        /// to categories the rule type supports and, when the rule has a piping criterion, to
        /// elements it matches.
        /// </summary>
        internal ISet<ElemWrap> FilterDocByKind( LinkInstanceWrap linkInstance, IKind kind )
        {
            kind.AssertNotNull( nameof( kind ) );

            FilteredElementCollector col = null;
            ICollection<ElemWrap> setResult = null;

            if (linkInstance == null)
            {
                col = GeAllElemCollector();
            }
            else
            {
                switch (DetectRange)
                {
                    case DetectRange.Document:
                    case DetectRange.View:
                    case DetectRange.Selection:
                        col = GetLinkAllElemCollector( linkInstance );
                        break;
                    default:
                        // The Filter range has no link collector; GetLinkInstances returns no
                        // instances for it.
                        throw new NotSupportedException( "不支持的 DetectRange。" );
                }

                if (col == null)
                    return new HashSet<ElemWrap>();
            }

            switch (kind)
            {
                case CategoryKind _ck:

                    if (_ck.Category == BuiltInCategory.OST_Walls)
                        setResult = DetectUtils.FilterByKindIncludingStackedWall( col, kind, linkInstance );
                    else
                    {
                        var tSet = CategoryUtil.ExtendCategory( _ck.Category );
                        setResult = col.OfCategories( tSet )
                            .Select( x => ElemWrap.Create( x, linkInstance ) ).ToList();
                    }

                    break;
                case FilterKind _fk:
                    var filter_model = _fk.FilterModel;
                    if (filter_model.BuiltInCategorySet.Contains( BuiltInCategory.OST_Walls ))
                        setResult = DetectUtils.FilterByKindIncludingStackedWall( col, kind, linkInstance );
                    else
                    {
                        col = col.OfCategories( _fk.FilterModel.BuiltInCategoryList );
                        var elementFilter = _fk?.FilterModel?.FilterModel?.ElementFilter;
                        if (elementFilter != null)
                            col = col.WherePasses( elementFilter );

                        setResult = col.Select( x => ElemWrap.Create( x, linkInstance ) ).ToList();
                    }

                    break;
                default:
                    throw new NotSupportedException( "不支持的操作。" );
            }

            var supported_category_set = RuleCategoryManager.GetSupportedCategories( Rule.RuleType ).ToHashSet();
            setResult = setResult.Where( a => supported_category_set.Contains( a.BuiltInCategory ) ).ToList();

            var criterion = Rule?.PipingCriterion;
            if (criterion != null)
                setResult = setResult.Where( a => criterion.IsMatch( a.Elem ) ).ToList();

            return setResult.ToHashSet();
        }

        /// <summary>
        /// When set, this static context is used by every detector in place of one computed from
        /// the view.
        /// </summary>
        public static ViewExportContext ViewExportContext { get; set; }

        private Getter<ViewExportContext> context_provider;

        /// <summary>
        /// Computed once per detector on the UI thread through the dispatcher and kept in
        /// context_provider. Only 3D views are supported; others throw ArgumentException.
        /// </summary>
        private ViewExportContext GetExportContext()
        {
            if (ViewExportContext != null)
                return ViewExportContext;

            if (!Getter.HasValue(context_provider))
            {
                switch (View)
                {
                    case View3D view3D:
                        var context = null as ViewExportContext;
                        Workspace.MainDispatcher.Invoke( new Action( () =>
                        {
                            context = view3D.GetExportContext();
                        } ), null );

                        Getter.SetValue( ref context_provider, context );
                        break;

                    default:
                        throw new ArgumentException( "非 View3D 不能执行 CustomExporter。" );
                }
            }

            return context_provider.Value;
        }

        /// <summary>
        /// Returns null when there is no context or the link has no elements in it, which
        /// GetLinkAllElemCollector turns into nothing in range.
        /// </summary>
        private ISet<ElemWrap> GetLinkAllElemIn3DView( LinkInstanceWrap linkInstance )
        {
            var instance_context = GetExportContext();
            if (instance_context == null)
                return null;

            var set = instance_context.GetInstanceElemWraps( linkInstance );
            if (!set.IsEmpty())
                return set;

            return null;
        }

        /// <summary>
        /// Loads the rule filters through RuleFilterManager, then throws RuleRecordException for
        /// the first invalid record.
        /// </summary>
        private void AssertValidRuleRecords( IRule rule )
        {
            rule.AssertNotNull( nameof( rule ) );

            RuleFilterManager.Load();

            foreach (var granule in rule.Records)
            {
                if (!granule.IsValid( out var error ))
                    throw new RuleRecordException( granule, error );
            }
        }

        /// <summary>
        /// Walks the records like AssertValidRuleRecords but returns false at the first invalid one
        /// instead of throwing.
        /// </summary>
        private bool IsRuleValid( IRule rule )
        {
            rule.AssertNotNull( nameof( rule ) );

            RuleFilterManager.Load();

            foreach (var granule in rule.Records)
            {
                if (!granule.IsValid(out _))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Builds one log line with the record id, both kind names, both element ids and the
        /// exception message.
        /// </summary>
        private string MakeRuleRecordElemFailLog( IRuleRecord ruleRecord, ElemWrap elem1, ElemWrap elem2,
            Exception exception )
        {
            var strBuilder = new StringBuilder();
            strBuilder.Append( $"规则条目：{ruleRecord.UniqueId}, " +
                               $"Kind1：{ruleRecord.Kind1.Name}，Kind2：{ruleRecord.Kind2.Name}；" );

            strBuilder.Append( $"Id1：{elem1.IdValue}，Id2：{elem2.IdValue}，" +
                               $"异常信息：{exception.Message}" );

            return strBuilder.ToString();
        }


        /// <summary>
        /// Last whole percent sent to ProgressManager; PushProgress forwards only when the percent
        /// rises above it, so there is at most one update per whole percent.
        /// </summary>
        private int progress_oldValue;

        private int ProgressOldValue
        {
            get => progress_oldValue;
            set => progress_oldValue = value;
        }

        /// <summary>
        /// Example: 250 of 1000 pairs gives 0.25 and 25; if 24 was last sent, the value and speed
        /// are pushed, otherwise nothing happens. Speed is CheckedCount over detect_check_timer's
        /// elapsed milliseconds, divided by ten and formatted to two decimals.
        /// </summary>
        private void PushProgress()
        {
            var currentProgress = (double)CheckedCount / TotalCheckCount;
            var intValue = (int)(currentProgress * 100d);
            if (intValue <= ProgressOldValue)
                return;

            ProgressManager.SetValue( currentProgress );
            ProgressOldValue = intValue;

            var perMillSecond = CheckedCount / detect_check_timer.Elapsed.TotalMilliseconds;
            var every100MilliSeconds = perMillSecond / 10.0;
            ProgressManager.SetSpeed( $"{every100MilliSeconds:0.00}" );
        }
    }
}
