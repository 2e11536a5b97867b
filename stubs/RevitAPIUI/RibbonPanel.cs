// Stand-in for the host's Autodesk.Revit.UI.RibbonPanel (RevitAPIUI): a panel of a ribbon tab;
// the items added to it are kept (GetItems) and put on the ribbon (Autodesk.Windows) as data.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.UI
{
    public class RibbonPanel
    {
        private readonly List<RibbonItem> _items = new List<RibbonItem>();

        internal RibbonPanel(UIApplication uiApplication, string tabName, string name, string id)
        {
            UIApplication = uiApplication;
            TabName = tabName;
            Name = name;
            Panel = new Autodesk.Windows.RibbonPanel();
            Panel.Source.Id = id;
            Panel.Source.Title = name;
        }

        public string Name { get; }

        /// <summary>The tab the panel is on.</summary>
        public string TabName { get; }

        public bool Visible
        {
            get { return Panel.IsVisible; }
            set { Panel.IsVisible = value; }
        }

        /// <summary>The number of separators added.</summary>
        public int SeparatorCount { get; private set; }

        /// <summary>The index in GetItems() of the first item of the slide-out, or -1.</summary>
        public int SlideOutIndex { get; private set; } = -1;

        internal UIApplication UIApplication { get; }

        internal Autodesk.Windows.RibbonPanel Panel { get; }

        public IList<RibbonItem> GetItems()
        {
            return new List<RibbonItem>(_items);
        }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            if (itemData == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(itemData));
            }

            if (string.IsNullOrEmpty(itemData.Name) || _items.Any(i => i.Name == itemData.Name))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The item name is empty or already used in the panel.");
            }

            RibbonItem item;
            Autodesk.Windows.RibbonItem ribbonItem;
            switch (itemData)
            {
                case PushButtonData push:
                    var button = new Autodesk.Windows.RibbonButton();
                    ribbonItem = button;
                    item = new PushButton(push, button);
                    break;
                case SplitButtonData split:
                    ribbonItem = new Autodesk.Windows.RibbonButton();
                    item = new SplitButton(split, ribbonItem);
                    break;
                case PulldownButtonData pulldown:
                    ribbonItem = new Autodesk.Windows.RibbonButton();
                    item = new PulldownButton(pulldown, ribbonItem);
                    break;
                case TextBoxData textBox:
                    ribbonItem = new Autodesk.Windows.RibbonItem();
                    item = new TextBox(textBox, ribbonItem);
                    break;
                default:
                    // Combo boxes and radio button groups end up here and throw in this stub,
                    // though the host's AddItem accepts ComboBoxData and RadioButtonGroupData as
                    // well.
                    throw new Autodesk.Revit.Exceptions.ArgumentException("This kind of item cannot be added here.");
            }

            ribbonItem.Id = "CustomCtrl_%" + Panel.Source.Id + "%" + itemData.Name;
            Panel.Source.Items.Add(ribbonItem);
            _items.Add(item);
            return item;
        }

        public void AddSeparator()
        {
            // Only a count is kept: nothing goes into Panel.Source.Items, whereas the host puts a
            // visible separator into the panel.
            SeparatorCount++;
        }

        public void AddSlideOut()
        {
            if (SlideOutIndex >= 0)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The panel already has a slide-out.");
            }

            SlideOutIndex = _items.Count;
        }
    }
}
