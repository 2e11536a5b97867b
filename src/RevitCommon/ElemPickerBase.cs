/*
 * Sets up an element pick and hands off to the base picker. The constructor sets the object type
 * to Element and creates an empty PickedData holder; a selection filter can also be set. Execute
 * uses SelectionFilter.Default when no filter is set. For LinkedElement picks it also sets the
 * filter's IfLinkElement flag, then returns the base class's result.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;


namespace RevitCommon
{
    [DebuggerDisplay("{CLASS_NAME} PickedRefs.Count: {PickedRefs.Count} PickType: {PickObjType.ToString()}")]
    public abstract class ElemPickerBase : PickerBase
    {
        private ObjectType _pickObjType;
        private ISelectionFilter _filter;
        private PickedData _pickedData;


        protected ElemPickerBase(UIDocument uiDoc)
            : base(uiDoc)
        {
            _pickObjType = ObjectType.Element;
            _pickedData = new PickedData();
        }

        #region 属性

        public ObjectType PickObjType
        {
            get => _pickObjType;
            set => _pickObjType = value;
        }


        public ISelectionFilter Filter
        {
            get => _filter;
            set => _filter = value;
        }


        public PickedData PickedData
        {
            get => _pickedData;
            protected set => _pickedData = value;
        }

        #endregion

        #region 拾取

        public override PickerResult Execute()
        {
            if (Filter == null)
                Filter = SelectionFilter.Default;

            //ObjectType为LinkedElement即表示只拾取RevitLinkInstance单向链接的元素，所以需要设置 IfLinkElement
            if(PickObjType == ObjectType.LinkedElement 
                && Filter != null )
            {
                // Only a SelectionFilter instance has IfLinkElement; any other ISelectionFilter is
                // passed on unchanged, even for linked picks.
                if (Filter is SelectionFilter filter)
                {
                    filter.IfLinkElement = true;
                }
            }

            return base.Execute();
        }

        #endregion

    }
}
