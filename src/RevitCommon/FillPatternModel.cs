/*
 * Captures a fill pattern element as a small serializable snapshot of its document, integer id and
 * name, and later finds the matching element again by name. Only the name is persisted: the
 * ISerializable pair writes and reads just "Name", and Doc and IdValue are excluded from XML.
 * After a round trip those two stay null and zero, so ToPatternElement is the way back to a live
 * element.
 */
using System;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using RevitCommon;
using Common;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Security.Permissions;

namespace RevitCommon
{
    [Serializable]
    public class FillPatternModel : ISerializable
    {
        Document doc;
        int idValue;
        string name;

        public FillPatternModel()
        {
        }

        public FillPatternModel(FillPatternElement patternElem)
        {
            // The check comes first so that no property of patternElem is read before it has been
            // validated.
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

        public FillPatternElement ToPatternElement(Document doc)
        {
            var col = doc.OfClass<FillPatternElement>();
            // Returns the first element whose name passes OrdinalEquals against Name, with true as
            // the second argument; if nothing matches, the result is null.
            var pe = col.FirstOrDefault(a => a.Name.OrdinalEquals(this.Name, true));
            return pe as FillPatternElement;
        }

        #region Override ISerializable
        //反序列化的构造函数
        protected FillPatternModel(SerializationInfo info, StreamingContext context)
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

        public static FillPatternModel FromPatternElement(FillPatternElement patternElem)
        {
            // Returns null instead of constructing when IsValid reports false, so callers must
            // handle a null result.
            if (!patternElem.IsValid())
                return null;

            return new FillPatternModel(patternElem);
        }
    }
}
