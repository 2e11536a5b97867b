// Stand-in for the host's Autodesk.Revit.DB.Parameter (RevitAPI): a value held by an element.
using System;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    public class Parameter : APIObject
    {
        private readonly Func<object> getter;
        private readonly Action<object> setter;
        private readonly bool isReadOnly;
        private object value;

        internal Parameter(Definition definition, StorageType storageType, object value, bool isReadOnly = false)
        {
            Definition = definition;
            StorageType = storageType;
            this.value = value;
            this.isReadOnly = isReadOnly;
        }

        internal Parameter(Definition definition, StorageType storageType, Func<object> getter, Action<object> setter)
        {
            Definition = definition;
            StorageType = storageType;
            this.getter = getter;
            this.setter = setter;
            isReadOnly = setter == null;
        }

        public Definition Definition { get; }

        public StorageType StorageType { get; }

        public Element Element { get; internal set; }

        public override bool IsReadOnly
        {
            get { return isReadOnly; }
        }

        public bool HasValue
        {
            get { return Value != null; }
        }

        public bool IsShared
        {
            get { return Definition is ExternalDefinition; }
        }

        /// <summary>
        /// The host gives a shared or project parameter the id of its parameter element; here only
        /// an InternalDefinition gives an id, built from its BuiltInParameter, and every other
        /// definition gives InvalidElementId.
        /// </summary>
        public ElementId Id
        {
            get
            {
                return Definition is InternalDefinition d ? new ElementId(d.BuiltInParameter) : ElementId.InvalidElementId;
            }
        }

        /// <summary>A copy of a parameter that holds its own value; null for one that reads its element.</summary>
        internal Parameter CopyStored()
        {
            return getter == null ? new Parameter(Definition, StorageType, value, isReadOnly) : null;
        }

        private object Value
        {
            get { return getter != null ? getter() : value; }
        }

        public double AsDouble()
        {
            object v = Value;
            return StorageType == StorageType.Double && v != null ? Convert.ToDouble(v, CultureInfo.InvariantCulture) : 0.0;
        }

        public int AsInteger()
        {
            object v = Value;
            return StorageType == StorageType.Integer && v != null ? Convert.ToInt32(v, CultureInfo.InvariantCulture) : 0;
        }

        public string AsString()
        {
            return StorageType == StorageType.String ? Value as string : null;
        }

        public ElementId AsElementId()
        {
            return StorageType == StorageType.ElementId ? (Value as ElementId ?? ElementId.InvalidElementId) : ElementId.InvalidElementId;
        }

        public bool Set(double value)
        {
            return StorageType == StorageType.Double && Store(value);
        }

        public bool Set(int value)
        {
            return StorageType == StorageType.Integer && Store(value);
        }

        public bool Set(string value)
        {
            return StorageType == StorageType.String && Store(value);
        }

        public bool Set(ElementId value)
        {
            return StorageType == StorageType.ElementId && Store(value);
        }

        private bool Store(object newValue)
        {
            if (IsReadOnly)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The parameter is read-only.");
            }
            if (setter != null)
            {
                setter(newValue);
            }
            else
            {
                value = newValue;
            }
            Element?.NotifyModified();
            return true;
        }
    }
}
