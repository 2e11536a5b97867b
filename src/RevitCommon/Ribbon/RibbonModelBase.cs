/*
 * Base for every ribbon node (tab, panel, item). Name and ShowMode are meant to come from XML
 * attributes, while Id is not serialized and is set in code. Subclasses must supply SelfModify for
 * post-load defaults and RefreshShow for document-kind visibility.
 */
using System;
using System.Xml.Serialization;
using Autodesk.Revit.UI;
using Common;

namespace RevitCommon.Ribbon
{
    [Serializable]
    public abstract class RibbonModelBase
    {
        /// <summary>
        /// Ribbon UI 统一标识符
        /// </summary>
        [XmlIgnore]
        private string m_id = string.Empty;

        /// <summary>
        /// 实际显示的名字。
        /// </summary>
        [XmlAttribute]
        private string m_name = string.Empty;

        /// <summary>
        /// 用来指示选项卡的出现位置；相当重要。
        /// </summary>
        [XmlAttribute]
        private ShowMode m_showMode = ShowMode.Project;

        /// <summary>
        /// Excluded from XML; the panel model composes its own Id in Create, so values here depend
        /// on code running after load.
        /// </summary>
        [XmlIgnore]
        public string Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        [XmlAttribute]
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Read as bit flags by RefreshShow implementations, checked against Family or Project
        /// depending on the open document.
        /// </summary>
        [XmlAttribute]
        public ShowMode ShowMode
        {
            get { return m_showMode; }
            set { m_showMode = value; }
        }

        /// <summary>
        /// 刷新针对不同的文档类型时模型显示与否
        /// </summary>
        /// <param name="isFamilyDoc"></param>
        public abstract void RefreshShow(bool isFamilyDoc);

        /// <summary>
        /// Called after loading to fill defaults and wire child-to-parent references before the UI
        /// is created.
        /// </summary>
        public abstract void SelfModify();
    }
}
