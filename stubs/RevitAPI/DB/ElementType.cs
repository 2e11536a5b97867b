// Stand-in for the host's Autodesk.Revit.DB.ElementType (RevitAPI): the type of elements.
namespace Autodesk.Revit.DB
{
    public class ElementType : Element
    {
        internal ElementType()
        {
            AddTypeParameters();
        }

        /// <summary>The name of the type's family; system types keep their own family name.</summary>
        public virtual string FamilyName
        {
            get { return SystemFamilyName ?? string.Empty; }
        }

        internal string SystemFamilyName { get; set; }

        private void AddTypeParameters()
        {
            AddParameter(BuiltInParameter.ALL_MODEL_FAMILY_NAME, StorageType.String, () => FamilyName, null);
        }

        internal override void OnDuplicated(Element original)
        {
            base.OnDuplicated(original);
            AddTypeParameters();
        }
    }
}
