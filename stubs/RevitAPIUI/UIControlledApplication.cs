// Stand-in for the host's Autodesk.Revit.UI.UIControlledApplication (RevitAPIUI): what an add-in
// sees at startup. The ribbon tabs and panels it creates are kept as data (CreatedTabs,
// CreatedPanels, and each panel's GetItems()), so the host can list and run them.
using System;
using System.Collections.Generic;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI.Events;
using Autodesk.Windows;

namespace Autodesk.Revit.UI
{
    public class UIControlledApplication
    {
        private readonly UIApplication _uiApplication;
        private readonly List<string> _tabs = new List<string>();
        private readonly List<RibbonPanel> _panels = new List<RibbonPanel>();

        public UIControlledApplication(UIApplication uiApplication)
        {
            _uiApplication = uiApplication ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(uiApplication));
            ControlledApplication = new ControlledApplication(uiApplication.Application);
        }

        public ControlledApplication ControlledApplication { get; }

        /// <summary>The ribbon tabs created, in order.</summary>
        public IReadOnlyList<string> CreatedTabs => _tabs;

        /// <summary>The ribbon panels created, in order.</summary>
        public IReadOnlyList<RibbonPanel> CreatedPanels => _panels;

        public event EventHandler<ApplicationClosingEventArgs> ApplicationClosing
        {
            add { _uiApplication.ApplicationClosing += value; }
            remove { _uiApplication.ApplicationClosing -= value; }
        }

        public event EventHandler<DialogBoxShowingEventArgs> DialogBoxShowing
        {
            add { _uiApplication.DialogBoxShowing += value; }
            remove { _uiApplication.DialogBoxShowing -= value; }
        }

        public event EventHandler<DisplayingOptionsDialogEventArgs> DisplayingOptionsDialog
        {
            add { _uiApplication.DisplayingOptionsDialog += value; }
            remove { _uiApplication.DisplayingOptionsDialog -= value; }
        }

        public event EventHandler<DockableFrameFocusChangedEventArgs> DockableFrameFocusChanged
        {
            add { _uiApplication.DockableFrameFocusChanged += value; }
            remove { _uiApplication.DockableFrameFocusChanged -= value; }
        }

        public event EventHandler<DockableFrameVisibilityChangedEventArgs> DockableFrameVisibilityChanged
        {
            add { _uiApplication.DockableFrameVisibilityChanged += value; }
            remove { _uiApplication.DockableFrameVisibilityChanged -= value; }
        }

        public event EventHandler<FabricationPartBrowserChangedEventArgs> FabricationPartBrowserChanged
        {
            add { _uiApplication.FabricationPartBrowserChanged += value; }
            remove { _uiApplication.FabricationPartBrowserChanged -= value; }
        }

        public event EventHandler<FormulaEditingEventArgs> FormulaEditing
        {
            add { _uiApplication.FormulaEditing += value; }
            remove { _uiApplication.FormulaEditing -= value; }
        }

        public event EventHandler<IdlingEventArgs> Idling
        {
            add { _uiApplication.Idling += value; }
            remove { _uiApplication.Idling -= value; }
        }

        public event EventHandler<TransferredProjectStandardsEventArgs> TransferredProjectStandards
        {
            add { _uiApplication.TransferredProjectStandards += value; }
            remove { _uiApplication.TransferredProjectStandards -= value; }
        }

        public event EventHandler<TransferringProjectStandardsEventArgs> TransferringProjectStandards
        {
            add { _uiApplication.TransferringProjectStandards += value; }
            remove { _uiApplication.TransferringProjectStandards -= value; }
        }

        public event EventHandler<ViewActivatedEventArgs> ViewActivated
        {
            add { _uiApplication.ViewActivated += value; }
            remove { _uiApplication.ViewActivated -= value; }
        }

        public event EventHandler<ViewActivatingEventArgs> ViewActivating
        {
            add { _uiApplication.ViewActivating += value; }
            remove { _uiApplication.ViewActivating -= value; }
        }

        public void CreateRibbonTab(string tabName)
        {
            if (string.IsNullOrEmpty(tabName))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(tabName));
            }

            if (ComponentManager.Ribbon.FindTab(tabName) != null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("A tab named " + tabName + " already exists.");
            }

            ComponentManager.Ribbon.Tabs.Add(new RibbonTab { Id = tabName, Title = tabName });
            _tabs.Add(tabName);
        }

        /// <summary>
        /// The host also has a one-argument CreateRibbonPanel that puts the panel on its Add-Ins
        /// tab, and GetRibbonPanels to list panels; this stub offers only this two-argument form,
        /// and its panels are read back through CreatedPanels.
        /// </summary>
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (string.IsNullOrEmpty(panelName))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(panelName));
            }

            var tab = ComponentManager.Ribbon.FindTab(tabName);
            if (tab == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("No tab named " + tabName + " exists.");
            }

            var panelId = "CustomCtrl_%" + tabName + "%" + panelName;
            if (tab.FindPanel(panelId) != null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("A panel named " + panelName + " already exists in " + tabName + ".");
            }

            var panel = new RibbonPanel(_uiApplication, tabName, panelName, panelId);
            tab.Panels.Add(panel.Panel);
            _panels.Add(panel);
            return panel;
        }

        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            _uiApplication.RegisterDockablePane(id, title, provider);
        }

        public DockablePane GetDockablePane(DockablePaneId id)
        {
            return _uiApplication.GetDockablePane(id);
        }

        // The host's own way to the UIApplication, which add-ins reach by reflection.
        private UIApplication getUIApplication()
        {
            return _uiApplication;
        }
    }
}
