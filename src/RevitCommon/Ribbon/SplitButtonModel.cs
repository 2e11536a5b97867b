/*
 * Acts in the ribbon model as a separator rather than a button. Its Create adds a separator to the
 * given panel, records the panel and returns null, so callers get no ribbon item back. One shared
 * instance is exposed through Separator.
 */
namespace RevitCommon.Ribbon
{
    using Autodesk.Revit.UI;
    using Common;
    using System.Xml.Serialization;

    public class SplitButtonModel : PulldownButtonModel
    {
        static readonly SplitButtonModel separator = new SplitButtonModel();

        /// <summary>
        /// Clears the tooltip, images, item list and help settings inherited from the pulldown
        /// model, and sets contextual help to None.
        /// </summary>
        public SplitButtonModel()
        {
            this.ToolTip = null;
            this.LongDescription = null;
            this.ToolTipImage = null;
            this.Image = null;
            this.LargeImage = null;
            this.ItemList = null;
            this.ContextualHelpType = ContextualHelpType.None;
            this.HelpPath = null;
            this.HelpTopicUrl = null;
        }

        public static SplitButtonModel Separator
        {
            get
            {
                return separator;
            }
        }

        [XmlIgnore]
        public SplitButton SplitButton
        {
            get; private set;
        }

        [XmlIgnore]
        public override RibbonItem RibbonItem
        {
            get
            {
                return this.SplitButton;
            }
        }

        public override RibbonItem Create(RibbonPanel panel)
        {
            panel.AssertNotNull("panel");

            panel.AddSeparator();
            this.RibbonPanel = panel;
            return null;
        }
    }
}
