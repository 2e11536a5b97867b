/*
 * Snapshot of a line pattern element (its document, integer id and name) that mirrors the fill
 * pattern snapshot. Only Name is written by GetObjectData and read by the deserialization
 * constructor, and Doc and IdValue are kept out of XML. A restored instance therefore has no
 * document or id, and ToPatternElement looks up a live LinePatternElement in a given document by
 * name. FromPatternElement is the guarded factory that yields null for elements failing IsValid.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using RevitCommon;
using RevitCommon;
using Common;
using System.Runtime.Serialization;
using System.Security.Permissions;


namespace RevitCommon
{
    [Serializable]
    public class LinePatternModel:ISerializable
    {
        private Document doc;
        private int idValue;
        private string name;

        public LinePatternModel()
        {
        }

        public LinePatternModel(LinePatternElement patternElem)
        {
            patternElem.AssertNotNullAndValid( "patternElem");
            this.Doc = patternElem.Document;
            this.IdValue = patternElem.Id.IntegerValue;
            this.Name = patternElem.Name;
        }

        #region Properties

        [XmlIgnore]
        public Document Doc
        {
            get { return doc; }
            set { doc = value; }
        }

        [XmlIgnore]
        public int IdValue
        {
            get { return idValue; }
            set { idValue = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        #endregion Properties

        public LinePatternElement ToPatternElement(Document doc)
        {
            // The document is checked first because the lookup runs against this argument rather
            // than the stored Doc, which is null after deserialization.
            doc.AssertNotNull("doc");
            var col = doc.OfClass<LinePatternElement>();
            // The first name match wins; when no element in the document matches, null is
            // returned.
            var result = col.FirstOrDefault(a => a.Name.OrdinalEquals(this.Name, true));

            return result as LinePatternElement;
        }

        #region Override ISerializable
        //反序列化的构造函数
        protected LinePatternModel(SerializationInfo info, StreamingContext context)
        {
            this.Name = info.GetString("Name");
        }

        //序列化的方法
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", this.Name);
        }
        #endregion Override ISerializable

        public static LinePatternModel FromPatternElement(LinePatternElement patternElem)
        {
            if (!patternElem.IsValid())
                return null;

            return new LinePatternModel(patternElem);
        }
    }
}
