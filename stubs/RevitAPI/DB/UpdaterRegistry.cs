// Stand-in for the host's Autodesk.Revit.DB.UpdaterRegistry (RevitAPI): the registered updaters and their
// triggers; a committed transaction runs the updaters whose triggers match its changes.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public static class UpdaterRegistry
    {
        private class Registration
        {
            public IUpdater Updater;
            public Document Document;
            public bool IsOptional;
            public readonly List<KeyValuePair<ElementFilter, ChangeType>> Triggers = new List<KeyValuePair<ElementFilter, ChangeType>>();
        }

        private static readonly List<Registration> registrations = new List<Registration>();

        private static Registration Find(UpdaterId id)
        {
            return id == null ? null : registrations.FirstOrDefault(r => id.Equals(r.Updater.GetUpdaterId()));
        }

        public static bool IsUpdaterRegistered(UpdaterId id)
        {
            return Find(id) != null;
        }

        public static void RegisterUpdater(IUpdater updater)
        {
            RegisterUpdater(updater, null);
        }

        public static void RegisterUpdater(IUpdater updater, Document document)
        {
            if (updater == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(updater));
            }
            if (updater.GetUpdaterId() == null || IsUpdaterRegistered(updater.GetUpdaterId()))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The updater has no id or is already registered.");
            }
            registrations.Add(new Registration { Updater = updater, Document = document });
        }

        public static void UnregisterUpdater(UpdaterId id)
        {
            Registration registration = Find(id) ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The updater is not registered.");
            registrations.Remove(registration);
        }

        public static void AddTrigger(UpdaterId id, ElementFilter filter, ChangeType change)
        {
            Registration registration = Find(id) ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The updater is not registered.");
            // A null filter is stored here and later matches every element, whereas the host's
            // AddTrigger rejects a null filter with an ArgumentNullException.
            registration.Triggers.Add(new KeyValuePair<ElementFilter, ChangeType>(filter, change));
        }

        public static void RemoveAllTriggers(UpdaterId id)
        {
            Registration registration = Find(id) ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The updater is not registered.");
            registration.Triggers.Clear();
        }

        public static void SetIsUpdaterOptional(UpdaterId id, bool isOptional)
        {
            Registration registration = Find(id) ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The updater is not registered.");
            registration.IsOptional = isOptional;
        }

        /// <summary>Runs, in priority order, the updaters whose triggers match the changes of a transaction.</summary>
        internal static void OnCommitting(Document document, TransactionLog log)
        {
            var deletedElements = log.DeletedElements.ToList();
            foreach (Registration registration in registrations.OrderBy(r => r.Updater.GetChangePriority()).ToList())
            {
                if (registration.Document != null && registration.Document != document)
                {
                    continue;
                }
                var added = new List<ElementId>();
                var modified = new List<ElementId>();
                var deleted = new List<ElementId>();
                foreach (var trigger in registration.Triggers)
                {
                    // Only addition, any-modification and deletion triggers are handled; triggers
                    // of other change types, such as geometry or parameter changes, never fire in
                    // this stub, unlike the host, which runs updaters for them.
                    switch (trigger.Value.ChangeKind)
                    {
                        case ChangeType.Kind.ElementAddition:
                            Collect(document, log.AddedIds, trigger.Key, added);
                            break;
                        case ChangeType.Kind.Any:
                            Collect(document, log.ModifiedIds.Except(log.AddedIds), trigger.Key, modified);
                            break;
                        case ChangeType.Kind.ElementDeletion:
                            foreach (Element element in deletedElements)
                            {
                                if (!deleted.Contains(element.Id) && (trigger.Key == null || trigger.Key.PassesFilter(element)))
                                {
                                    deleted.Add(element.Id);
                                }
                            }
                            break;
                    }
                }
                if (added.Count + modified.Count + deleted.Count > 0)
                {
                    registration.Updater.Execute(new UpdaterData(document, added, modified, deleted));
                }
            }
        }

        private static void Collect(Document document, IEnumerable<ElementId> ids, ElementFilter filter, List<ElementId> result)
        {
            foreach (ElementId id in ids)
            {
                Element element = document.GetElement(id);
                if (element != null && !result.Contains(id) && (filter == null || filter.PassesFilter(element)))
                {
                    result.Add(id);
                }
            }
        }
    }
}
