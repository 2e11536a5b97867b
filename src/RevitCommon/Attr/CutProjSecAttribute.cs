using System;

namespace RevitCommon.Attr
{
    /// <summary>
    /// Marker for the constructors, methods and property accessors of the connection classes
    /// (Connection.ElbowBase and the classes derived from it). It holds no data and nothing reads
    /// it at run time, so it does not change what the marked member does.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method, Inherited = false)]
    public sealed class CutProjSecAttribute : Attribute
    {
    }
}
