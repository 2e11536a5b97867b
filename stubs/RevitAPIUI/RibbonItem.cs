// Stand-in for the host's Autodesk.Revit.UI.RibbonItem (RevitAPIUI): the API face of an item of
// the ribbon (an Autodesk.Windows.RibbonItem), kept as data.
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public abstract class RibbonItem
    {
        private readonly Autodesk.Windows.RibbonItem _item;

        internal RibbonItem(RibbonItemData data, Autodesk.Windows.RibbonItem item)
        {
            _item = item;
            Name = data.Name;
            _item.AutomationName = data.Name;
            ToolTip = data.ToolTip;
            LongDescription = data.LongDescription;
            _toolTipImage = data.ToolTipImageObject;
        }

        public string Name { get; }

        public string ItemText
        {
            get { return _item.Text; }
            set { _item.Text = value; }
        }

        public bool Visible
        {
            get { return _item.IsVisible; }
            set { _item.IsVisible = value; }
        }

        public string ToolTip
        {
            get { return ToolTipOf().Content as string; }
            set { ToolTipOf().Content = value; }
        }

        public string LongDescription
        {
            get { return ToolTipOf().ExpandedContent as string; }
            set { ToolTipOf().ExpandedContent = value; }
        }

        // Kept as object, so that the type loads where the WPF assemblies are missing (Mono).
        private object _toolTipImage;

        public ImageSource ToolTipImage
        {
            get { return (ImageSource)_toolTipImage; }
            set { _toolTipImage = value; }
        }

        /// <summary>The contextual help set (F1).</summary>
        internal ContextualHelp ContextualHelp { get; private set; }

        public void SetContextualHelp(ContextualHelp contextualHelp)
        {
            ContextualHelp = contextualHelp;
        }

        private Autodesk.Windows.RibbonToolTip ToolTipOf()
        {
            if (!(_item.ToolTip is Autodesk.Windows.RibbonToolTip toolTip))
            {
                toolTip = new Autodesk.Windows.RibbonToolTip { Title = _item.Text };
                _item.ToolTip = toolTip;
            }

            return toolTip;
        }

        // The host's own way to the ribbon item behind, which add-ins reach by reflection.
        internal Autodesk.Windows.RibbonItem getRibbonItem()
        {
            return _item;
        }
    }
}
