// Stand-in for the host's Autodesk.Revit.DB.ExtensibleStorage.Entity (RevitAPI): the values of a
// schema's fields; an element keeps a copy of it per schema (Element.SetEntity / GetEntity).
using System;
using System.Collections.Generic;
using ArgumentException = Autodesk.Revit.Exceptions.ArgumentException;
using ArgumentNullException = Autodesk.Revit.Exceptions.ArgumentNullException;
using InvalidOperationException = Autodesk.Revit.Exceptions.InvalidOperationException;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class Entity
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>An invalid entity: one of no schema.</summary>
        internal Entity()
        {
        }

        public Entity(Schema schema)
        {
            Schema = schema ?? throw new ArgumentNullException(nameof(schema));
        }

        internal Schema Schema { get; }

        public bool IsValid()
        {
            return Schema != null;
        }

        public T Get<T>(string fieldName)
        {
            var field = FieldOf<T>(fieldName);
            if (_values.TryGetValue(field.FieldName, out var value))
            {
                return (T)value;
            }

            // An unset field reads as its type's empty value.
            if (typeof(T) == typeof(string))
            {
                return (T)(object)string.Empty;
            }

            if (typeof(T) == typeof(ElementId))
            {
                return (T)(object)ElementId.InvalidElementId;
            }

            return default(T);
        }

        public void Set<T>(string fieldName, T value)
        {
            var field = FieldOf<T>(fieldName);
            _values[field.FieldName] = value;
        }

        /// <summary>A copy with the same schema and values, as the host keeps and hands out.</summary>
        internal Entity Copy()
        {
            var copy = Schema == null ? new Entity() : new Entity(Schema);
            foreach (var pair in _values)
            {
                copy._values[pair.Key] = pair.Value;
            }

            return copy;
        }

        private Field FieldOf<T>(string fieldName)
        {
            if (Schema == null)
            {
                throw new InvalidOperationException("The entity is not valid.");
            }

            var field = Schema.GetField(fieldName);
            if (field == null)
            {
                throw new ArgumentException("The schema has no field " + fieldName + ".");
            }

            if (field.ValueType != typeof(T))
            {
                throw new InvalidOperationException("The field " + fieldName + " holds " + field.ValueType.Name + ", not " + typeof(T).Name + ".");
            }

            return field;
        }
    }
}
