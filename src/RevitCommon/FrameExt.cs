/*
 * Converts a Revit Frame into a Transform with the same origin and axes.
 */
using Autodesk.Revit.DB;
using System;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
    public static class FrameExt
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Transform GetTransform(this Frame frame)
        {
            if (null == frame)
            {
                throw new ArgumentNullException(nameof(frame));
            }

            // Starts from the identity, then overwrites the origin and all three bases, so nothing
            // of the identity remains. A null frame throws ArgumentNullException before this
            // point.
            var transform = Transform.Identity;
            transform.Origin = frame.Origin;
            transform.BasisX = frame.BasisX;
            transform.BasisY = frame.BasisY;
            transform.BasisZ = frame.BasisZ;

            return transform;
        }
    }
}
