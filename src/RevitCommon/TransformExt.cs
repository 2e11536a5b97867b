/*
 * Extension methods on Revit transforms. MoveSelf, RotateSelf and ReflectSelf change the transform
 * in place: each builds a new product with a translation, rotation or reflection, then copies it
 * back through CopyFrom, so every holder of that same Transform object sees the change. The other
 * methods only read the transform: they return a copy with absolute-valued basis vectors, run a
 * tolerance comparison, build a Frame, or pick a basis vector by axis.
 */
using Autodesk.Revit.DB;
using Common;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
    public static class TransformExt
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MoveSelf(this Transform trans, XYZ vector)
        {
            var tranTemp = Transform.CreateTranslation(vector);
            // The translation is on the right of the product, so the vector is read in this
            // transform's own frame and the origin moves by the transformed vector. Example: with
            // the basis turned 90 degrees about Z, the vector (1,0,0) moves the origin by (0,1,0).
            CopyFrom(trans, trans * tranTemp);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RotateSelf(this Transform trans, XYZ axis, double angle)
        {
            var tranTemp = Transform.CreateRotation(axis, angle);
            // The rotation axis passes through the origin and is taken in local coordinates, so
            // the origin stays fixed and only the basis vectors turn.
            CopyFrom(trans, trans * tranTemp);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReflectSelf(this Transform trans, Plane plane)
        {
            var tranTemp = Transform.CreateReflection(plane);
            // The plane is likewise read in local coordinates, and the product flips the
            // handedness of the basis.
            CopyFrom(trans, trans * tranTemp);
        }

        /// <summary>
        /// The source must be a separate object, here the fresh product, so no field is read after
        /// it has already been overwritten.
        /// </summary>
        private static void CopyFrom(Transform target, Transform source)
        {
            target.Origin = source.Origin;
            target.BasisX = source.BasisX;
            target.BasisY = source.BasisY;
            target.BasisZ = source.BasisZ;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Transform Abs(this Transform trans)
        {
            // Copying first leaves the input untouched and carries the origin over unchanged.
            var newTran = new Transform(trans);
            // Taking absolute values usually breaks orthogonality. Example: the bases (0.6,-0.8,0)
            // and (0.8,0.6,0) become (0.6,0.8,0) and (0.8,0.6,0), whose dot product is 0.96, so
            // the result is no longer a rigid transform.
            newTran.BasisX = trans.BasisX.Abs();
            newTran.BasisY = trans.BasisY.Abs();
            newTran.BasisZ = trans.BasisZ.Abs();
            return newTran;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EqualsTo(this Transform trans, Transform other)
        {
            trans.AssertNotNull(nameof(trans));
            other.AssertNotNull(nameof(other));

            // The components are compared in order, and the first one outside Constants.Epsilon
            // ends the check.
            return trans.Origin.AlmostEquals(other.Origin, Constants.Epsilon)
                && trans.BasisX.AlmostEquals(other.BasisX, Constants.Epsilon)
                && trans.BasisY.AlmostEquals(other.BasisY, Constants.Epsilon)
                && trans.BasisZ.AlmostEquals(other.BasisZ, Constants.Epsilon);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Frame GetFrame(this Transform trans)
        {
            trans.AssertNotNull(nameof(trans));
            return new Frame(trans.Origin, trans.BasisX, trans.BasisY, trans.BasisZ);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AxisName AxisCloseToVector(this Transform tran, XYZ vector, params AxisName[] axises)
        {
            return AxisNameUtils.AxisClosetToVector(tran, vector, axises);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AxisName AxisCloseToPlane(this Transform tran, XYZ normal, params AxisName[] axises)
        {
            return AxisNameUtils.AxisCloseToPlane(tran, normal, axises);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static XYZ GetAxisBasis(this Transform tran, AxisName axis)
        {
            switch (axis)
            {
                case AxisName.Z: return tran.BasisZ;
                case AxisName.Y: return tran.BasisY;
                case AxisName.X: return tran.BasisX;
                // Any other AxisName value, including an undefined cast, throws; the helper only
                // builds the exception.
                default: throw ExceptionHelper.ArgumentOutOfRange(nameof(axis), axis.ToString());
            }

        }
    }
}
