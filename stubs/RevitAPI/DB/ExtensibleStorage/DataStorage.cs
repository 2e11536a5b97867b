// Stand-in for the host's Autodesk.Revit.DB.ExtensibleStorage.DataStorage (RevitAPI): an element
// of the document that only holds extensible storage entities.
namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class DataStorage : Element
    {
        private DataStorage()
        {
        }

        public static DataStorage Create(Document document)
        {
            if (document == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(document));
            }

            var dataStorage = new DataStorage();
            document.AddElement(dataStorage);
            return dataStorage;
        }
    }
}
