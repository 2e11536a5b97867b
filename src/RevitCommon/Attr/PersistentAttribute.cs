using System;

namespace RevitCommon.Attr
{
    /// <summary>
    /// Marker for the fields that hold a connection's own state (Connection.LConnection). It holds
    /// no data and nothing reads it at run time, so it does not change how the field is used.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = false)]
    public sealed class PersistentAttribute : Attribute
    {
    }
}
