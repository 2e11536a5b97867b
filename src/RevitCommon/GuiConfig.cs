/*
 * Holds the user's saved settings for a set of Revit MEP tools, such as creating verticals,
 * connecting and rotating MEP, openings, alignment, spacing, Osb and export, as one flat class
 * that is read from and written to XML. The parameterless constructor sets the starting defaults.
 * Load reads an instance back from a file through the inherited generic loader. Default returns a
 * fresh instance with those defaults that points at the application's GUI config file. Angles are
 * kept in radians and lengths are converted from millimetres, so code that reads these values must
 * not convert them a second time.
 */
using System.Xml.Serialization;
using AppContext;
using Common;
using ToolGood.Words;


namespace RevitCommon
{
    /// <summary>
    /// The XmlRoot name fixes the root element of the saved file, so renaming it would stop files
    /// saved earlier from matching.
    /// </summary>
    [XmlRoot("GuiConfig")]
    public class GuiConfig : XmlSerializeBase
    {
        /// <summary>
        /// Each read builds a new object with constructor defaults and FilePath set. It does not
        /// read the file, so edits to one returned instance are never seen through a later read of
        /// Default.
        /// </summary>
        public static GuiConfig Default => new GuiConfig { FilePath = AppPathUtils.GuiConfigFile };


        /// <summary>
        /// Properties with no assignment in the constructor start as false, zero or null. For
        /// example, this flag, AllowSnapPickPoint and OpeningIsCreateByRule all begin false.
        /// </summary>
        public bool WindowCollapsed { get; set; }

        public bool MepDuctIsChecked { get; set; }

        public bool MepPipeIsChecked { get; set; }

        public bool MepCableTrayIsChecked { get; set; }

        public bool MepConduitIsChecked { get; set; }

        public bool AllowSnapPickPoint { get; set; }

        public bool DetectPaneAllowLink { get; set; }

        public bool CreateVerticalAutoRotate { get; set; }

        public bool CreateVerticalAutoConnect { get; set; }

        public double CreateVerticalWidthGap { get; set; }

        public double CreateVerticalHeightGap { get; set; }

        /// <summary>
        /// Method choices are stored as plain strings, not enums. The constructor gives several of
        /// them text defaults, such as "AddingVertical" and "RefLevel", and any value with no
        /// default starts as null.
        /// </summary>
        public string CreateVerticalRoundMethod { get; set; }

        public string ConnectMepClimbMethod { get; set; }

        /// <summary>
        /// Stored in radians; the constructor's default is 45 degrees, about 0.785.
        /// </summary>
        public double ConnectMepClimbAngle { get; set; }

        public bool ConnectMepIfDouble45Elbow { get; set; }

        /// <summary>
        /// Stored in feet; the default of 100 mm becomes about 0.328 ft (100 / 304.8).
        /// </summary>
        public double ConnectMepTwoElbowShortLength { get; set; }

        public bool RotateAccessoryDuctChecked { get; set; }

        public bool RotateAccessoryPipeChecked { get; set; }

        /// <summary>
        /// Angle in radians, filled by UnitDegToRad rather than the DegToRad used for the other
        /// angles.
        /// </summary>
        public double RotateAccessoryAngle { get; set; }

        public bool RotateAccessoryIfClockwise { get; set; }

        public bool OpeningIsCreateByRule { get; set; }

        /// <summary>
        /// No default is set, so this stays null until a rule name is chosen and saved.
        /// </summary>
        public string OpeningCurrentRuleName { get; set; }

        public bool OpeningWallChecked { get; set; }

        public bool OpeningFloorChecked { get; set; }

        public bool OpeningCeilingChecked { get; set; }

        public bool OpeningRoofChecked { get; set; }

        public bool OpeningStructuralFramingChecked { get; set; }

        public bool OpeningStructuralColumnChecked { get; set; }

        public bool OpeningIfWithInsulation { get; set; }

        public bool OpeningWallOpeningOrthogonal { get; set; }
        public bool OpeningFittingOpening { get; set; }
        public bool OpeningAllowLinkedInstance { get; set; }

        /// <summary>
        /// Each element type has a Family and Symbol pair. The constructor presets only the family
        /// names for pipe, round duct, rectangular duct and cable tray, so every Symbol and the
        /// conduit family start as null.
        /// </summary>
        public string OpeningPipeFamily { get; set; }

