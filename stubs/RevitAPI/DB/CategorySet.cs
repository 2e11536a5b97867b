// Stand-in for the host's Autodesk.Revit.DB.CategorySet (RevitAPI): a set of categories.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class CategorySet : APIObject, IEnumerable
    {
        private readonly List<Category> items = new List<Category>();

        public int Size
        {
            get { return items.Count; }
        }

        public bool IsEmpty
        {
            get { return items.Count == 0; }
        }

        public bool Insert(Category category)
        {
            if (category == null || Contains(category))
            {
                return false;
            }
            items.Add(category);
            return true;
        }

        public bool Contains(Category category)
        {
            return category != null && items.Exists(c => c.Id == category.Id);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
