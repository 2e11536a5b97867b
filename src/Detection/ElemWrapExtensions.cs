/*
 * Builds collision shapes for wrapped elements and places the shapes of linked-model elements into
 * host coordinates. The three shorter GetCollider overloads call the four-argument one, defaulting
 * to zero expansion and no insulation. That method, GetRegularCollider, GetSolidCollider and
 * GetLineCollider all follow the same path. Each asks the underlying element for its shape and
 * returns null when there is none. It applies the link instance transform only for a linked
 * element whose transform is not identity. It then stores the wrapper on the resulting shape so
 * later results can trace it back to its element.
 */
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;
using RevitCommon;

namespace Detection
{
    public static class ElemWrapExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ICollider GetCollider(this ElemWrap elemWrap)
        {
            return GetCollider(elemWrap, 0.0, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ICollider GetCollider(this ElemWrap elemWrap, bool insulation)
        {
            return GetCollider(elemWrap, 0.0, insulation);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ICollider GetCollider(this ElemWrap elemWrap, double expand)
        {
            return GetCollider(elemWrap, expand, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ICollider GetCollider(this ElemWrap elemWrap, double expand, bool insulation)
        {
            // Expansion and insulation are passed straight to the element; a null shape means the
            // element has nothing to test, and the null is returned to the caller.
            var collider = elemWrap.Elem.GetCollider(expand, insulation);
            if (collider is null) return null;
            // An identity transform would not move anything, so the element's own shape is used as
            // it is and the transform call is skipped.
            if (elemWrap.IsLinked && !elemWrap.LinkInstanceWrap.Transform.IsIdentity)
            {
                collider = collider.CreateTransformed(elemWrap.LinkInstanceWrap.Transform);
            }

            // The wrapper is set on the final object, after any transform, so the returned
            // collider is the one that carries it.
            collider.ElemWrap = elemWrap;

            return collider;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ICollider GetRegularCollider(this ElemWrap elemWrap, double expand, bool insulation)
        {
            // Same sequence as GetCollider, except the shape comes from the element's
            // regular-shape query; expand and insulation have no defaults here.
            var collider = elemWrap.Elem.GetRegularCollider(expand, insulation);
            if (collider is null) return null;
            if (elemWrap.IsLinked && !elemWrap.LinkInstanceWrap.Transform.IsIdentity)
            {
                collider = collider.CreateTransformed(elemWrap.LinkInstanceWrap.Transform);
            }

            collider.ElemWrap = elemWrap;

            return collider;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SolidCollider GetSolidCollider(this ElemWrap elemWrap)
        {
            elemWrap.AssertNotNull(nameof(elemWrap));

            // The solid and line variants take no expansion or insulation and start from the
            // element's own solid or line shape.
            var solid = elemWrap.Elem.GetSolidCollider();
            if (solid is null) return null;

            if (elemWrap.IsLinked && !elemWrap.LinkInstanceWrap.Transform.IsIdentity)
            {
                solid = solid.CreateTransformed(elemWrap.LinkInstanceWrap.Transform) as SolidCollider;
            }

            solid.ElemWrap = elemWrap;

            return solid;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static LineCollider GetLineCollider(this ElemWrap elemWrap)
        {
            elemWrap.AssertNotNull(nameof(elemWrap));

            var line = elemWrap.Elem.GetLineCollider();
            if (line is null) return null;

            if (elemWrap.IsLinked && !elemWrap.LinkInstanceWrap.Transform.IsIdentity)
            {
                line = line.CreateTransformed(elemWrap.LinkInstanceWrap.Transform) as LineCollider;
            }

            line.ElemWrap = elemWrap;

            return line;
        }
    }
}
