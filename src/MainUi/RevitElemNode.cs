/*
 * A tree-view node that wraps a Revit element; its title and id are fixed when the node is built.
 * A null element gives a placeholder title and a null Id, and an element that is no longer valid
 * gives the invalid element id.
 */
using Autodesk.Revit.DB;
using Common;

namespace MainUi
{
    /// <summary>
    /// 基于 Revit 图元的树状视图节点。
    /// </summary>
    public sealed class RevitElemNode : TreeViewElement
    {
        private readonly Element _elem;


        private readonly ElementId _Id;


        private string _Name;


        public RevitElemNode(Element elem, bool withId = false)
        {
            _elem = elem;
            if (elem == null)
            {
                Title = "{null}";
                _Id = null;
                return;
            }
            if (!elem.IsValidObject)
            {
                Title = "Invalid Element";
                _Id = ElementId.InvalidElementId;
                return;
            }
            
            Title = elem.Name + (withId ? " - " + elem.Id.IntegerValue : string.Empty);
            _Id = new ElementId(elem.Id.IntegerValue);
        }


        public Element Elem => _elem;

        public ElementId Id => _Id;

        public string Name
        {
            // The first read of Name falls back to Title, or to an empty string, and keeps that
            // value afterwards even if Title changes later.
            get => _Name ?? (_Name = Title ?? string.Empty);
            set => _Name = value;
        }

        public override object Clone()
        {
            return new RevitElemNode(Elem);
        }
    }
}
