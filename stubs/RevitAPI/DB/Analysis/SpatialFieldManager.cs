// Stand-in for the host's Autodesk.Revit.DB.Analysis.SpatialFieldManager (RevitAPI): the analysis
// results shown in one view: the result schemas registered and the primitives (a face with its
// points and values), kept as data; nothing is drawn here.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Analysis
{
    public class SpatialFieldManager : Element
    {
        private readonly List<AnalysisResultSchema> _results = new List<AnalysisResultSchema>();
        private readonly Dictionary<int, Primitive> _primitives = new Dictionary<int, Primitive>();
        private int _nextPrimitive;

        private SpatialFieldManager()
        {
        }

        internal int NumberOfMeasurements { get; private set; }

        public static SpatialFieldManager GetSpatialFieldManager(View view)
        {
            if (view == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(view));
            }

            return view.Document.Elements.OfType<SpatialFieldManager>().FirstOrDefault(m => m.OwnerViewId == view.Id);
        }

        public static SpatialFieldManager CreateSpatialFieldManager(View view, int numberOfMeasurements)
        {
            if (view == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(view));
            }

            if (numberOfMeasurements < 1)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentOutOfRangeException(nameof(numberOfMeasurements));
            }

            if (GetSpatialFieldManager(view) != null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The view already has a SpatialFieldManager.");
            }

            var manager = new SpatialFieldManager { NumberOfMeasurements = numberOfMeasurements };
            manager.OwnerViewId = view.Id;
            view.Document.AddElement(manager);
            return manager;
        }

        public int RegisterResult(AnalysisResultSchema resultSchema)
        {
            if (resultSchema == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(resultSchema));
            }

            _results.Add(resultSchema);
            return _results.Count - 1;
        }

        public IList<int> GetRegisteredResults()
        {
            return Enumerable.Range(0, _results.Count).ToList();
        }

        public AnalysisResultSchema GetResultSchema(int idx)
        {
            if (idx < 0 || idx >= _results.Count)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("No result is registered with this index.");
            }

            return _results[idx];
        }

        public int AddSpatialFieldPrimitive(Face face, Transform trf)
        {
            if (face == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(face));
            }

            var index = _nextPrimitive++;
            _primitives.Add(index, new Primitive { Face = face, Transform = trf });
            return index;
        }

        public void UpdateSpatialFieldPrimitive(int idx, FieldDomainPointsBase fieldDomainPoints, FieldValues fieldValues,
            int resultIndex)
        {
            if (!_primitives.TryGetValue(idx, out var primitive))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("No primitive has this index.");
            }

            GetResultSchema(resultIndex);
            // Neither argument is checked for null here, so a null fieldDomainPoints or
            // fieldValues fails with a NullReferenceException. Revit throws its
            // ArgumentNullException for a null argument.
            if (fieldDomainPoints.Count != fieldValues.Count)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The points and values differ in number.");
            }

            primitive.Points = fieldDomainPoints;
            primitive.Values = fieldValues;
            primitive.ResultIndex = resultIndex;
        }

        public void RemoveSpatialFieldPrimitive(int idx)
        {
            if (!_primitives.Remove(idx))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("No primitive has this index.");
            }
        }

        /// <summary>The primitives shown, by index.</summary>
        internal IReadOnlyDictionary<int, Primitive> Primitives => _primitives;

        internal sealed class Primitive
        {
            public Face Face;
            public Transform Transform;
            public FieldDomainPointsBase Points;
            public FieldValues Values;
            public int ResultIndex = -1;
        }
    }
}
