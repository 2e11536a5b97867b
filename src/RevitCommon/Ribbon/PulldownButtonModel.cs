/*
 * Drop-down button model whose child button models are read from XML into ItemList, with the
 * element name choosing each child's type. Create adds the pulldown to the given panel using Name,
 * Text, the tooltip texts and the images. It then keeps the panel and the resulting
 * PulldownButton, which RibbonItem exposes.
 */
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Common;
using NLog;

namespace RevitCommon.Ribbon
{
    [Serializable]
    public class PulldownButtonModel : ButtonModelBase
    {
        /// <summary>
        /// Inside a &lt;Buttons&gt; element, &lt;SplitButton&gt; entries deserialize as
        /// SplitButtonModel and &lt;PushButton&gt; entries as PushButtonModel.
        /// </summary>
        [XmlArray("Buttons")]
        [XmlArrayItem("SplitButton", typeof(SplitButtonModel))]
        [XmlArrayItem("PushButton", typeof(PushButtonModel))]
        public List<ButtonModelBase> ItemList { get; set; } = new List<ButtonModelBase>();

        [XmlIgnore]
        public PulldownButton PulldownButton { get; private set; }

        [XmlIgnore]
        public RibbonPanel RibbonPanel { get;  protected set; }

        [XmlIgnore]
        public override RibbonItem RibbonItem => PulldownButton;

        public override RibbonItem Create(RibbonPanel panel)
        {
            panel.AssertNotNull("panel");

            // 创建PullDown
            var data = new PulldownButtonData(Name, Text);
            data.ToolTip = ToolTip;
            data.LongDescription = LongDescription;

            // These images use the single-argument Uri constructor, so resourcePrefix plus the
            // name must form an absolute URI, or a UriFormatException is thrown.
            if (string.IsNullOrEmpty(Image) == false)
            {
                data.Image = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(resourcePrefix + Image));
            }

            if (string.IsNullOrEmpty(LargeImage) == false)
            {
                data.LargeImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(resourcePrefix + LargeImage));
            }

            if (string.IsNullOrEmpty(ToolTipImage) == false)
            {
                data.ToolTipImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(resourcePrefix + ToolTipImage));
            }

            var button = panel.AddItem(data) as PulldownButton;

            if (PanelModel.TryGetTarget(out var target))
            {
            }

            RibbonPanel = panel;
            PulldownButton = button;

            SetContextualHelp();

            return button;
        }
    }
}
