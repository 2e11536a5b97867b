/*
 * Declares an obsolete, sealed exception that has only a parameterless constructor and carries no
 * data of its own.
 */
namespace MepConnection
{
    using System;

    [Obsolete]
    public sealed class NotValidRouteException : Exception
    {
        public NotValidRouteException() { }
    }
}
