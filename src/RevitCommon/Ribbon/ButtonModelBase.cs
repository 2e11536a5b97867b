/*
 * Abstract base for ribbon button models. It holds the caption and the two image resource names
 * that are saved with the model, and it exposes the live ribbon item as an
 * Autodesk.Windows.RibbonButton, which is null when the item is of another kind.
 */
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using Common;
using NLog;
using System;
using System.Xml.Serialization;

namespace RevitCommon.Ribbon
{
    /// <summary>
    /// 按钮的模型
    /// </summary>
    [Serializable]
    public abstract class ButtonModelBase : RibbonItemModelBase
    {
        /// <summary>
        /// 显示的文本
        /// </summary>
        public string Text { get; set; } = string.Empty;

        /// <summary>
        /// 按钮的图片资源
        /// </summary>
        public string Image { get; set; } = string.Empty;

        /// <summary>
        /// 按钮的大型图片资源
        /// </summary>
        public string LargeImage { get; set; } = string.Empty;

        /// <summary>
        /// Ribbon按钮
        /// </summary>
        [CLSCompliant(false)]
        [XmlIgnore]
        public Autodesk.Windows.RibbonButton RibbonButton_ => RibbonItem_ as Autodesk.Windows.RibbonButton;

        /// <summary>
        /// 自身属性的补充
        /// </summary>
        public override void SelfModify()
        {
            base.SelfModify();

            // Base defaults are applied first. An empty Text then falls back to Name, so a button
            // configured only with Name "Export" shows "Export".
            if (Text.IsNullOrEmpty())
            {
                Text = Name;
            }
        }
    }
}
