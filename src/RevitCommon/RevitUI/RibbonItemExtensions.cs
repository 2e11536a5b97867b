/*
 * Finds the Autodesk.Windows ribbon item that backs a Revit API ribbon item, in one of two ways.
 * The first invokes the Revit item's non-public instance method "getRibbonItem" through
 * reflection. The second scans the live ribbon for an item whose AutomationName matches the Revit
 * item's name.
 */
namespace RevitCommon.RevitUI
{
    using System;
    using Autodesk.Revit.UI;
    using Autodesk.Windows;
    using Common;
    using System.Reflection;
    using System.Windows;

    public static class RibbonItemExtensions
    {
        [CLSCompliant(false)]
        public static Autodesk.Windows.RibbonItem GetRibbonItemByReflection(this Autodesk.Revit.UI.RibbonItem ribbonItem)
        {
            ribbonItem.AssertNotNull("ribbonItem");

            var type = ribbonItem.GetType();
            var method = type.GetMethod("getRibbonItem", BindingFlags.NonPublic | BindingFlags.Instance);
            // The method is invoked with no arguments, and the cast below yields null if the
            // result is not an Autodesk.Windows.RibbonItem.
            object result = method.Invoke(ribbonItem, null);
            return result as Autodesk.Windows.RibbonItem;
        }

        [CLSCompliant(false)]
        public static Autodesk.Windows.RibbonItem GetRibbonItemByName(this Autodesk.Revit.UI.RibbonItem ribbonItem)
        {
            ribbonItem.AssertNotNull("ribbonItem");

            // Walks every tab and panel of the running ribbon, checking only the top-level items
            // of each panel's source. The first match in tab, panel, item order wins, so a
            // duplicated name resolves to the earliest item.
            var ribbonControl = UIFramework.RevitRibbonControl.RibbonControl;
            foreach (var tab in ribbonControl.Tabs)
            {
                foreach (var panel in tab.Panels)
                {
                    var panelSource = panel.Source;
                    var items = panelSource.Items;
                    foreach (var item in items)
                    {
                        if (item.AutomationName.OrdinalEquals(ribbonItem.Name))
                        {
                            return item;
                        }
                    }
                }
            }

            return null;
        }
    }
}
