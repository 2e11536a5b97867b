/*
 * DetectAgent runs conflict detection over a Revit document by turning each configured rule and
 * its result pair into one DetectProcessor. Callers fill Rules and SelectedElements through their
 * getters and set the document, range and flags, then call Detect. Detect rebuilds the processor
 * list and runs each processor with its paired result. DetectIncrement reuses the processors built
 * by the last Detect, so it only yields records after Detect has run. Clear resets the settings
 * and drops the processors.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Common;
using Common.Collections;
using RevitCommon;
using Wintellect.PowerCollections;

namespace Detection
{
	#region DetectAgent

	/// <summary>
	/// 代理类。
	/// </summary>
	public class DetectAgent
	{
		#region Fields

		/// <summary>
		/// 冲突检测处理器列表。
		/// </summary>
		private readonly IList<Pair<DetectProcessor, IResult>> processorList;

		/// <summary>
		/// 文档。
		/// </summary>
		private Document doc;

		/// <summary>
		/// 视图。
		/// </summary>
		private View view;

		/// <summary>
		/// 碰撞检测视图。
		/// </summary>
		private View detectView;

		/// <summary>
		/// 规则列表。
		/// </summary>
		private readonly IList<Pair<IRule, IResult>> rules;

		/// <summary>
		/// 检测范围。
		/// </summary>
		private DetectRange detectRange;

        /// <summary>
        /// 过滤器名称。
        /// </summary>
        private string selectionFilterName;

        /// <summary>
        /// 选中的构件列表。
        /// </summary>
        private readonly ICollection<ElemWrap> selectedElements;

		/// <summary>
		/// 是否链接模型。
		/// </summary>
		private bool revitLink;

		/// <summary>
		/// 自动检测。
		/// </summary>
		private bool autoDetecting;

		#endregion

		#region Methods

		/// <summary>
		/// 生成元素过滤器。
		/// </summary>
		/// <returns></returns>
		public ElementFilter CreateElementFilter()
		{
			// The set merges categories from all rules, so a category named by several rules
			// appears once; a rule whose GetCategories returns null adds nothing.
			var set = new HashSet<BuiltInCategory>();
			foreach (var pair in Rules)
			{
				var cats = pair.First.GetCategories();
				if (cats == null)
					continue;

				set.UnionWith(cats);
			}

			// Adding the link category lets Revit link instances pass the filter alongside the
			// rule categories when link models are enabled.
			if(RevitLink)
				set.Add(BuiltInCategory.OST_RvtLinks);

			return new ElementMulticategoryFilter(set);
		}

		/// <summary>
		/// 清除信息。
		/// </summary>
		public void Clear()
		{
			// 清除各列表项
			Doc = null;
			View = null;
			Rules.Clear();
			// Resetting to Document leaves a range that needs no view, filter name or selection.
			DetectRange = DetectRange.Document;
			SelectionFilterName = null;
			SelectedElements.Clear();
            foreach (var processorPair in processorList)
            {
            }
			// With the list empty, DetectIncrement returns two empty lists until Detect runs
			// again.
			processorList.Clear();
		}

		/// <summary>
		/// 初始化冲突检测。
		/// </summary>
		/// <exception cref="System.ArgumentException">初始化失败（参数不合法）。</exception>
		private void Init()
		{
			// 文档验证
			Doc.AssertNotNullAndValid("Doc");

			// 规则
			Rules.AssertNotNullOrEmpty("Rules");
			// Each rule pair must hold both a rule and a result object, because ProcessDetect
			// passes Second to the processor as its settings.
			Rules.ForEach(
				pair =>
					{
						pair.First.AssertNotNull("First");
						pair.Second.AssertNotNull("Second");
					});

			// 构件范围
			if (DetectRange == DetectRange.Filter)
				SelectionFilterName.AssertNotNullOrEmpty("SelectionFilterName");
			else if (DetectRange == DetectRange.Selection)
				SelectedElements.AssertNotNullOrEmpty("SelectedElements");
			else if(DetectRange == DetectRange.View)
				View.AssertNotNullAndValid("View");
		}

		/// <summary>
		/// 实施检测。
		/// </summary>
		private void ProcessDetect()
		{
			// 清空处理器列表
			processorList.Clear();

			// 生成处理器列表
			foreach (var pair in Rules)
			{
				var rule = pair.First;
				var settings = pair.Second;
				// Every processor shares the same document, range, link, view and auto-detect
				// flags; only the range-specific input is set in the switch below.
				var processor = new DetectProcessor(Doc)
				{
					Rule = rule,
					DetectRange = DetectRange,
					RevitLink = RevitLink,
					DetectView = DetectView,
					AutoDetecting = AutoDetecting
				};

				// 设置处理器参数
				switch (DetectRange)
				{
					// The Document range sets none of these inputs, so the processor keeps its
					// defaults for View, SelectionFilterName and SelectedElements.
					case DetectRange.View:
						processor.View = View;
						break;
					case DetectRange.Filter:
						processor.SelectionFilterName = SelectionFilterName;
						break;
					case DetectRange.Selection:
						processor.SelectedElements = SelectedElements;
						break;
				}

				// 将处理器加入列表
				processorList.Add(Pair.Create(processor, settings));
			}
		}

		/// <summary>
		/// 检测冲突。
		/// </summary>
		public void Detect()
		{
			// 处理检测器
			ProcessDetect();

			// The loop walks a snapshot, so changes to processorList during a processor's
			// detection cannot break the enumeration.
			var copy = processorList.ToList();
			foreach (var processorPair in copy)
			{
				var processor = processorPair.First;
				var settings = processorPair.Second;

				// 执行检测
				processor.Detect(settings);
			}
		}

		/// <summary>
		/// 实施增量检测。
		/// </summary>
		/// <param name="added"></param>
		/// <param name="deleted"></param>
		/// <param name="modified"></param>
		/// <returns></returns>
		public Pair<IList<IResultRecord>, IList<IResultRecord>> DetectIncrement(
			ISet<ElementId> added, ISet<ElementId> deleted, ISet<ElementId> modified)
		{
			// 消除重叠
			added.ExceptWith(deleted);
			// The caller's sets are changed in place, deleted beats the other two sets and
			// modified beats added; e.g. added {1,2,3}, deleted {3}, modified {2,4} end as added
			// {1}, deleted {3}, modified {2,4}.
			modified.ExceptWith(deleted);
			added.ExceptWith(modified);

			// 结果
			var res = Pair.Create<IList<IResultRecord>, IList<IResultRecord>>
				(new List<IResultRecord>(), new List<IResultRecord>());

			// 逐条检测
			foreach (var processorPair in processorList)
			{
				// Processors come from the last ProcessDetect and run in rule order, each with its
				// own result object as settings.
				var processor = processorPair.First;
				var settings = processorPair.Second;

				// 执行检测
				var detRes = processor.DetectIncrement(settings, added, deleted, modified);

				// 合并结果
				res.First.AddRange(detRes.First);
				// Each processor's First and Second lists are appended to the matching combined
				// list, keeping processor order.
				res.Second.AddRange(detRes.Second);
			}
			return res;
		}

		#endregion
        #region Properties

        /// <summary>
        /// 文档。
        /// </summary>
        public Document Doc
        {
            get { return doc; }
            set { doc = value; }
        }

        /// <summary>
        /// 视图。
        /// </summary>
        public View View
        {
            get { return view; }
            set { view = value; }
        }

        /// <summary>
        /// 碰撞检测视图。
        /// </summary>
        public View DetectView
        {
            get { return detectView; }
            set { detectView = value; }
        }

        /// <summary>
        /// 规则。
        /// </summary>
        public IList<Pair<IRule, IResult>> Rules
        {
            get { return rules; }
        }

        /// <summary>
        /// 检测范围。
        /// </summary>
        public DetectRange DetectRange
        {
            get { return detectRange; }
            set { detectRange = value; }
        }

        /// <summary>
        /// 过滤器名称。
        /// </summary>
        public string SelectionFilterName
        {
            get { return selectionFilterName; }
            set { selectionFilterName = value; }
        }

        /// <summary>
        /// 选择的构件列表。
        /// </summary>
        public ICollection<ElemWrap> SelectedElements
        {
            get { return selectedElements; }
        }

        /// <summary>
        /// 是否链接模型。
        /// </summary>
        public bool RevitLink
        {
            get { return revitLink; }
            set { revitLink = value; }
        }

        /// <summary>
        /// 自动检测。
        /// </summary>
        public bool AutoDetecting
        {
            get { return autoDetecting; }
            set { autoDetecting = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// 构造新实例。
        /// </summary>
        public DetectAgent()
		{
			// The collections are created once and the fields are readonly, so Rules and
			// SelectedElements are filled through their getters and Clear empties them rather than
			// replacing them.
			processorList = new List<Pair<DetectProcessor, IResult>>();
			rules = new List<Pair<IRule, IResult>>();
			selectedElements = new List<ElemWrap>();
		}

		#endregion
	}

	#endregion
}