        public string OpeningPipeSymbol { get; set; }

        public string OpeningRoundDuctFamily { get; set; }

        public string OpeningRoundDuctSymbol { get; set; }

        public string OpeningRectangularDuctFamily { get; set; }

        public string OpeningRectangularDuctSymbol { get; set; }

        public string OpeningCableTrayFamily { get; set; }

        public string OpeningCableTraySymbol { get; set; }

        public string OpeningConduitFamily { get; set; }

        public string OpeningConduitSymbol { get; set; }

        public string AlignMepHorAlignMethod { get; set; }

        public string AlignMepAlignHor { get; set; }

        public string AlignMepInsulationUsage { get; set; }

        public string AlignMepVerAlignMethod { get; set; }

        public string AlignMepAlignVer { get; set; }

        public bool AlignMepIfPickLink { get; set; }

        public string AlignMepPickMethod { get; set; }

        public bool AlignMepDuctChecked { get; set; }

        public bool AlignMepPipeChecked { get; set; }

        public bool AlignMepCableTrayChecked { get; set; }

        public bool AlignMepConduitChecked { get; set; }

        public bool AlignMepFramingChecked { get; set; }

        public bool AlignMepFloorChecked { get; set; }

        public bool AlignMepCeilingChecked { get; set; }

        public bool AlignMepWallChecked { get; set; }

        public bool AlignMepColumnChecked { get; set; }

        public bool AlignMepMassChecked { get; set; }

        public string AlignMepHorMepPickPos { get; set; }

        public string AlignMepHorStruPickPos { get; set; }

        public string AlignMepVerPickPos { get; set; }

        public string AlignMepVerPickPointPos { get; set; }

        public string MepSpacingDuctCableTrayMethod { get; set; }

        public string MepSpacingPipeConduitMethod { get; set; }

        public string MepSpacingReferDuctCableTrayMethod { get; set; }

        public string MepSpacingReferPipeConduitMethod { get; set; }

        /// <summary>
        /// MepSpacing distances are in feet; the 300 mm defaults for the first distance and the
        /// spacing each come to about 0.984 ft.
        /// </summary>
        public double MepSpacingFirstDistance { get; set; }

        public bool MepSpacingIfConsistantDistance { get; set; }

        public double MepSpacingDistance { get; set; }

        public string MepSpacingInsulationUsage { get; set; }

        public bool MepSpacingIfReferGeometry { get; set; }

        public bool MepSpacingReferDuctChecked { get; set; }

        public bool MepSpacingReferPipeChecked { get; set; }

        public bool MepSpacingReferCableTrayChecked { get; set; }

        public bool MepSpacingReferConduitChecked { get; set; }

        public bool MepSpacingReferWallChecked { get; set; }

        public bool MepSpacingReferStructFramingChecked { get; set; }

        public bool MepSpacingReferColumnChecked { get; set; }

        public bool MepSpacingReferFloorChecked { get; set; }

        public bool MepSpacingReferCeilingChecked { get; set; }

        public bool MepSpacingReferRoofChecked { get; set; }

        public string MepSpacingReferBuildingMethod { get; set; }

        public bool MepSpacingAllowLink { get; set; }

        public bool OsbPntIfBatch { get; set; }

        /// <summary>
        /// Radians; the 90 degree default is about 1.571.
        /// </summary>
        public double OsbAngle { get; set; }

        /// <summary>
        /// Osb heights and distance are in feet: 600 mm is about 1.969 ft and 500 mm is about 1.640
        /// ft.
        /// </summary>
        public double OsbPntDefaultHeight { get; set; }

        public double OsbDimDefaultHeight { get; set; }

        public double OsbDimDefaultDist { get; set; }

        public string OsbSideOrient { get; set; }

        public string OsbDimMode { get; set; }

        public string OsbNetDistMode { get; set; }

        public string OsbInsulationUsage { get; set; }

        public bool OsbIfPickLink { get; set; }

        /// <summary>
        /// Both export flags default to true in the constructor.
        /// </summary>
        public bool Export_AvfHighlighting { get; set; }

        public bool Export_Sectioning { get; set; }

