// Part of the stand-in for the host's Document.LoadFamily (RevitAPI), not a host type: reads a family file.
// The stand-in cannot read the host's binary family files; a family file here is its part atom XML (as the
// host's Application.ExtractPartAtomFromFamilyFile writes it): the grouping category, and per type (part)
// its title and parameter values. A file that is not XML gives one type named after the file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Autodesk.Revit.DB
{
    internal class FamilyFile
    {
        private static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        private static readonly XNamespace PartAtom = "urn:schemas-autodesk-com:partatom";

        private FamilyFile()
        {
        }

        /// <summary>The family's category, or generic models when the file names none that is known.</summary>
        internal BuiltInCategory Category { get; private set; } = BuiltInCategory.OST_GenericModel;

        /// <summary>The family's types: their names and parameters (name, storage type, value).</summary>
        internal List<KeyValuePair<string, List<Tuple<string, StorageType, object>>>> Types { get; } =
            new List<KeyValuePair<string, List<Tuple<string, StorageType, object>>>>();

        internal static FamilyFile Read(string path)
        {
            var file = new FamilyFile();
            string text = File.ReadAllText(path);
            if (!text.TrimStart().StartsWith("<", StringComparison.Ordinal))
            {
                file.Types.Add(new KeyValuePair<string, List<Tuple<string, StorageType, object>>>(
                    Path.GetFileNameWithoutExtension(path), new List<Tuple<string, StorageType, object>>()));
                return file;
            }
            XDocument xml = XDocument.Parse(text);
            string grouping = xml.Root?.Elements(Atom + "category")
                .FirstOrDefault(c => (string)c.Element(Atom + "scheme") == "adsk:revit:grouping")?.Element(Atom + "term")?.Value;
            file.Category = CategoryOf(grouping);
            foreach (XElement part in xml.Descendants(PartAtom + "part"))
            {
                string name = part.Element(Atom + "title")?.Value ?? Path.GetFileNameWithoutExtension(path);
                var parameters = part.Elements().Where(e => e.Name != Atom + "title").Select(ParameterOf).ToList();
                file.Types.Add(new KeyValuePair<string, List<Tuple<string, StorageType, object>>>(name, parameters));
            }
            if (file.Types.Count == 0)
            {
                file.Types.Add(new KeyValuePair<string, List<Tuple<string, StorageType, object>>>(
                    Path.GetFileNameWithoutExtension(path), new List<Tuple<string, StorageType, object>>()));
            }
            return file;
        }

        /// <summary>A parameter of a part: lengths in millimetres or feet become feet, numbers doubles,
        /// integers and yes/no integers, the rest text.</summary>
        private static Tuple<string, StorageType, object> ParameterOf(XElement element)
        {
            string name = XmlConvert.DecodeName(element.Name.LocalName);
            string kind = (string)element.Attribute("typeOfParameter") ?? "Text";
            string units = (string)element.Attribute("units") ?? string.Empty;
            string value = element.Value.Trim();
            switch (kind)
            {
                case "Length":
                case "Number":
                case "Area":
                case "Volume":
                case "Angle":
                    double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double number);
                    if (kind == "Length" && units == "mm")
                    {
                        number /= 304.8;
                    }
                    else if (kind == "Angle" && units != "rad")
                    {
                        number *= Math.PI / 180.0;
                    }
                    return Tuple.Create(name, StorageType.Double, (object)number);
                case "Integer":
                case "Yes/No":
                    int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int integer);
                    if (kind == "Yes/No")
                    {
                        integer = value == "Yes" || value == "1" ? 1 : 0;
                    }
                    return Tuple.Create(name, StorageType.Integer, (object)integer);
                default:
                    return Tuple.Create(name, StorageType.String, (object)value);
            }
        }

        /// <summary>The built-in category whose name, without spaces, matches a grouping name such as
        /// "Pipe Fittings" (OST_PipeFitting).</summary>
        private static BuiltInCategory CategoryOf(string grouping)
        {
            if (string.IsNullOrEmpty(grouping))
            {
                return BuiltInCategory.OST_GenericModel;
            }
            string key = grouping.Replace(" ", string.Empty).ToLowerInvariant();
            foreach (BuiltInCategory category in Enum.GetValues(typeof(BuiltInCategory)))
            {
                string name = category.ToString();
                if (!name.StartsWith("OST_", StringComparison.Ordinal))
                {
                    continue;
                }
                name = name.Substring(4).ToLowerInvariant();
                if (key == name || key == name + "s" || key + "s" == name || (name.EndsWith("y", StringComparison.Ordinal) && key == name.Substring(0, name.Length - 1) + "ies"))
                {
                    return category;
                }
            }
            return BuiltInCategory.OST_GenericModel;
        }
    }
}
