// Stand-in for the host's Autodesk.Revit.DB.Category (RevitAPI): a category of the document.
namespace Autodesk.Revit.DB
{
    public class Category : APIObject
    {
        internal Category(ElementId id, string name, CategoryType categoryType)
        {
            Id = id;
            Name = name;
            CategoryType = categoryType;
        }

        public ElementId Id { get; }

        public string Name { get; internal set; }

        public CategoryType CategoryType { get; }

        public bool CanAddSubcategory
        {
            get { return CategoryType == CategoryType.Model || CategoryType == CategoryType.Annotation; }
        }

        public override bool Equals(object obj)
        {
            return obj is Category other && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
