/*
 * Describes a line style as an optional color, a pen weight and an optional line pattern, built
 * from Revit values and serialized under the keys Color, Weight and LinePattern. Every constructor
 * sets the weight field to -1 as its unset value before any real value is assigned. Create is the
 * guarded entry point: it returns null when none of the three inputs carry anything usable, and
 * otherwise defers to the validating constructor.
 */
using System;
using Autodesk.Revit.DB;
using RevitCommon;
using Common;
using System.Xml.Serialization;
using RevitCommon;
using System.Runtime.Serialization;
using System.Security.Permissions;


namespace RevitCommon
{
    [Serializable]
    public class LineStyleModel:ISerializable
    {
        ColorModel colorModel;
        int weight;
        LinePatternModel linePattern;


        public LineStyleModel()
        {
            weight = -1;
        }

        public LineStyleModel(Color lineColor, int weight, LinePatternElement linePatternElem)
        {
            this.weight = -1;

            // Accepted weights are 1 to 16 or OverrideGraphicSettings.InvalidPenNumber; for
            // example 5 passes, while 0 or 17 throws ArgumentOutOfRangeException.
            if ((weight <= 0 && weight != OverrideGraphicSettings.InvalidPenNumber) || weight > 16)
                throw new ArgumentOutOfRangeException("weight");

            if (lineColor == null) Color = null;
            else Color = ColorModel.FromRevitColor(lineColor);

            Weight = weight;

            if (linePatternElem == null) LinePattern = null;
            else LinePattern = LinePatternModel.FromPatternElement(linePatternElem);
        }

        #region Properties
        public ColorModel Color
        {
            get { return colorModel; }
            set { colorModel = value; }
        }

        public int Weight
        {
            get { return weight; }
            set { weight = value; }
        }

        public LinePatternModel LinePattern
        {
            get { return linePattern; }
            set { linePattern = value; }
        }
        #endregion Properties

        #region Override ISerializable
        //反序列化的构造函数
        protected LineStyleModel(SerializationInfo info, StreamingContext context)
        {
            weight = -1;

            // The as cast leaves Color null when the stored entry was null.
            Color = info.GetValue("Color", typeof(ColorModel)) as ColorModel;
            Weight = info.GetInt32("Weight");
            LinePattern = (LinePatternModel)info.GetValue("LinePattern", typeof(LinePatternModel));
        }

        //序列化的方法
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Color", Color);
            info.AddValue("Weight", Weight);
            info.AddValue("LinePattern", LinePattern);
        }
        #endregion Override ISerializable
        public static LineStyleModel Create(Color lineColor, int lineWeight, LinePatternElement linePatternElem)
        {
            // Null is returned only when all three tests hold. With a valid color and a weight of
            // 0 the check passes, but the constructor then throws for the weight.
            if (!lineColor.IsValid() && !linePatternElem.IsValid() && lineWeight < 0)
                return null;

            return new LineStyleModel(lineColor, lineWeight, linePatternElem);
        }
    }
}
