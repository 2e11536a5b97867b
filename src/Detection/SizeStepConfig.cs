/*
 * Keeps the size-extension step for each opening species, plus the pipe and conduit table overflow
 * steps. They are loaded from an XML file when the class is first used and written back by Save.
 * Species steps are stored in the file's Unit and converted on every read and write. The two
 * overflow steps are kept and saved without conversion, and LookupTable uses them in its table
 * unit. Load runs from the static constructor, so it must succeed before any member can be used.
 */
using Common;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using AppContext;
using System.Xml.Linq;

namespace Detection
{
    public static class SizeStepConfig
    {
        #region Public properties

        /// <summary>
        /// Values are held in Unit, not in the caller's unit. Only the five species that Load
        /// reads, plus any added by SetStepSize, are present.
        /// </summary>
        static readonly SortedDictionary<OpeningSpecies, double> _stepSizes = new SortedDictionary<OpeningSpecies, double>();

        /// <summary>
        /// Left at 0 when the file omits the attribute on the first load. A later Load without the
        /// attribute keeps the previous value.
        /// </summary>
        public static double PipeTableOverflowStep { get; set; }
        public static double ConduitTableOverflowStep { get; set; }

        // 如果记忆参数中存储的是公制数据，需求：当切换项目为英制时，参数值自动转为英制。如果存储的是英制，则反之。
        // 故存储的另一个功能是：通过该值判断以哪种方式存储记忆参数文件。
        public static DisplayUnitType Unit
        {
            get; private set;
        }

        #endregion

        static SizeStepConfig()
        {
            Load();
        }

        #region Public methods

        /// <summary>
        /// A species that was never loaded or set, such as None, throws KeyNotFoundException. For
        /// example, with Unit in millimeters and a stored 50, asking for decimal inches returns
        /// about 1.97.
        /// </summary>
        public static double GetStepSize(OpeningSpecies species, DisplayUnitType unit = DisplayUnitType.DUT_MILLIMETERS)
        {
            var v = _stepSizes[species];
            return UnitUtils.Convert(v, Unit, unit);
        }

        /// <summary>
        /// Converts into Unit before storing, so later reads in any unit stay consistent. Setting a
        /// species that is not yet present adds it.
        /// </summary>
        public static void SetStepSize(OpeningSpecies species, double value, DisplayUnitType unit = DisplayUnitType.DUT_MILLIMETERS)
        {
            value = UnitUtils.Convert(value, unit, Unit);

            _stepSizes[species] = value;
        }

        /// <summary>
        /// A missing species element or StepSize attribute throws, so every species element is
        /// required in the file. Double.Parse uses the current culture.
        /// </summary>
        private static void AddSpeciesStepSize(XElement speciesElement, OpeningSpecies species)
        {
            ArgumentHelperExtensions.AssertNotNull(speciesElement, "speciesElement");

            var stepSizeStr = speciesElement.Attribute("StepSize")?.Value;

            if (string.IsNullOrEmpty(stepSizeStr))
            {
                throw ExceptionHelper.StringEmpty("stepSizeStr");
            }

            _stepSizes[species] = Double.Parse(stepSizeStr);
        }

        public static void Load()
        {
            var file = AppPathUtils.GetSizeStepsFile();
            var doc = XDocument.Load(file);

            var rootElem = doc.Root;

            if (rootElem == null)
            {
                throw new InvalidOperationException("洞口尺寸扩展步长文件格式错误。");
            }

            var unitStr = rootElem.Attribute("Unit")?.Value;

            if (string.IsNullOrEmpty(unitStr))
            {
                throw ExceptionHelper.StringEmpty("unitStr");
            }

            // Expects an enum member name such as DUT_MILLIMETERS, which is what Save writes with
            // Unit.ToString().
            Unit = (DisplayUnitType)Enum.Parse(typeof(DisplayUnitType), unitStr);

            // Both overflow attributes are optional, and an absent or empty one leaves the
            // property unchanged.
            var pipeTableOverStepAttr = rootElem.Attribute("PipeTableOverflowStep");
            if (pipeTableOverStepAttr != null)
            {
                var pipeTableOverStepString = pipeTableOverStepAttr.Value;
                if (!pipeTableOverStepString.IsNullOrEmpty())
                {
                    PipeTableOverflowStep = Double.Parse(pipeTableOverStepString);
                }
            }

            var conduitTableOverStepAttr = rootElem.Attribute("ConduitTableOverflowStep");
            if (conduitTableOverStepAttr != null)
            {
                var conduitTableOverStepString = conduitTableOverStepAttr.Value;
                if (!conduitTableOverStepString.IsNullOrEmpty())
                {
                    ConduitTableOverflowStep = Double.Parse(conduitTableOverStepString);
                }

            }


            // If one of these elements is missing, Load stops at it, and the species read before
            // it keep their new values.
            var speciesElem = rootElem.Element("RectDuct");
            AddSpeciesStepSize(speciesElem, OpeningSpecies.RectDuct);

            speciesElem = rootElem.Element("RoundDuct");
            AddSpeciesStepSize(speciesElem, OpeningSpecies.RoundDuct);

            speciesElem = rootElem.Element("Pipe");
            AddSpeciesStepSize(speciesElem, OpeningSpecies.Pipe);

            speciesElem = rootElem.Element("CableTray");
            AddSpeciesStepSize(speciesElem, OpeningSpecies.CableTray);

            speciesElem = rootElem.Element("Conduit");
            AddSpeciesStepSize(speciesElem, OpeningSpecies.Conduit);
        }

        /// <summary>
        /// Step values are written in Unit, which the Unit attribute records.
        /// </summary>
        public static void Save()
        {
            var file = AppPathUtils.GetSizeStepsFile();

            // GetStepSize with Unit as the target is a conversion to the same unit, so the stored
            // numbers are written unchanged. ToString and Double.Parse both use the current
            // culture, so the file reads back correctly under the same culture.
            var doc = new XDocument(
                        new XElement("SizeSteps",
                            new XAttribute("Unit", Unit.ToString()),
                            new XAttribute("PipeTableOverflowStep", PipeTableOverflowStep.ToString()),
                            new XAttribute("ConduitTableOverflowStep", ConduitTableOverflowStep.ToString()),
                            new XElement("RectDuct", new XAttribute("StepSize", GetStepSize(OpeningSpecies.RectDuct, Unit).ToString())),
                            new XElement("RoundDuct", new XAttribute("StepSize", GetStepSize(OpeningSpecies.RoundDuct, Unit).ToString())),
                            new XElement("Pipe", new XAttribute("StepSize", GetStepSize(OpeningSpecies.Pipe, Unit).ToString())),
                            new XElement("CableTray", new XAttribute("StepSize", GetStepSize(OpeningSpecies.CableTray, Unit).ToString())),
                            new XElement("Conduit", new XAttribute("StepSize", GetStepSize(OpeningSpecies.Conduit, Unit).ToString()))
                        )
                    );

            doc.Save(file);
        }
        #endregion
    }
}
