/*
 * Holds the shared data and behaviour behind one ribbon tool. Tooltip text, help location and
 * tooltip media come from XML; concrete subclasses create the Revit item and expose it through
 * RibbonItem. Once that item exists, subclasses can call SetContextualHelp, which builds Revit
 * contextual help from the configured base URL plus HelpPath. They can also call
 * FurtherSetRibbonTooTip, which reaches the internal Autodesk.Windows item to set the tooltip
 * title and an optional video. GetTootipImageSource loads the image as a WPF bitmap from the
 * MainUi assembly's resources, and SelfModify fills a missing tooltip after loading.
 */
using System;
using System.Xml.Serialization;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using Common;
using JetBrains.Annotations;
using RevitCommon.RevitUI;

namespace RevitCommon.Ribbon
{
    /// <summary>
    /// 表示一个工具的数据模型
    /// </summary>
    [Serializable]
    public abstract class RibbonItemModelBase : RibbonModelBase
    {
        /// <summary>
        /// WPF pack URI prefix for resources compiled into the MainUi assembly; ToolTipImage is
        /// appended to it, so "Images/a.png" becomes this prefix followed by "Images/a.png".
        /// </summary>
        [XmlIgnore]
        protected static readonly string resourcePrefix = "pack://application:,,,/MainUi;component/";

        /// <summary>
        /// 存储 RibbonItem 的提示内容
        /// </summary>
        private string m_toolTip = string.Empty;

        /// <summary>
        /// 按钮的详细描述。
        /// </summary>
        private string m_longDescription = string.Empty;

        /// <summary>
        /// 如果不是 Revit 支持的格式，那么就自行处理。如 gif，则用 WPF 显示，而不是用 ContextualHelp。
        /// </summary>
        private string m_toolTipImage = string.Empty;

        /// <summary>
        /// 当前提示类型。
        /// </summary>
        private ContextualHelpType m_contextualHelpType = ContextualHelpType.Url;

        /// <summary>
        /// 相对帮助路径，不含 http://base 部分。
        /// </summary>
        private string m_helpPath = string.Empty;

        /// <summary>
        /// 完整的 Url（含 http://base 部分）
        /// </summary>
        private string m_helpTopicUrl = string.Empty;

        /// <summary>
        /// 存储工具所对应的 RibbonItem
        /// </summary>
        [XmlIgnore]
        public abstract Autodesk.Revit.UI.RibbonItem RibbonItem { get; }

        /// <summary>
        /// 所在面板的模板，设置这个方便在运行时修改工具的可见性等效果
        /// </summary>
        [XmlIgnore]
        private WeakReference<RibbonPanelModel> m_panelModel;

        /// <summary>
        /// 子类应该进行重载，初始化自身。
        /// </summary>
        /// <returns></returns>
        public abstract Autodesk.Revit.UI.RibbonItem Create(Autodesk.Revit.UI.RibbonPanel panel);

        /// <summary>
        /// 直接存储 ToolTip，以字符串形式
        /// </summary>
        public string ToolTip
        {
            get { return m_toolTip; }
            set { m_toolTip = value; }
        }

        /// <summary>
        /// 按钮的详细描述。
        /// </summary>
        public string LongDescription
        {
            get { return m_longDescription; }
            set { m_longDescription = value; }
        }

        /// <summary>
        /// 如果不是 Revit 支持的格式，那么就自行处理。如 gif，则用 WPF 显示，而不是用 ContextualHelp。
        /// </summary>
        public string ToolTipImage
        {
            get { return m_toolTipImage; }
            set { m_toolTipImage = value; }
        }

        /// <summary>
        /// 当前提示类型。
        /// </summary>
        [XmlIgnore]
        public ContextualHelpType ContextualHelpType
        {
            // Not read from XML, so a loaded model keeps the Url default unless code assigns
            // another type before help is built.
            get { return m_contextualHelpType; }
            set { m_contextualHelpType = value; }
        }

