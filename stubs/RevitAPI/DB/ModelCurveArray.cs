// Stand-in for the host's Autodesk.Revit.DB.ModelCurveArray and ModelCurveArrArray (RevitAPI).
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Only appending, counting and enumeration are offered here; the host's arrays can also index,
    /// insert and clear.
    /// </summary>
    public class ModelCurveArray : APIObject, IEnumerable
    {
        private readonly List<ModelCurve> items = new List<ModelCurve>();

        public int Size
        {
            get { return items.Count; }
        }

        public bool IsEmpty
        {
            get { return items.Count == 0; }
        }

        public void Append(ModelCurve item)
        {
            items.Add(item);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class ModelCurveArrArray : APIObject, IEnumerable
    {
        private readonly List<ModelCurveArray> items = new List<ModelCurveArray>();

        public int Size
        {
            get { return items.Count; }
        }

        public bool IsEmpty
        {
            get { return items.Count == 0; }
        }

        public void Append(ModelCurveArray item)
        {
            items.Add(item);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
