/*
 * Describes a ribbon tab as a serializable list of panel models and builds it into a live Revit
 * tab. Add stores a weak back-reference from each panel to its tab, so a panel never keeps its tab
 * alive. Create builds the tab, fetches its Autodesk.Windows handle and creates each panel in list
 * order. RefreshShow uses that handle, so it must run after Create.
 */
namespace RevitCommon.Ribbon
{
    using Autodesk.Revit.UI;
    using Autodesk.Windows;
    using Common;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Xml.Serialization;
    using UIFramework;
    using RibbonPanel = Autodesk.Revit.UI.RibbonPanel;

    [Serializable]
    [DebuggerDisplay("<RibbonTabModel>: Id - {Id}")]
    public class RibbonTabModel : RibbonModelBase
    {
        readonly List<RibbonPanelModel> panelModelList;
        /// <summary>
        /// Holds the Revit panels returned by Create, in the same order as the panel models.
        /// </summary>
        readonly IList<RibbonPanel> pannelList;

        public RibbonTabModel()
        {
            this.panelModelList = new List<RibbonPanelModel>();
            this.pannelList = new List<RibbonPanel>();
        }

        public RibbonTabModel(string name)
        {
            this.panelModelList = new List<RibbonPanelModel>();
            this.pannelList = new List<RibbonPanel>();
            Name = name;
        }

        [XmlArray("RibbonPanels")]
        [XmlArrayItem("RibbonPanel", typeof(RibbonPanelModel))]
        public List<RibbonPanelModel> PanelModelList
        {
            get
            {
                return this.panelModelList;
            }
        }

        public void Add(RibbonPanelModel panelModel)
        {
            panelModel.AssertNotNull("panelModel");

            this.PanelModelList.Add(panelModel);
            panelModel.TabModel = new WeakReference<RibbonTabModel>(this);
        }

        /// <summary>
        /// Gives each panel a fresh back-reference to this tab before that panel modifies itself,
        /// so panels placed straight into PanelModelList are linked too.
        /// </summary>
        public override void SelfModify()
        {
            foreach (var panelModel in this.PanelModelList)
            {
                panelModel.TabModel = new WeakReference<RibbonTabModel>(this);
                panelModel.SelfModify();
            }
        }

        [XmlIgnore]
        public IList<RibbonPanel> PannelList
        {
            get
            {
                return this.pannelList;
            }
        }

        [CLSCompliant(false)]
        [XmlIgnore]
        public RibbonTab RibbonTab_
        {
            get; private set;
        }

        /// <summary>
        /// ShowMode is tested as flags. With only Project set, a family document gives Project
        /// &amp; Family = None and hides the tab, while a project document shows it. Panels are
        /// refreshed after the tab in both cases.
        /// </summary>
        public override void RefreshShow(bool isFamilyDoc)
        {
            if (isFamilyDoc)
            {
                this.RibbonTab_.IsVisible = (this.ShowMode & ShowMode.Family) != ShowMode.None;
            }
            else
            {
                this.RibbonTab_.IsVisible = (this.ShowMode & ShowMode.Project) != ShowMode.None;
            }

            foreach (var panelModel in this.PanelModelList)
            {
                panelModel.RefreshShow(isFamilyDoc);
            }
        }

        public string Create(UIControlledApplication uiCtrlApp)
        {
            uiCtrlApp.AssertNotNull("uiCtrlApp");

            // The tab name also serves as the Id and as the tab argument to each panel's Create.
            var panelName = this.Name; ;
            uiCtrlApp.CreateRibbonTab(panelName);

            this.Id = panelName;
            // Looks up the new tab in the Autodesk.Windows ribbon by its Id; RefreshShow later
            // toggles this tab's visibility.
            this.RibbonTab_ = RevitRibbonControl.RibbonControl.FindTab(this.Id);

            foreach (var panelModel in this.PanelModelList)
            {
                RibbonPanel pannel = panelModel.Create(uiCtrlApp, panelName);
                this.PannelList.Add(pannel);
            }

            return panelName;
        }

        /// <summary>
        /// Returns the first panel model whose Name matches under OrdinalEquals, or null if none
        /// matches.
        /// </summary>
        public RibbonPanelModel FindRibbonPanel(string name)
        {
            name.AssertNotNullOrEmpty("name");

            foreach (var panel in this.PanelModelList)
            {
                if (panel.Name.OrdinalEquals(name))
                {
                    return panel;
                }
            }

            return null;
        }

        public RibbonItemModelBase FindRibbonItem(string name)
        {
            name.AssertNotNullOrEmpty("name");

            foreach (var panel in this.PanelModelList)
            {
                // Asks each panel in list order and returns the first non-null hit, so a name
                // repeated across panels resolves to the earliest panel.
                var result = panel.FindRibbonItem(name);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }
    }
}