        /// <summary>
        /// 相对帮助路径，不含 http://base 部分。
        /// <remarks>每种帮助有自己特定的规则。<br/>
        /// 例如：Chm 中，则填写相对路径，如：<example>help/关于/关于.chm::/html/xxx.htm</example></remarks>
        /// </summary>
        public string HelpPath
        {
            // An empty value means no contextual help is built at all; otherwise it is resolved
            // against the configured help base URL.
            get { return m_helpPath; }
            set { m_helpPath = value; }
        }

        /// <summary>
        /// 完整的 Url（含 http://base 部分）
        /// </summary>
        [XmlIgnore]
        public string HelpTopicUrl
        {
            // Not serialized; only used for ChmFile help, where it is appended to the resolved URL
            // and also copied onto the ContextualHelp.
            get { return m_helpTopicUrl; }
            set { m_helpTopicUrl = value; }
        }

        /// <summary>
        /// 以 Autodesk.Windows 打头的类库，是非正式发布的类库。<br/>
        /// 其中是内部 UI 架构。
        /// </summary>
        [CLSCompliant(false)]
        [XmlIgnore]
        public Autodesk.Windows.RibbonItem RibbonItem_
        {
            get
            {
                // Reads the abstract RibbonItem once; until a subclass has created its Revit item
                // this yields null instead of calling the reflection helper.
                var ribItem = RibbonItem;
                if (ribItem == null) return null;
                return ribItem.GetRibbonItemByReflection();
            }
        }

        /// <summary>
        /// 所在面板的模板，设置这个方便在运行时修改工具的可见性等效果<br/>
        /// 虚拟属性的 Xml 序列化器会自动忽略
        /// </summary>
        [XmlIgnore]
        public WeakReference<RibbonPanelModel> PanelModel
        {
            // Held weakly, so the item does not keep its panel model reachable; readers must use
            // TryGetTarget and handle a missing target.
            get { return m_panelModel; }
            set { m_panelModel = value; }
        }

        /// <summary>
        /// Runs after loading: a null or empty ToolTip becomes Name with every whitespace character
        /// removed, e.g. Name "Wall Tool" gives ToolTip "WallTool"; an existing ToolTip is kept.
        /// </summary>
        public override void SelfModify()
        {
            if (ToolTip.IsNullOrEmpty())
            {
                ToolTip = System.Text.RegularExpressions.Regex.Replace(Name, @"\s", string.Empty);
            }
        }

        /// <summary>
        /// ShowMode is tested as a bit flag for the current document kind; a ShowMode with only the
        /// Project bit hides the item while a family document is active. Does nothing before the
        /// Revit item exists.
        /// </summary>
        public override void RefreshShow(bool isFamilyDoc)
        {
            if (RibbonItem == null) return;
            if (isFamilyDoc) RibbonItem.Visible = (ShowMode & ShowMode.Family) != 0;
            else RibbonItem.Visible = (ShowMode & ShowMode.Project) != 0;
        }