        /// <summary>
        /// A typed shortcut over the inherited generic Load, so callers get a GuiConfig without
        /// giving the type argument. What happens when the file is missing or unreadable is decided
        /// by the base class.
        /// </summary>
        public static GuiConfig Load(string filePath)
        {
            return Load<GuiConfig>(filePath);
        }

        /// <summary>
        /// XML serialization needs a public parameterless constructor. If the base loader uses
        /// XmlSerializer, this constructor runs before file values are applied, so any element
        /// missing from an older file keeps the default set here.
        /// </summary>
        public GuiConfig()
        {

            // Only non-zero, non-false and non-null defaults are assigned. Every other property
            // relies on its CLR default value.
            MepDuctIsChecked = true;
            MepPipeIsChecked = true;
            MepCableTrayIsChecked = true;
            MepConduitIsChecked = true;
            DetectPaneAllowLink = true;
            CreateVerticalAutoRotate = true;
            CreateVerticalAutoConnect = true;
            ConnectMepClimbMethod = "AddingVertical";
            // The conversions run when each instance is built, so the stored values are already in
            // the units that the rest of the code uses.
            ConnectMepClimbAngle = 45d.DegToRad();
            ConnectMepTwoElbowShortLength = 100d.UnitMmToFt();
            RotateAccessoryDuctChecked = true;
            RotateAccessoryPipeChecked = true;
            RotateAccessoryAngle = 45d.UnitDegToRad();
            RotateAccessoryIfClockwise = true;
            OpeningWallChecked = true;
            OpeningFloorChecked = true;
            OpeningCeilingChecked = true;
            OpeningRoofChecked = true;
            OpeningStructuralFramingChecked = true;
            OpeningStructuralColumnChecked = true;
            OpeningIfWithInsulation = true;
            OpeningWallOpeningOrthogonal = true;
            OpeningFittingOpening = true;
            OpeningAllowLinkedInstance = true;
            // These family names are stored as written and are compared later against family names
            // in the model, so changing the text changes which family is chosen by default.
            OpeningPipeFamily = "钢套管";
            OpeningRoundDuctFamily = "圆形风管套管-带密闭肋";
            OpeningRectangularDuctFamily = "矩形风管套管-带密闭肋";
            OpeningCableTrayFamily = "防火板防火封堵";
            AlignMepHorAlignMethod = "RefLevel";
            AlignMepAlignHor = "GetCenter";
            AlignMepInsulationUsage = "WithInsulation";
            AlignMepVerAlignMethod = "RefLevel";
            AlignMepAlignVer = "TopBottom";
            AlignMepDuctChecked = true;
            AlignMepPipeChecked = true;
            AlignMepCableTrayChecked = true;
            AlignMepConduitChecked = true;
            AlignMepFramingChecked = true;
            AlignMepWallChecked = true;
            AlignMepColumnChecked = true;
            // The first distance and the repeated spacing share the same 300 mm default, which
            // matches MepSpacingIfConsistantDistance being true.
            MepSpacingFirstDistance = 300d.UnitMmToFt();
            MepSpacingIfConsistantDistance = true;
            MepSpacingDistance = 300d.UnitMmToFt();
            MepSpacingIfReferGeometry = true;
            MepSpacingReferDuctChecked = true;
            MepSpacingReferPipeChecked = true;
            MepSpacingReferCableTrayChecked = true;
            MepSpacingReferConduitChecked = true;
            MepSpacingReferWallChecked = true;
            MepSpacingReferStructFramingChecked = true;
            MepSpacingReferColumnChecked = true;
            OsbAngle = 90d.DegToRad();
            OsbPntDefaultHeight = 600d.UnitMmToFt();
            OsbDimDefaultHeight = 500d.UnitMmToFt();
            OsbDimDefaultDist = 500d.UnitMmToFt();
            // Osb modes are text defaults in the same way as the alignment settings: "Top",
            // "NetDistance", "Closest" and "WithInsulation".
            OsbSideOrient = "Top";
            OsbDimMode = "NetDistance";
            OsbNetDistMode = "Closest";
            OsbInsulationUsage = "WithInsulation";
            OsbIfPickLink = true;
            Export_AvfHighlighting = true;
            Export_Sectioning = true;
        }
    }
}
