/*
 * Models one ribbon panel: two ordered lists of item models, main and slide-out, read from XML
 * with element names mapped to concrete button and text box models. SelfModify and Add/AddSlideOut
 * give each item a weak back-reference to this panel. Create builds the Revit panel on a named
 * tab, composes the panel Id from the parent tab model, and creates every item in order. It adds a
 * slide-out section only when there are slide-out items and records the resulting Revit items.
 * RefreshShow then toggles the panel's visibility and cascades to all items.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using Common;
using Common.Collections;

namespace RevitCommon.Ribbon
{
    [Serializable]
    [DebuggerDisplay("<RibbonPanelModel>: Id - {" + nameof(Id) + "}")]
    public class RibbonPanelModel : RibbonModelBase
    {
        /// <summary>
        /// ItemModel 列表
        /// </summary>
        [XmlArray("RibbonItems")]
        [XmlArrayItem("PushButton", typeof(PushButtonModel))]
        [XmlArrayItem("PulldownButton", typeof(PulldownButtonModel))]
        [XmlArrayItem("SplitButton", typeof(SplitButtonModel))]
        [XmlArrayItem("CheckedButton", typeof(CheckedButtonModel))]
        [XmlArrayItem("TextBox", typeof(TextBoxModel))]
        public List<RibbonItemModelBase> ItemModelList
        {
            get { return m_itemModelList; }
        }

        /// <summary>
        /// Readonly and initialized, so it is never null and the serializer adds loaded items into
        /// it.
        /// </summary>
        private readonly List<RibbonItemModelBase> m_itemModelList = new List<RibbonItemModelBase>();

        /// <summary>
        /// SlideOutItemModel 列表
        /// </summary>
        [XmlArray("SlideOutRibbonItems")]
        [XmlArrayItem("PushButton", typeof(PushButtonModel))]
        [XmlArrayItem("PulldownButton", typeof(PulldownButtonModel))]
        [XmlArrayItem("SplitButton", typeof(SplitButtonModel))]
        [XmlArrayItem("CheckedButton", typeof(CheckedButtonModel))]
        [XmlArrayItem("TextBox", typeof(TextBoxModel))]
        public List<RibbonItemModelBase> SlideOutItemModelList
        {
            get { return m_slideOutItemModelList; }
        }

        /// <summary>
        /// Items here are created after the panel's slide-out is added in Create.
        /// </summary>
        private readonly List<RibbonItemModelBase> m_slideOutItemModelList = new List<RibbonItemModelBase>();

        /// <summary>
        /// 所在选项卡的模型
        /// </summary>
        [XmlIgnore]
        private WeakReference<RibbonTabModel> m_tabModel;

        /// <summary>
        /// 所在选项卡的模型
        /// </summary>
        [XmlIgnore]
        public WeakReference<RibbonTabModel> TabModel
        {
            // Create dereferences this with TryGetTarget to build Id, so it must be assigned
            // before Create runs.
            get { return m_tabModel; }
            set { m_tabModel = value; }
        }

        /// <summary>
        /// The XML serializer needs this parameterless constructor to create panels while loading.
        /// </summary>
        public RibbonPanelModel()
        {
        }

        public RibbonPanelModel(string name)
        {
            Name = name;
        }

        /// <summary>
        /// 手动修改所有的 RibbonPanelModel，将默认的数据写入 Xml 中。
        /// </summary>
        public override void SelfModify()
        {
            // The back-reference is set before each item's own SelfModify runs, for main and
            // slide-out items alike.
            foreach (var itemModel in ItemModelList)
            {
                itemModel.PanelModel = new WeakReference<RibbonPanelModel>(this);
                itemModel.SelfModify();
            }
            foreach (var itemModel in SlideOutItemModelList)
            {
                itemModel.PanelModel = new WeakReference<RibbonPanelModel>(this);
                itemModel.SelfModify();
            }
        }

        /// <summary>
        /// Autodesk.Revit.UI.RibbonPanel
        /// </summary>
        [XmlIgnore]
        private Autodesk.Revit.UI.RibbonPanel m_ribbonPanel;

        /// <summary>
        /// 当前的面板。
        /// </summary>
        [XmlIgnore]
        public Autodesk.Revit.UI.RibbonPanel RibbonPanel
        {
            get { return m_ribbonPanel; }
            // Only Create assigns it, so it stays null until the panel has been created.
            private set { m_ribbonPanel = value; }
        }

        /// <summary>
        /// 对应于 Model 中 RibbonItemList 的工具列表
        /// </summary>
        [XmlIgnore]
        private readonly IList<Autodesk.Revit.UI.RibbonItem> m_itemList = new List<Autodesk.Revit.UI.RibbonItem>();

        /// <summary>
        /// 对应于 Model 中 RibbonItemList 的工具列表
        /// </summary>
        [XmlIgnore]
        public IList<Autodesk.Revit.UI.RibbonItem> ItemList
        {
            // Filled by Create with main items first, then slide-out items: with 3 main and 2
            // slide-out models, the second slide-out item is at index 4.
            get { return m_itemList; }
        }

        /// <summary>
        /// RibbonPanel 绑定到的 Tab 的名字。用于无 UI 的程序集中获得对应的 UI。
        /// </summary>
        [XmlIgnore]
        private string m_ribbonTabName;

        /// <summary>
        /// RibbonPanel 绑定到的 Tab 的名字。用于无 UI 的程序集中获得对应的 UI。
        /// </summary>
        [XmlIgnore]
        public string RibbonTabName
        {
            get { return m_ribbonTabName; }
            // Set at the end of Create to the tab name the panel was created on.
            private set { m_ribbonTabName = value; }
        }

        public void Add(RibbonItemModelBase itemModel)
        {
            ArgumentHelperExtensions.AssertNotNull(itemModel, "itemModel");
            ItemModelList.Add(itemModel);
            // Sets the back-reference at once, so items added in code have PanelModel without
            // waiting for SelfModify.
            itemModel.PanelModel = new WeakReference<RibbonPanelModel>(this);
        }

        public void AddSlideOut(RibbonItemModelBase itemModel)
        {
            ArgumentHelperExtensions.AssertNotNull(itemModel, "itemModel");
            SlideOutItemModelList.Add(itemModel);
            // Same as Add, but the item will land in the slide-out section when Create runs.
            itemModel.PanelModel = new WeakReference<RibbonPanelModel>(this);
        }

        /// <summary>
        /// 以 Autodesk.Windows 打头的类库，是非正式发布的类库。其中是内部 UI 架构。
        /// </summary>
        [XmlIgnore]
        [CLSCompliant(false)]
        public Autodesk.Windows.RibbonPanel RibbonPanel_
        {
            get { return m_ribbonPanel_; }
            private set { m_ribbonPanel_ = value; }
        }

        /// <summary>
        /// Assigned in Create only when the tab model is still reachable; otherwise it keeps its
        /// previous value.
        /// </summary>
        private Autodesk.Windows.RibbonPanel m_ribbonPanel_;

        public override void RefreshShow(bool isFamilyDoc)
        {
            // Needs RibbonPanel from Create; a ShowMode with both Family and Project bits keeps
            // the panel visible in either kind of document.
            if (isFamilyDoc) RibbonPanel.Visible = (ShowMode & ShowMode.Family) != 0;
            else RibbonPanel.Visible = (ShowMode & ShowMode.Project) != 0;
            // Both main items and slide-out items are refreshed.
            foreach (var item in ItemModelList)
            {
                item.RefreshShow(isFamilyDoc);
            }
            foreach (var item in SlideOutItemModelList)
            {
                item.RefreshShow(isFamilyDoc);
            }
        }

        /// <summary>
        /// 以计算得到的 <see cref="RibbonModelBase.Id"/> 作为标识创建一个 <see cref="Autodesk.Revit.UI.RibbonPanel"/>
        /// </summary>
        /// <param name="uiCtrlApp"></param>
        /// <param name="tabName"></param>
        /// <returns></returns>
        public Autodesk.Revit.UI.RibbonPanel Create(UIControlledApplication uiCtrlApp, string tabName)
        {
            uiCtrlApp.AssertNotNull("uiCtrlApp");
            tabName.AssertNotNullOrEmpty("tabName");

            // The Revit panel is created on the given tab, with Name as its title.
            var ribbonPnl = uiCtrlApp.CreateRibbonPanel(tabName, Name);

            RibbonTabModel tabModel;

            // If the tab model is no longer reachable, Id and RibbonPanel_ are left unchanged, but
            // items are still created.
            if (TabModel.TryGetTarget(out tabModel))
            {
                // For example, tab Id "T" and panel Name "Walls" give "CustomCtrl_%T%Walls", which
                // is the key passed to FindPanel on the tab's internal RibbonTab_.
                Id = "CustomCtrl_%" + tabModel.Id + "%" + Name;
                RibbonPanel_ = tabModel.RibbonTab_.FindPanel(Id);
            }
            foreach (var itemModel in ItemModelList)
            {
                // Each item model creates its own Revit item on this panel in list order, and the
                // result is recorded in ItemList.
                var item = itemModel.Create(ribbonPnl);
                ItemList.Add(item);
            }
            if (!SlideOutItemModelList.IsEmpty())
            {
                // Called once, only when slide-out items exist; Revit puts items added after
                // AddSlideOut into the panel's slide-out area, so this must come before creating
                // them.
                ribbonPnl.AddSlideOut();
                foreach (var itemModel in SlideOutItemModelList)
                {
                    var item = itemModel.Create(ribbonPnl);
                    ItemList.Add(item);
                }
            }
            RibbonTabName = tabName;
            // Stores the created panel and returns the same instance to the caller.
            return RibbonPanel = ribbonPnl;
        }

        /// <summary>
        /// 以 Name 属性查找给定的 RibbonItemModelBase。若未找到，则返回 null。
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public RibbonItemModelBase FindRibbonItem(string name)
        {
            // Null or empty names are rejected; main items are searched before slide-out items, so
            // a main item shadows a slide-out item with the same name.
            name.AssertNotNullOrEmpty("name");
            foreach (var itemModel in ItemModelList)
            {
                if (itemModel.Name.OrdinalEquals(name))
                {
                    return itemModel;
                }
            }
            foreach (var itemModel in SlideOutItemModelList)
            {
                if (itemModel.Name.OrdinalEquals(name))
                {
                    return itemModel;
                }
            }
            return null;
        }
    }
}
