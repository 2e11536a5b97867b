// Part of the stand-in for the host's transactions (RevitAPI), not a host type: the state of a document's
// elements when a transaction, sub-transaction or group starts, so that a roll-back puts it back. It saves the
// fields of each element and of the objects that the element holds (its location, parameters, connectors,
// ...), and the contents of their collections; objects are kept, only their fields and contents are restored.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Autodesk.Revit.DB
{
    internal class TransactionSnapshot
    {
        private readonly List<Action> restores = new List<Action>();
        private readonly HashSet<object> visited = new HashSet<object>(new IdentityComparer());

        private TransactionSnapshot()
        {
        }

        internal static TransactionSnapshot Take(Document document)
        {
            var snapshot = new TransactionSnapshot();
            foreach (Element element in document.Elements)
            {
                snapshot.Save(element);
            }
            return snapshot;
        }

        internal void Restore()
        {
            foreach (Action restore in restores)
            {
                restore();
            }
        }

        /// <summary>Whether an object's own state belongs to the element that holds it (so it is saved with it).
        /// Elements and documents are saved on their own; geometry, ids, categories and definitions are values.</summary>
        private static bool IsHeld(object value)
        {
            if (value == null || value is string || value is Delegate || value.GetType().IsValueType)
            {
                return false;
            }
            if (value is IEnumerable && !(value is Element))
            {
                return value is IDictionary || value.GetType().GetInterfaces()
                    .Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>));
            }
            Type type = value.GetType();
            return type.Assembly == typeof(Element).Assembly
                && !(value is Document) && !(value is GeometryObject) && !(value is XYZ) && !(value is UV) && !(value is Transform)
                && !(value is ElementId) && !(value is Category) && !(value is Definition) && !(value is CurveLoop);
        }

        private void Save(object target)
        {
            if (!visited.Add(target))
            {
                return;
            }
            if (target is IEnumerable collection && !(target is Element))
            {
                SaveContents(collection);
                return;
            }
            for (Type type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(target);
                    restores.Add(() => field.SetValue(target, value));
                    if (IsHeld(value))
                    {
                        Save(value);
                    }
                }
            }
        }

        /// <summary>Saves a list's, set's or dictionary's contents, to be put back into the same collection.</summary>
        private void SaveContents(IEnumerable collection)
        {
            if (collection is Array)
            {
                return;
            }
            // A dictionary is read through its IDictionary enumerator, whose items are DictionaryEntry (a
            // generic dictionary's own enumerator gives KeyValuePair items).
            var items = new List<object>();
            IEnumerator reader = collection is IDictionary map ? map.GetEnumerator() : collection.GetEnumerator();
            while (reader.MoveNext())
            {
                items.Add(reader.Current);
            }
            if (collection is IDictionary dictionary)
            {
                var pairs = items.Cast<DictionaryEntry>().ToList();
                restores.Add(() =>
                {
                    dictionary.Clear();
                    foreach (DictionaryEntry pair in pairs)
                    {
                        dictionary[pair.Key] = pair.Value;
                    }
                });
            }
            else
            {
                Type collectionType = collection.GetType().GetInterfaces()
                    .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>));
                if (collectionType == null)
                {
                    return;
                }
                MethodInfo clear = collectionType.GetMethod("Clear");
                MethodInfo add = collectionType.GetMethod("Add");
                restores.Add(() =>
                {
                    clear.Invoke(collection, null);
                    foreach (object item in items)
                    {
                        add.Invoke(collection, new[] { item });
                    }
                });
            }
            foreach (object item in items)
            {
                object value = item is DictionaryEntry entry ? entry.Value : item;
                if (IsHeld(value))
                {
                    Save(value);
                }
            }
        }

        private class IdentityComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
