// Stand-in for the host's Autodesk.Revit.UI.Selection.Selection (RevitAPIUI): no screen here, so
// each pick answers from Picks, a queue that the host or a test fills beforehand (a Reference for
// PickObject, a Reference or an IList<Reference> for PickObjects, an XYZ for PickPoint); when
// none is left the pick is cancelled as the user's Esc would, with OperationCanceledException.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using OperationCanceledException = Autodesk.Revit.Exceptions.OperationCanceledException;

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        private readonly UIDocument _uiDocument;
        private readonly List<ElementId> _selected = new List<ElementId>();

        public Selection(UIDocument uiDocument)
        {
            _uiDocument = uiDocument;
        }

        /// <summary>The answers of the next picks, in order.</summary>
        public Queue<object> Picks { get; } = new Queue<object>();

        /// <summary>The prompts of the picks asked so far.</summary>
        public List<string> Prompts { get; } = new List<string>();

        public ICollection<ElementId> GetElementIds()
        {
            return new List<ElementId>(_selected);
        }

        public void SetElementIds(ICollection<ElementId> elementIds)
        {
            _selected.Clear();
            if (elementIds != null)
            {
                _selected.AddRange(elementIds);
            }
        }

        public Reference PickObject(ObjectType objectType)
        {
            return PickObject(objectType, null, null);
        }

        public Reference PickObject(ObjectType objectType, string statusPrompt)
        {
            return PickObject(objectType, null, statusPrompt);
        }

        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter)
        {
            return PickObject(objectType, selectionFilter, null);
        }

        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            Prompts.Add(statusPrompt);
            while (true)
            {
                var reference = Next<Reference>();
                // A pick the filter refuses is not taken, as the host would not let it be clicked.
                if (Allows(objectType, selectionFilter, reference))
                {
                    return reference;
                }
            }
        }

        public IList<Reference> PickObjects(ObjectType objectType)
        {
            return PickObjects(objectType, null, null, null);
        }

        public IList<Reference> PickObjects(ObjectType objectType, string statusPrompt)
        {
            return PickObjects(objectType, null, statusPrompt, null);
        }

        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter)
        {
            return PickObjects(objectType, selectionFilter, null, null);
        }

        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            return PickObjects(objectType, selectionFilter, statusPrompt, null);
        }

        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt,
            IList<Reference> pPreSelected)
        {
            Prompts.Add(statusPrompt);
            var picked = NextAnswer(a => a is Reference || a is IEnumerable<Reference>);
            var references = picked as IEnumerable<Reference> ?? new[] { (Reference)picked };
            var result = new List<Reference>();
            if (pPreSelected != null)
            {
                result.AddRange(pPreSelected);
            }

            result.AddRange(references.Where(r => Allows(objectType, selectionFilter, r)));
            return result;
        }

        public XYZ PickPoint()
        {
            return PickPoint(ObjectSnapTypes.None, null);
        }

        public XYZ PickPoint(string statusPrompt)
        {
            return PickPoint(ObjectSnapTypes.None, statusPrompt);
        }

        public XYZ PickPoint(ObjectSnapTypes snapSettings)
        {
            return PickPoint(snapSettings, null);
        }

        public XYZ PickPoint(ObjectSnapTypes snapSettings, string statusPrompt)
        {
            Prompts.Add(statusPrompt);
            return Next<XYZ>();
        }

        private T Next<T>() where T : class
        {
            return (T)NextAnswer(a => a is T);
        }

        /// <summary>The next answer of the kind asked (answers of another kind are passed over).</summary>
        private object NextAnswer(Func<object, bool> isOfKind)
        {
            while (Picks.Count > 0)
            {
                var answer = Picks.Dequeue();
                if (isOfKind(answer))
                {
                    return answer;
                }
            }

            // A user's Esc comes some time after the pick began, never at once (callers take a
            // cancel within their first moments as a pick that failed to start, and retry it).
            System.Threading.Thread.Sleep(200);
            throw new OperationCanceledException("The user aborted the pick operation.");
        }

        private bool Allows(ObjectType objectType, ISelectionFilter filter, Reference reference)
        {
            if (filter == null)
            {
                return true;
            }

            // As the host does, every pick asks the element first; point, edge and face picks then ask the reference.
            var element = _uiDocument.Document.GetElement(reference.ElementId);
            if (element == null || !filter.AllowElement(element))
            {
                return false;
            }

            return objectType == ObjectType.Element || filter.AllowReference(reference, reference.GlobalPoint);
        }
    }
}