        /// <summary>
        /// Builds the help object from Workspace.AppConfig.HelpBaseUrl and HelpPath; returns null
        /// when HelpPath is empty or the help type is neither Url nor ChmFile.
        /// </summary>
        private ContextualHelp AnalizeContextualHelp()
        {
            if (HelpPath.IsNullOrEmpty()) return null;
            string formatedUrl = Workspace.AppConfig.HelpBaseUrl;
            // Uri resolution replaces the last segment of a base without a trailing slash: base
            // ".../docs" with HelpPath "a.htm" would give ".../a.htm", while ".../docs/" gives
            // ".../docs/a.htm".
            if (!formatedUrl.EndsWith("/")) formatedUrl += "/";
            var baseUri = new Uri(formatedUrl, UriKind.Absolute);
            // UriKind.Relative makes the constructor throw if HelpPath is itself an absolute URI,
            // so HelpPath must stay relative.
            var relUir = new Uri(HelpPath, UriKind.Relative);
            var fullUri = new Uri(baseUri, relUir);
            string strFullUrl = fullUri.AbsoluteUri;
            switch (ContextualHelpType)
            {
                case ContextualHelpType.Url:
                    return new ContextualHelp(ContextualHelpType, strFullUrl);
                // For ChmFile the topic is appended to the resolved file URL as plain text, with
                // no separator added.
                case ContextualHelpType.ChmFile:
                    if (!HelpTopicUrl.IsNullOrEmpty())
                    {
                        strFullUrl += HelpTopicUrl;
                    }

                    var contextualHelp = new ContextualHelp(ContextualHelpType, strFullUrl);
                    contextualHelp.HelpTopicUrl = HelpTopicUrl;
                    return contextualHelp;
                // Any other help type yields no help, so SetContextualHelp leaves the item's help
                // untouched.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Meant for subclasses to call after their Revit item exists; it returns quietly when
        /// there is no item or no help to set.
        /// </summary>
        protected void SetContextualHelp()
        {
            if (RibbonItem == null) return;
            ContextualHelp ctxHelp = AnalizeContextualHelp();
            if (ctxHelp == null) return;
            RibbonItem.SetContextualHelp(ctxHelp);
        }

        /// <summary>
        /// Requires the internal item's ToolTip to be a RibbonToolTip; otherwise nothing changes.
        /// The title comes from the overridable GetToolTipTitle.
        /// </summary>
        protected void FurtherSetRibbonTooTip()
        {
            if (RibbonItem_ == null) return;
            var ribbonTootip = RibbonItem_.ToolTip as RibbonToolTip;
            if (ribbonTootip == null) return;
            ribbonTootip.Title = GetToolTipTitle();
            if (IsVideoExtension(ToolTipImage))
            {
                // Video files are resolved against the application directory returned by
                // GetAppDirWithRevitVersion and not against the MainUi pack resources.
                string fullPath = System.IO.Path.Combine(Common.FileUtils.GetAppDirWithRevitVersion(), ToolTipImage);
                ribbonTootip.ExpandedVideo = new Uri(fullPath);
            }
        }

        /// <summary>
        /// A null argument returns false; the extension is lower-cased and matched against four
        /// video extensions.
        /// </summary>
        [ContractAnnotation("filePath: null => false")]
        protected bool IsVideoExtension(string filePath)
        {
            if (filePath == null) return false;
            string ext = System.IO.Path.GetExtension(ToolTipImage).ToLower();
            switch (ext)
            {
                case ".mp4":
                case ".avi":
                case ".swf":
                case ".mkv":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A null argument returns false; the lower-cased extension is compared with ".gif".
        /// </summary>
        [ContractAnnotation("filePath: null => false")]
        protected bool IsGifExtension(string filePath)
        {
            if (filePath == null) return false;
            string ext = System.IO.Path.GetExtension(ToolTipImage).ToLower();
            return ext.OrdinalEquals(".gif");
        }

        /// <summary>
        /// Subclasses can override this to show a title other than Name in the expanded tooltip.
        /// </summary>
        protected virtual string GetToolTipTitle()
        {
            return Name;
        }

        /// <summary>
        /// Returns null when there is no image or it is a video, since videos go through
        /// FurtherSetRibbonTooTip. A gif is loaded through BeginInit/UriSource/EndInit, and other
        /// formats through the Uri constructor. Both use the pack URI built from resourcePrefix.
        /// </summary>
        protected System.Windows.Media.Imaging.BitmapImage GetTootipImageSource()
        {
            if (ToolTipImage.IsNullOrEmpty()) return null;
            if (IsVideoExtension(ToolTipImage)) return null;
            if (IsGifExtension(ToolTipImage))
            {
                var bitmap = new System.Windows.Media.Imaging.BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = new Uri(resourcePrefix + ToolTipImage, UriKind.RelativeOrAbsolute);
                bitmap.EndInit();
                return bitmap;
            }
            return new System.Windows.Media.Imaging.BitmapImage(new Uri(resourcePrefix + ToolTipImage, UriKind.RelativeOrAbsolute));
        }
    }
}
