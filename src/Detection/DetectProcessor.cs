/*
 * Holds the settings of one detection run on a document and hands them to a detector. Callers set
 * Rule, DetectRange, and the view, filter, selection and link flags, then call Detect for a full
 * check or DetectIncrement for changed element ids. Both entry points run Validate first and then
 * reach the detector through GetDetect. GetDetect builds it once from the settings current at that
 * moment, and nothing in this class resets it, so settings changed after the first run do not
 * reach it. DetectIncrement handles deleted, then modified, then added ids and merges their
 * records into one pair of added and removed lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Common;
using Common.Collections;
using RevitCommon;
using Wintellect.PowerCollections;
using Element = Autodesk.Revit.DB.Element;
using Document = Autodesk.Revit.DB.Document;

namespace Detection
{
    /// <summary>
    /// 检查处理器，主要负责执行检查的命令。
    /// </summary>
    internal class DetectProcessor
    {
        /// <summary>
        /// 检查对象延迟初始值。
        /// </summary>
        private Getter<IDetect> _lazyDetect;

        /// <summary>
        /// 文档。
        /// </summary>
        private readonly Document _doc;

        /// <summary>
        /// 视图。在视图中检查。
        /// </summary>
        private Autodesk.Revit.DB.View? _view;

        /// <summary>
        /// 检查目标视图。
        /// </summary>
        private Autodesk.Revit.DB.View? _detectView;

        /// <summary>
        /// 检查规则。
        /// </summary>
        private IRule? _rule;

        /// <summary>
        /// 检查范围。
        /// </summary>
        private DetectRange _detectRange;

        /// <summary>
        /// 选择过滤器名称。
        /// </summary>
        private string? _selectionFilterName;

        /// <summary>
        /// 选择结果集。
        /// </summary>
        private ICollection<ElemWrap>? _selectedElements;

        /// <summary>
        /// 检查是否基于链接模型。
        /// </summary>
        private bool _revitLink;

        /// <summary>
        /// 是否为自动化检测。
        /// </summary>
        private bool _autoDetecting;

        /// <summary>
        /// The document is fixed at construction and asserted non-null; every other setting is
        /// assigned later through properties.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DetectProcessor(Document doc)
        {
            doc.AssertNotNull(nameof(doc));
            _doc = doc;
        }

        /// <summary>
        /// 延迟获取检查对象。
        /// </summary>
        /// <returns>检查对象。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IDetect GetDetect()
        {
            // 首次以每次获取检查对象都需要封装大量数据在new对象中，可能导致性能降低。
            if (!Getter.HasValue(_lazyDetect))
            {
                // CreateDetect copies the current settings, so the first call to GetDetect fixes
                // them for the life of this processor.
                var value = CreateDetect();
                Getter.SetValue(ref _lazyDetect, value);
            }

            // 始终返回检查对象。
            return _lazyDetect.Value;
        }

        /// <summary>
        /// Gets the document.
        /// </summary>
        /// <value>
        /// The document.
        /// </value>
        public Document Doc
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _doc;
        }

        /// <summary>
        /// Gets or sets the view.
        /// </summary>
        /// <value>
        /// The view.
        /// </value>
        public Autodesk.Revit.DB.View? View
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _view;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => _view = value;
        }

        /// <summary>
        /// Gets or sets the detect view.
        /// </summary>
        /// <value>
        /// The detect view.
        /// </value>
        public Autodesk.Revit.DB.View? DetectView
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _detectView;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => _detectView = value;
        }

        /// <summary>
        /// Gets or sets the rule.
        /// </summary>
        /// <value>
        /// The rule.
        /// </value>
        public IRule? Rule
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _rule;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => _rule = value;
        }

        /// <summary>
        /// Gets or sets the detect range.
        /// </summary>
        /// <value>
        /// The detect range.
        /// </value>
        public DetectRange DetectRange
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _detectRange;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => _detectRange = value;
        }

        /// <summary>
        /// 框选过滤器。
        /// </summary>
        /// <value>
        /// The selection filter.
        /// </value>
        public string? SelectionFilterName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _selectionFilterName;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => _selectionFilterName = value;
        }

        /// <summary>
        /// Gets or sets the selected elements.
        /// </summary>
        /// <value>
        /// The selected scopes.
        /// </value>
        public ICollection<ElemWrap>? SelectedElements
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _selectedElements;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => _selectedElements = value;
        }

        /// <summary>
        /// 是否为链接模型检查。
        /// </summary>
        /// <value>
        ///   <c>true</c> if [revit link]; otherwise, <c>false</c>.
        /// </value>
        public bool RevitLink
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _revitLink;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => _revitLink = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is automatic detecting.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is automatic detecting; otherwise, <c>false</c>.
        /// </value>
        public bool AutoDetecting
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _autoDetecting;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => _autoDetecting = value;
        }

        /// <summary>
        /// 设置视图参数。
        /// </summary>
        /// <param name="detect">The detect.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyRangeParameters(IDetect detect)
        {
            // Only the parameter that belongs to the chosen range is copied. The null-forgiving
            // operators rely on Validate having passed for that range, which both public entry
            // points do before GetDetect.
            if (DetectRange == DetectRange.Filter)
            {
                // 规则过滤器设置。
                detect.SelectionFilterName = SelectionFilterName!;
            }
            else if (DetectRange == DetectRange.Selection)
            {
                // 框选设置。
                detect.SelectedElements = SelectedElements!;
            }

            detect.DetectRange = DetectRange;
            detect.View = View;
            detect.DetectView = DetectView!;
        }

        /// <summary>
        /// 检查检测器是否满足条件。
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Validate()
        {
            // Doc and Rule are required for every range; the remaining checks depend on
            // DetectRange.
            Doc.AssertNotNullAndValid(nameof(Doc));
            Rule.AssertNotNull(nameof(Rule));

            // Any range other than Filter, Selection or View needs nothing beyond Doc and Rule.
            if (DetectRange == DetectRange.Filter)
            {
                // 选择过滤器不为空。
                SelectionFilterName.AssertNotNullOrEmpty(nameof(SelectionFilterName));
            }
            else if (DetectRange == DetectRange.Selection)
            {
                // 选择框集不为空。
                SelectedElements.AssertNotNullOrEmpty(nameof(SelectedElements));
            }
            else if (DetectRange == DetectRange.View)
            {
                // 当前视图不为空。
                View.AssertNotNullAndValid(nameof(View));
            }
        }

        /// <summary>
        /// 创建检查对象。
        /// </summary>
        /// <returns>检查对象。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IDetect CreateDetect()
        {
            // The detector gets document, rule and range through its constructor; the link flag,
            // automation flag and range parameters are set on it afterwards.
            IDetect detect = new Detector(Doc, Rule!, DetectRange);

            // 设置是否为链接文档检查。
            detect.RevitLink = RevitLink;
            detect.AutoDetecting = AutoDetecting;

            // 设置范围对应的参数。
            ApplyRangeParameters(detect);

            return detect;
        }

        /// <summary>
        /// Detects the specified result.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <exception cref="System.ArgumentNullException">result</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Detect(IResult result)
        {
            // Validate runs on every call, even after the detector already exists, so each run
            // checks the current settings again.
            result.AssertNotNull(nameof(result));
            Validate();

            GetDetect().Detect(result);
        }

        /// <summary>
        /// Detects the increment.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="added">The added.</param>
        /// <param name="deleted">The deleted.</param>
        /// <param name="modified">The modified.</param>
        /// <exception cref="System.ArgumentNullException">result</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Pair<IList<IResultRecord>, IList<IResultRecord>> DetectIncrement(
            IResult result,
            ICollection<ElementId>? added,
            ICollection<ElementId>? deleted,
            ICollection<ElementId>? modified)
        {
            result.AssertNotNull(nameof(result));
            Validate();

            // 检查已删除构件。
            Logger.Info("增量检查已删除构件。");
            // Deleted ids are handled first. The as-cast expects a List so that AddRange can be
            // used below; the empty branch of DetectDeleted returns a List.
            var deletedEntities = DetectDeleted(result, deleted) as List<IResultRecord>;

            // 检查编辑构件。
            Logger.Info("增量检查已编辑构件。");
            // First holds records newly found for edited elements and Second holds records removed
            // for them.
            var eitedEntities = DetectModified(result, modified);

            // 检查新增的构件。
            Logger.Info("增量检查已添加构件。");
            var addedEntities = DetectAdded(result, added) as List<IResultRecord>;
            // The merge puts records from edits with added records and records removed for edits
            // with deleted records. For example, 1 record from additions and 4 from edits give 5
            // added, and 2 removed for deletions plus 3 for edits give 5 deleted.
            addedEntities!.AddRange(eitedEntities.First);
            deletedEntities!.AddRange(eitedEntities.Second);

            return new Pair<IList<IResultRecord>, IList<IResultRecord>>(addedEntities, deletedEntities);
        }

        /// <summary>
        /// Each id is resolved to an element and converted explicitly to ElemWrap. An element is
        /// kept if the rule matches its kind, or if this is a link check and the element is a
        /// RevitLinkInstance, so link instances pass even when the rule does not match them.
        /// ToHashSet drops duplicates.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ISet<ElemWrap> FilterByRule(IEnumerable<ElementId> elementIds) =>
            (from ElementId item in elementIds
                    select (ElemWrap)Doc.GetElement(item)
                    into item
                    where Rule!.IsMatchKinds(item) || (RevitLink && item.Elem is RevitLinkInstance)
                    select item).
                ToHashSet();

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<IResultRecord> DetectAdded(IResult result, ICollection<ElementId>? added)
        {
            // A null or empty list returns an empty List without calling GetDetect.
            if (added is null || added.IsEmpty())
            {
                return new List<IResultRecord>();
            }

            Logger.Info("用规则过滤新增构件。");
            // Only added elements that pass the rule go to the detector, so elements the rule does
            // not cover add no records.
            var filteredAdds = FilterByRule(added);
            Logger.Info("符合规则的新增构件数据 {0} 个。", filteredAdds.Count);

            Logger.Info("增量检查新增构件。");
            return GetDetect().DetectAddRelated(result, filteredAdds);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<IResultRecord> DetectDeleted(IResult result, ICollection<ElementId>? deleted)
        {
            if (deleted is null || deleted.IsEmpty())
            {
                return new List<IResultRecord>();
            }

            Logger.Info("检查结果移除与删除构件相关的条目。");
            // Records tied to the deleted ids are removed from the result, and the removed records
            // become the return value.
            var filtedEntities = result.RemoveHostRelated(deleted);
            var deletedCollection =
                deleted.Select(ElemWrap.Create).ToHashSet();

            Logger.Info("增量检查检查的条目，删除关联缓存数据。");
            // After the records are gone, the detector clears its data related to the deleted
            // elements.
            GetDetect().DetectDeleteRelated(deletedCollection);
            return filtedEntities;
        }

        /// <summary>
        /// Detects the modify.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="modified">The modified.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Pair<IList<IResultRecord>, IList<IResultRecord>> DetectModified(IResult result, ICollection<ElementId>? modified)
        {
            // A null or empty list gives a pair of two empty Lists, so the AddRange calls in
            // DetectIncrement still have lists to read.
            if (modified is null || modified.IsEmpty())
            {
                return new Pair<IList<IResultRecord>, IList<IResultRecord>>(
                    new List<IResultRecord>(), new List<IResultRecord>());
            }

            Logger.Info("用规则过滤修改构件。");
            var filteredModifieds = FilterByRule(modified);
            Logger.Info("符合规则的编辑构件数据 {0} 个。", filteredModifieds.Count);

            Logger.Info("检查结果移除编辑构件相关的条目。");
            // Old records of the edited elements are removed before they are detected again, so
            // the new results do not sit beside stale ones.
            var deletedEntities = result.RemoveHostRelated(filteredModifieds);

            Logger.Info("增量检查编辑构件。");
            // The edited elements are detected again against the result that no longer holds their
            // old records.
            var addedEntities = GetDetect().DetectModifyRelated(result, filteredModifieds);
            return new Pair<IList<IResultRecord>, IList<IResultRecord>>(addedEntities, deletedEntities);
        }
    }
}
