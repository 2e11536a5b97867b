/*
 * Serves as the XML root of the ribbon description: a list of tab models, filled by the XML
 * serializer through Load. Each operation walks the tabs in list order and forwards to each tab:
 * SelfModify to fill defaults after loading, CreateRibbon to build the Revit UI, and RefreshShow
 * to change visibility per document kind. The Find methods search the tabs in the same order and
 * return the first match.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Autodesk.Revit.UI;
using Common;

namespace RevitCommon.Ribbon
{
    /// <summary>
    /// 用 Xml 存储的最外层的模型。
    /// </summary>
    [XmlRoot("Ribbon")]
    public class RibbonModel : XmlSerializeBase
    {
        /// <summary>
        /// 每个模型必须包含至少一个选项卡模型。
        /// </summary>
        [XmlArray("RibbonTabs")]
        [XmlArrayItem("RibbonTab", typeof(RibbonTabModel))]
        public List<RibbonTabModel> RibbonTabList
        {
            // Getter-only, yet the XML serializer can fill it because it adds to the existing list
            // instance; the readonly field means it is never null.
            get { return m_ribbonTabList; }
        }

        private readonly List<RibbonTabModel> m_ribbonTabList = new List<RibbonTabModel>();

        /// <summary>
        /// 以 Name 为标识符来查找。查找成功，则返回 RibbonTabModel，未找到，则返回 null。
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public RibbonTabModel FindRibbonTab(string name)
        {
            // Null or empty names are rejected by the assertion before searching.
            name.AssertNotNullOrEmpty("name");
            foreach (var tab in RibbonTabList)
            {
                // The first tab whose Name matches wins, so a later tab with the same name is
                // never returned.
                if (tab.Name.OrdinalEquals(name))
                {
                    return tab;
                }
            }
            return null;
        }

        /// <summary>
        /// 以 Name 为标识符来查找。查找成功，则返回 RibbonPanelModel，未找到，则返回 null。
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public RibbonPanelModel FindRibbonPanel(string name)
        {
            name.AssertNotNullOrEmpty("name");
            foreach (var tab in RibbonTabList)
            {
                // Each tab searches its own panels; the first tab that reports a panel with this
                // name ends the search.
                var panelModel = tab.FindRibbonPanel(name);
                if (panelModel != null) return panelModel;
            }
            return null;
        }

        /// <summary>
        /// 以 Name 为标识符来查找。查找成功，则返回 RibbonItemModelBase，未找到，则返回 null。
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public RibbonItemModelBase FindRibbonItem(string name)
        {
            name.AssertNotNullOrEmpty("name");
            foreach (var tab in RibbonTabList)
            {
                // The search ends at the first tab that reports an item with this name, so an item
                // in an earlier tab shadows one with the same name in a later tab.
                var itemModel = tab.FindRibbonItem(name);
                if (itemModel != null) return itemModel;
            }
            return null;
        }

        /// <summary>
        /// 根据给定的选项卡的 Id 查找有无已经存在的选项卡。
        /// </summary>
        /// <param name="id"></param>
        /// <returns>若给定的选项卡 Id 已经存在，则返回 <c>true</c>，否则返回 <c>false</c></returns>
        public bool ExistsTab(string id)
        {
            id.AssertNotNullOrEmpty("id");
            // Matches on Id, unlike the Find methods, which match on Name.
            return RibbonTabList.Exists(a => a.Id.OrdinalEquals(id));
        }

        /// <summary>
        /// 创建整个 Ribbon UI
        /// </summary>
        /// <param name="uiCtrlApp"></param>
        public void CreateRibbon(UIControlledApplication uiCtrlApp)
        {
            foreach (var tab in RibbonTabList)
            {
                // Tabs are created in list order, each building its own panels and items.
                tab.Create(uiCtrlApp);
            }
        }

        #region 存取方法 Save and Load

        /// <summary>
        /// 刷新宿主文档环境下面板的隐藏和可见情况
        /// </summary>
        /// <param name="isFamilyDoc"></param>
        public void RefreshShow(bool isFamilyDoc)
        {
            foreach (var tab in RibbonTabList)
            {
                // Each tab passes the flag down to its panels and items.
                tab.RefreshShow(isFamilyDoc);
            }
        }

        public static RibbonModel Load(string filePath)
        {
            // Deserializes through the generic Load of XmlSerializeBase with this type as the
            // root.
            return Load<RibbonModel>(filePath);
        }

        public void SelfModify()
        {
            foreach (var tab in RibbonTabList)
            {
                // Lets each tab fill defaults and back-references down the tree after loading.
                tab.SelfModify();
            }
        }
        #endregion
    }
}
