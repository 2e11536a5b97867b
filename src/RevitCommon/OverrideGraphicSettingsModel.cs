/*
 * Holds a Revit override-graphics state as plain serializable values: projection and cut line
 * styles, surface and cut fill styles, transparency and halftone. The constructor that takes a
 * document, and Create, hand the reading to
 * OverrideGraphicSettingsUtils.GetOverrideGraphicSettingsModel and copy its six properties.
 * ToOverrideGraphicSettings sends this model back through the same utility class to rebuild a
 * Revit object against a given document. GetObjectData and the protected constructor write and
 * read the same six keys, so the two must change together.
 */
using System;
using System.Runtime.Serialization;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
    [Serializable]
    public class OverrideGraphicSettingsModel : ISerializable
    {
        #region Properties

        public LineStyleModel ProjectionLineStyle { get; set; }
        public FillStyleModel SurfaceFillStyle { get; set; }
        public int Transparency { get; set; }
        public LineStyleModel CutLineStyle { get; set; }
        public FillStyleModel CutFillStyle { get; set; }
        public bool Halftone { get; set; }

        #endregion

        #region Constructorss

        /// <summary>
        /// The utility class uses this constructor and then fills the properties one by one; until
        /// then the style references are null, Transparency is 0 and Halftone is false.
        /// </summary>
        public OverrideGraphicSettingsModel()
        {
        }

        public OverrideGraphicSettingsModel(Document doc, OverrideGraphicSettings graphicSettings)
        {
            // The utility class builds a complete model, and its values are copied here because a
            // constructor cannot return a different instance.
            var model = OverrideGraphicSettingsUtils.GetOverrideGraphicSettingsModel(doc, graphicSettings);
            this.ProjectionLineStyle = model.ProjectionLineStyle;
            this.SurfaceFillStyle = model.SurfaceFillStyle;
            this.Transparency = model.Transparency;
            this.CutLineStyle = model.CutLineStyle;
            this.CutFillStyle = model.CutFillStyle;
            this.Halftone = model.Halftone;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Any null style left on this model is turned into fallback values by the utility class
        /// instead of failing.
        /// </summary>
        public OverrideGraphicSettings ToOverrideGraphicSettings(Document doc)
        {
            return OverrideGraphicSettingsUtils.ToOverrideGraphicSettings(doc, this);
        }

        #endregion

        #region Serialize Methods

        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ProjectionLineStyle", this.ProjectionLineStyle);
            info.AddValue("SurfaceFillStyle", this.SurfaceFillStyle);
            info.AddValue("Transparency", this.Transparency);
            info.AddValue("CutLineStyle", this.CutLineStyle);
            info.AddValue("CutFillStyle", this.CutFillStyle);
            info.AddValue("Halftone", this.Halftone);
        }

        /// <summary>
        /// Reads back exactly the keys written by GetObjectData, so a key renamed on one side only
        /// makes the lookup fail with a SerializationException.
        /// </summary>
        protected OverrideGraphicSettingsModel(SerializationInfo info, StreamingContext context)
        {
            this.ProjectionLineStyle = (LineStyleModel)info.GetValue("ProjectionLineStyle", typeof(LineStyleModel));
            this.SurfaceFillStyle = (FillStyleModel)info.GetValue("SurfaceFillStyle", typeof(FillStyleModel));
            this.Transparency = info.GetInt32("Transparency");
            this.CutLineStyle = (LineStyleModel)info.GetValue("CutLineStyle", typeof(LineStyleModel));
            this.CutFillStyle = (FillStyleModel)info.GetValue("CutFillStyle", typeof(FillStyleModel));
            this.Halftone = info.GetBoolean("Halftone");
        }

        #endregion

        #region Statics

        public static OverrideGraphicSettingsModel Create(Document doc, OverrideGraphicSettings graphicSettings)
        {
            return new OverrideGraphicSettingsModel(doc, graphicSettings);
        }

        #endregion
    }
}
