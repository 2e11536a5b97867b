/*
 * Push button model that ties a ribbon button to an external command. ClassName names the command
 * type, and GetAssemblyName resolves the DLL path under the per-Revit-version application
 * directory. Create turns the model into PushButtonData, adds it to the panel, derives Id from the
 * owning panel model, and keeps the panel and button, which RibbonItem then exposes.
 */
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using AppContext;
using Common;
using NLog;
using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;

namespace RevitCommon.Ribbon
{
    /// <summary>
    /// 按钮的模型
    /// </summary>
    [Serializable]
    [DebuggerDisplay("<PushButtonModel>: Id - {Id}")]
    public class PushButtonModel : ButtonModelBase
    {
        /// <summary>
        /// DLL的入口程序
        /// </summary>
        public string AssemblyName { get; set; }

        /// <summary>
        /// 触发的IExternalCommand命令类
        /// </summary>
        public string ClassName { get; set; }

        #region 虚拟属性和方法

        /// <summary>
        /// Revit的PushButton
        /// </summary>
        [XmlIgnore]
        public PushButton PushButton { get; protected set; }

        /// <summary>
        /// 按钮所在的Panel
        /// </summary>
        [XmlIgnore]
        public RibbonPanel RibbonPanel { get; protected set; }

        [XmlIgnore]
        public override RibbonItem RibbonItem => PushButton;

        #endregion
        #region 模型基类的接口

        /// <summary>
        /// 可以在这里自定义一些简化流程
        /// 自身属性的补充
        /// </summary>
        public override void SelfModify()
        {
            base.SelfModify();
        }

        /// <summary>
        /// 确定按钮所加载的DLL名称
        /// </summary>
        /// <returns></returns>
        public string GetAssemblyName()
        {
            // 如果未指定，则使用应用程序的入口程序
            if (AssemblyName.IsNullOrEmpty())
            {
                // Without an AssemblyName, the main application assembly is used. Path.Combine
                // returns AssemblyName unchanged when it is already a rooted path, so a full path
                // in the configuration replaces the directory.
                return Path.Combine(Common.FileUtils.GetAppDirWithRevitVersion(), AppInfo.MainAppAssembly);
            }
            else
            {
                return Path.Combine(Common.FileUtils.GetAppDirWithRevitVersion(), AssemblyName);
            }
        }

        /// <summary>
        /// 创建Revit的RibbonButton
        /// </summary>
        /// <param name="panel"></param>
        /// <returns></returns>
        public override RibbonItem Create(RibbonPanel panel)
        {
            panel.AssertNotNull("panel");

            // 特殊实现，为了在测试的时候使用DLL的入口程序
            string assembly = GetAssemblyName();

            // 不能使用AssembleFile属性，会抛出异常
            var data = new PushButtonData(Name, Text, assembly, ClassName)
            {
                AvailabilityClassName = ClassName
            };

            // ClassName was also passed as AvailabilityClassName above, so the same type that runs
            // the command also decides when the button is enabled.
            data.ToolTip = ToolTip;
            data.LongDescription = LongDescription;

            if (string.IsNullOrEmpty(Image) == false)
            {
                data.Image = new System.Windows.Media.Imaging.BitmapImage(
                    new System.Uri(resourcePrefix + Image, System.UriKind.RelativeOrAbsolute));
            }

            if (string.IsNullOrEmpty(LargeImage) == false)
            {
                data.LargeImage = new System.Windows.Media.Imaging.BitmapImage(
                    new System.Uri(resourcePrefix + LargeImage, System.UriKind.RelativeOrAbsolute));
            }

            // 使用指定的提示
            data.ToolTipImage = GetTootipImageSource();

            // The result is cast with as, so PushButton ends up null if the panel returns a
            // different item type.
            PushButton button = panel.AddItem(data) as PushButton;

            if (PanelModel.TryGetTarget(out var target))
            {
                var id = "CustomCtrl_%" + target.Id + "%" + Name;
                Id = id;
            }

            RibbonPanel = panel;
            PushButton = button;

            SetContextualHelp();
            FurtherSetRibbonTooTip();

            return PushButton;
        }

        /// <summary>
        /// 获得提示浮动框的标题
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// 该方法方便继承，并重新计算Title。
        /// Revit的贯口有一种显示模式指定了固定宽度（例如结构和建筑贯口）。
        /// </remarks>
        protected override string GetToolTipTitle()
        {
            // Strips every whitespace character, including line breaks, so Text "Pipe Check" gives
            // the title "PipeCheck".
            return System.Text.RegularExpressions.Regex.Replace(Text, @"\s", string.Empty);
        }

        #endregion
    }
}
