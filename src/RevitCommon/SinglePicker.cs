/*
 * Picks one element using the inherited object type, filter and prompt, and stores its reference
 * in PickedData.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitCommon
{
    public sealed class SinglePicker : ElemPickerBase
    {
        public SinglePicker(UIDocument uiDoc) : base(uiDoc)
        {
            Prompt = @"单击拾取一个图元";
        }

        protected override bool Pick()
        {
            Reference reference
                = UiDoc.Selection.PickObject(PickObjType, Filter, Prompt);
            // The single reference is wrapped in an array, without a view direction.
            PickedData.Initiate(Doc, new[] { reference });
            return true;
        }
    }
}
