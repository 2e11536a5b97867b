/*
 * Holds the settings a detection result was run with: rule name, detection range, selection filter
 * name, and the unique ids of the active view and of the view used for detection. It keeps only a
 * weak reference to its IResult. Result, GetRule, GetView and GetDetectView therefore rely on that
 * result still being alive, and the two view lookups return null when it is gone. Binary
 * serialization writes four of the settings and restores them with an empty weak reference, so a
 * deserialized instance has no result and a null DetectViewUniqueId. XML persistence comes from
 * XmlSerializeBase, with Result excluded by XmlIgnore.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Common;

namespace Detection
{
    /// <summary>
    /// 检测结果的一些辅助信息。
    /// </summary>
    public class DetectInfo : XmlSerializeBase, IXmlSerialize, ISerializable
    {
        #region Member Fields

        /// <summary>
        /// 检测结果。
        /// </summary>
        private readonly WeakReference<IResult> _mResult;

        #endregion // Member Fields
        #region Properties

        /// <summary>
        /// 检测结果。
        /// </summary>
        [XmlIgnore]
        public IResult Result
        {
            get
            {
                IResult result;
                // TryGetTarget leaves result null when the target has been collected, or was never
                // set (as after deserialization), so callers must be ready for null.
                _mResult.TryGetTarget(out result);
                return result;
            }
        }


        #region Rule

        /// <summary>
        /// 检测规则的名称。
        /// </summary>
        public string RuleName { get; set; }

        #endregion // Rule


        #region SelectionFilter

        /// <summary>
        /// <para>检测范围。</para>
        /// <para>
        /// <see cref="Detection.DetectRange"/>枚举成员。
        /// </para>
        /// </summary>
        public DetectRange DetectRange { get; set; }


        /// <summary>
        /// 选择过滤器名字。
        /// </summary>
        /// <returns>选择过滤器的名字。</returns>
        public string SelectionFilterName { get; set; }

        #endregion // SelectionFilter


        #region View & DetectView

        /// <summary>
        /// 检测结果发生时正在操作的视图，进入侦听模式时的视图。
        /// </summary>
        public string ViewUniqueId { get; set; }

        /// <summary>
        /// 进行检测时操作的视图。
        /// 如三维视图，不包括添加了视图过滤器的视图。
        /// 如果模式不支持，该属性为NULL.
        /// </summary>
        public string DetectViewUniqueId { get; set; }

        #endregion // View & DetectView

        #endregion // Properties

        #region Constructor

        /// <summary>
        /// Instances are tied to an existing result when created; the deserialization constructor
        /// is the only other way to build one.
        /// </summary>
        internal DetectInfo(IResult result)
        {
            // A null result is rejected before the weak reference is created.
            result.AssertNotNull(@"result");
            // A weak reference does not keep the result alive, so this object alone cannot prevent
            // it from being collected.
            _mResult = new WeakReference<IResult>(result);
        }

        #endregion // Constructor

        #region Methods

        /// <summary>
        /// 重置检测设置。
        /// </summary>
        public void Reset()
        {
            // 默认检测整个项目。
            DetectRange = DetectRange.Document;

            // 未添加或采用视图过滤器。
            SelectionFilterName = string.Empty;
            // Reset clears the range, filter and view ids to empty strings rather than null, and
            // leaves RuleName as it is.
            ViewUniqueId = string.Empty;
            DetectViewUniqueId = string.Empty;
        }

        /// <summary>
        /// 返回规则。
        /// </summary>
        /// <returns>规则</returns>
        public IRule GetRule()
        {
            // The lookup key is the result's detect type plus RuleName, so the same name under
            // another detect type finds a different rule. Result is dereferenced directly here.
            return RuleManager.GetRule(Result.DetectType, RuleName);
        }

        /// <summary>
        /// 返回检测结果发生时正在操作的视图。
        /// </summary>
        /// <returns>检测时的视图。</returns>
        public View GetView()
        {
            // The document comes from the result, so without a live result there is no way to
            // resolve the view.
            if (Result == null)
            {
                return null;
            }

            // An empty id, as left by Reset, means no view was recorded.
            if (ViewUniqueId.IsNullOrEmpty())
            {
                return null;
            }

            var doc = Result.GetDocument();
            // The as cast turns an element that is not a View into null, so callers only ever
            // receive a View or null.
            return doc?.GetElement(ViewUniqueId) as View;
        }

        /// <summary>
        /// 返回进行检测时操作的视图。
        /// </summary>
        /// <returns>开始检测时的视图。</returns>
        public View GetDetectView()
        {
            // Same lookup as GetView, but it resolves DetectViewUniqueId instead.
            if (Result == null)
            {
                return null;
            }

            // DetectViewUniqueId is not restored by binary deserialization, so this also returns
            // null for a deserialized instance.
            if (DetectViewUniqueId.IsNullOrEmpty())
            {
                return null;
            }

            var doc = Result.GetDocument();
            return doc?.GetElement(DetectViewUniqueId) as View;
        }

        #endregion // Methods


        #region 序列化

        /// <summary>
        /// Explicit interface implementation that maps IXmlSerialize.FilePath onto FilePath, so
        /// both names read and write the same value.
        /// </summary>
        string IXmlSerialize.FilePath
        {
            get { return FilePath; }
            set { FilePath = value; }
        }

        #region Implementation of ISerializable

        /// <summary>
        /// 用序列化此实例所需的数据填充指定的
        /// <see cref="T:System.Runtime.Serialization.SerializationInfo"/>。
        /// </summary>
        /// <param name="info">
        ///该方法要填充的
        /// <see cref="T:System.Runtime.Serialization.SerializationInfo"/>。
        /// </param>
        /// <param name="context">此序列化的目标。</param>
        /// <exception cref="T:System.Security.SecurityException">
        /// 调用方没有所要求的权限。
        /// </exception>
        [System.Security.Permissions.SecurityPermission(
            System.Security.Permissions.SecurityAction.Demand,
            SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // DetectViewUniqueId is not among the written values, so after a binary round trip it
            // is null.
            info.AddValue(@"DetectRange", DetectRange);
            // A null RuleName is written as an empty string, so after deserialization it is empty
            // rather than null.
            info.AddValue(@"RuleName", RuleName ?? string.Empty);
            // ViewUniqueId and SelectionFilterName are written as they are, null included.
            info.AddValue(@"ViewUniqueId", ViewUniqueId);
            info.AddValue(@"SelectionFilterName", SelectionFilterName);
        }

        #endregion // Implementation of ISerializable

        #region Serialization Constructor

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="info">存储要填充的序列化对象数据。</param>
        /// <param name="context">此反序列化的源。</param>
        protected internal DetectInfo(SerializationInfo info,
            StreamingContext context)
        {
            // The weak reference starts with no target, so Result returns null and GetView returns
            // null on a deserialized instance.
            _mResult = new WeakReference<IResult>(null);
            // The keys must match those written in GetObjectData; SerializationInfo throws when a
            // key is absent.
            DetectRange = (DetectRange)info.GetValue(@"DetectRange", typeof(DetectRange));
            RuleName = info.GetString(@"RuleName");
            ViewUniqueId = info.GetString(@"ViewUniqueId");
            SelectionFilterName = info.GetString(@"SelectionFilterName");
        }

        #endregion // Serialization Constructor

        #endregion // 序列化
    }
}
