// Stand-in for the host's Autodesk.Revit.DB.View3D (RevitAPI): a 3D view with its orientation and section box.
using System;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class View3D : View
    {
        private ViewOrientation3D orientation;
        private BoundingBoxXYZ sectionBox;

        internal View3D()
        {
            ViewType = ViewType.ThreeD;
            // The host's default 3D view looks from the front (south), right (east) and above.
            orientation = new ViewOrientation3D(new XYZ(100, -100, 100), new XYZ(-1, 1, 2).Normalize(), new XYZ(-1, 1, -1).Normalize());
        }

        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            if (document == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(document));
            }
            if (!(document.GetElement(viewFamilyTypeId) is ViewFamilyType type) || type.ViewFamily != ViewFamily.ThreeDimensional)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The type is not a 3D view family type.");
            }
            int count = document.Elements.OfType<View3D>().Count();
            var view = new View3D { TypeId = viewFamilyTypeId };
            view.Name = "3D View " + (count + 1);
            document.AddElement(view);
            view.Category = document.GetCategory(BuiltInCategory.OST_Views);
            return view;
        }

        public bool IsPerspective { get; private set; }

        public bool IsLocked { get; internal set; }

        public bool IsSectionBoxActive { get; set; }

        public override XYZ ViewDirection
        {
            get { return orientation.ForwardDirection.Negate(); }
        }

        public override XYZ UpDirection
        {
            get { return orientation.UpDirection; }
        }

        public override XYZ Origin
        {
            get { return orientation.EyePosition; }
        }

        public ViewOrientation3D GetOrientation()
        {
            return new ViewOrientation3D(orientation.EyePosition, orientation.UpDirection, orientation.ForwardDirection);
        }

        private void SetOrientation(ViewOrientation3D newViewOrientation3D)
        {
            // SetOrientation is private in this stub, unlike RevitAPI, where View3D exposes it
            // publicly; callers here can only turn the view through OrientTo.
            CheckUnlocked();
            orientation = newViewOrientation3D ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(newViewOrientation3D));
            NotifyModified();
        }

        /// <summary>Turns the view to look along a direction, keeping its eye and its up as near the vertical as can be.</summary>
        public void OrientTo(XYZ forwardDirection)
        {
            CheckUnlocked();
            XYZ forward = forwardDirection.Normalize();
            XYZ up = XYZ.BasisZ - forward * forward.Z;
            if (up.IsZeroLength())
            {
                up = orientation.UpDirection - forward * orientation.UpDirection.DotProduct(forward);
                if (up.IsZeroLength())
                {
                    up = XYZ.BasisY;
                }
            }
            SetOrientation(new ViewOrientation3D(orientation.EyePosition, up.Normalize(), forward));
        }

        public void ToggleToIsometric()
        {
            IsPerspective = false;
        }

        public void SetSectionBox(BoundingBoxXYZ boundingBoxXYZ)
        {
            sectionBox = boundingBoxXYZ ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(boundingBoxXYZ));
            IsSectionBoxActive = true;
            NotifyModified();
        }

        public BoundingBoxXYZ GetSectionBox()
        {
            return sectionBox == null ? null : new BoundingBoxXYZ { Min = sectionBox.Min, Max = sectionBox.Max, Transform = sectionBox.Transform };
        }

        private void CheckUnlocked()
        {
            if (IsLocked)
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The view is locked.");
            }
        }
    }
}
