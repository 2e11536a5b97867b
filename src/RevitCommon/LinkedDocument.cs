/*
 * Wraps a Revit link instance and serves its host document, linked document, id, unique id and
 * transforms through Getter holders. Each holder is filled on first read, and later reads reuse
 * the stored value instead of querying the instance again. Only the linked document can be re-read
 * on demand, through GetLinkDocument(true); the other values keep what they held at first access.
 * Equality and hashing rest on the element id alone.
 */
namespace RevitCommon
{
    using Autodesk.Revit.DB;
    using Common;
    using System;

    public sealed class LinkedDocument : IEquatable<LinkedDocument>
    {
        private readonly RevitLinkInstance _instance;
        /// <summary>
        /// Each holder starts empty, is filled by its own property and is never cleared afterwards.
        /// </summary>
        private Getter<Autodesk.Revit.DB.Document> _document;
        private Getter<Autodesk.Revit.DB.Document> _linkDocument;
        private Getter<ElementId> _id;
        private Getter<string> _uniqueId;
        private Getter<Transform> _transform;
        private Getter<Transform> _totalTransform;

        public LinkedDocument(RevitLinkInstance instance)
        {
            // A null instance is rejected here, so the properties can read RevitLinkInstance
            // directly.
            instance.AssertNotNull("instance");
            _instance = instance;
        }

        public RevitLinkInstance RevitLinkInstance => _instance;

        public Autodesk.Revit.DB.Document Document
        {
            get
            {
                if (!Getter.HasValue(_document))
                {
                    Getter.SetValue(ref _document, RevitLinkInstance.Document);
                }
                return _document.Value;
            }
        }

        public Autodesk.Revit.DB.Document LinkDocument => GetLinkDocument();

        public Autodesk.Revit.DB.Document GetLinkDocument(bool actual = false)
        {
            // With actual set, the link is queried again and the stored document is replaced, so a
            // load or unload since the first read is seen. Otherwise the first stored value is
            // returned.
            if (actual)
            {
                Getter.SetValue(ref _linkDocument, RevitLinkInstance.GetLinkDocument());
            }
            else if (!Getter.HasValue(_linkDocument))
            {
                Getter.SetValue(ref _linkDocument, RevitLinkInstance.GetLinkDocument());
            }
            return _linkDocument.Value;
        }

        public bool IsLoaded(bool actual = false)
        {
            // A null link document counts as not loaded. Pass actual to test the current state
            // rather than the stored one.
            return (GetLinkDocument(actual) != null);
        }

        public ElementId Id
        {
            get
            {
                if (!Getter.HasValue(_id))
                {
                    Getter.SetValue(ref _id, RevitLinkInstance?.Id);
                }
                return _id.Value;
            }
        }

        public string UniqueId
        {
            get
            {
                if (!Getter.HasValue(_uniqueId))
                {
                    Getter.SetValue(ref _uniqueId, RevitLinkInstance.UniqueId);
                }
                return _uniqueId.Value;
            }
        }

        public Transform Transform
        {
            get
            {
                if (!Getter.HasValue(_transform))
                {
                    Getter.SetValue(ref _transform, RevitLinkInstance.GetTransform());
                }
                return _transform.Value;
            }
        }

        public Transform TotalTransform
        {
            get
            {
                if (!Getter.HasValue(_totalTransform))
                {
                    Getter.SetValue(ref _totalTransform, RevitLinkInstance.GetTotalTransform());
                }
                return _totalTransform.Value;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (GetType() != obj.GetType()) return false;
            return Equals(obj as LinkedDocument);
        }

        public bool Equals(LinkedDocument other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            if (GetType() != other.GetType()) return false;

            // Only Id is compared, so two wrappers over the same link instance are equal even if
            // one holds a refreshed link document.
            return (Id == other.Id);
        }

        public override int GetHashCode()
        {
            // A null Id hashes as InvalidElementId, which keeps the hash consistent with Equals
            // comparing the same Id.
            return (Id ?? ElementId.InvalidElementId).GetHashCode();
        }
    }
}
