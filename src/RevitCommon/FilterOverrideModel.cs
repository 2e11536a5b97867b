/*
 * Pairs a parameter filter definition with the graphic overrides applied through it, plus a
 * visibility flag and an untyped Tag used as a marker. Only the filter definition and the override
 * settings are serialized. Visible and Tag are left out of the ISerializable data, so after
 * deserialization Visible is false and Tag is null; Tag is also excluded from XML output. ToString
 * builds the display text from the filter name and the Tag marker.
 */
using System;
using Autodesk.Revit.DB;
using RevitCommon;
using RevitCommon;
using Common;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Security.Permissions;

namespace RevitCommon
{
    [Serializable]
    public class FilterOverrideModel:ISerializable
    {
        private bool isVisibled;
        private ParameterFilterElementModel parameterFilter;
        private OverrideGraphicSettingsModel overrideGS;
        private object tag;

        public FilterOverrideModel()
        {
        }


        #region Properties
        public bool Visible
        {
            get { return isVisibled; }
            set { isVisibled = value; }
        }

        /// <summary>
        /// 过滤器定义
        /// </summary>
        public ParameterFilterElementModel ParameterFilterElement
        {
            get { return parameterFilter; }
            set { parameterFilter = value; }
        }

        /// <summary>
        /// 替换图形样式
        /// </summary>
        public OverrideGraphicSettingsModel OverrideGraphicSettings
        {
            get { return overrideGS; }
            set { overrideGS = value; }
        }

        /// <summary>
        /// 用于标识
        /// </summary>
        [XmlIgnore]
        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        #endregion Properties

        #region Method
        public override string ToString()
        {
            // Throws NullReferenceException when ParameterFilterElement is null, so the filter
            // must be assigned before the model is displayed.
            var result = this.ParameterFilterElement.Name;
            // Only a boxed true adds the suffix marking the filter as already existing. False,
            // null or a Tag of any other type leaves the bare filter name.
            if (this.Tag is bool && (bool)this.Tag)
                result += "（已存在）";
            return result;
        }
        #endregion Method

        #region Override ISerializable
        //反序列化的构造函数
        protected FilterOverrideModel(SerializationInfo info, StreamingContext context)
        {
            this.ParameterFilterElement = (ParameterFilterElementModel)info.GetValue("ParameterFilterElement", typeof(ParameterFilterElementModel));
            this.OverrideGraphicSettings = (OverrideGraphicSettingsModel)info.GetValue("OverrideGraphicSettings", typeof(OverrideGraphicSettingsModel));
        }

        //序列化的方法
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ParameterFilterElement", this.ParameterFilterElement);
            info.AddValue("OverrideGraphicSettings", this.OverrideGraphicSettings);
        }
        #endregion Override ISerializable
    }
}
