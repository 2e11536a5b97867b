// Stand-in for the host's Autodesk.Revit.DB.DefinitionFile (RevitAPI): a shared parameter file, read from
// and written to its text form on disk.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Autodesk.Revit.DB
{
    public class DefinitionFile : APIObject
    {
        private DefinitionFile(string filename)
        {
            Filename = filename;
            Groups = new DefinitionGroups(this);
        }

        public string Filename { get; }

        public DefinitionGroups Groups { get; }

        /// <summary>Reads a shared parameter file; null when the file cannot be read (as the host gives).</summary>
        internal static DefinitionFile Open(string filename)
        {
            if (string.IsNullOrEmpty(filename) || !File.Exists(filename))
            {
                return null;
            }
            var file = new DefinitionFile(filename);
            var groupsById = new Dictionary<string, DefinitionGroup>();
            foreach (string line in File.ReadAllLines(filename))
            {
                string[] cells = line.Split('\t');
                if (cells.Length >= 3 && cells[0] == "GROUP")
                {
                    groupsById[cells[1]] = file.Groups.Add(cells[2]);
                }
                else if (cells.Length >= 6 && cells[0] == "PARAM" && groupsById.TryGetValue(cells[5], out DefinitionGroup group)
                    && Guid.TryParse(cells[1], out Guid guid))
                {
                    var definition = new ExternalDefinition(cells[2], ParseType(cells[3]), guid, group)
                    {
                        Visible = cells.Length < 7 || cells[6] != "0",
                        Description = cells.Length >= 8 ? cells[7] : string.Empty,
                    };
                    group.Definitions.Add(definition);
                }
            }
            return file;
        }

        /// <summary>Writes the file's groups and definitions back to disk.</summary>
        internal void Save()
        {
            var text = new StringBuilder();
            text.AppendLine("# This is a Revit shared parameter file.");
            text.AppendLine("# Do not edit manually.");
            text.AppendLine("*META\tVERSION\tMINVERSION");
            text.AppendLine("META\t2\t1");
            text.AppendLine("*GROUP\tID\tNAME");
            var groups = Groups.Cast<DefinitionGroup>().ToList();
            for (int i = 0; i < groups.Count; i++)
            {
                text.AppendLine("GROUP\t" + (i + 1).ToString(CultureInfo.InvariantCulture) + "\t" + groups[i].Name);
            }
            text.AppendLine("*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE");
            for (int i = 0; i < groups.Count; i++)
            {
                foreach (ExternalDefinition d in groups[i].Definitions.OfType<ExternalDefinition>())
                {
                    text.AppendLine(string.Join("\t", "PARAM", d.GUID.ToString(), d.Name, FormatType(d.ParameterType), string.Empty,
                        (i + 1).ToString(CultureInfo.InvariantCulture), d.Visible ? "1" : "0", d.Description, "1"));
                }
            }
            File.WriteAllText(Filename, text.ToString(), Encoding.Unicode);
        }

        private static ParameterType ParseType(string name)
        {
            switch (name)
            {
                case "TEXT": return ParameterType.Text;
                case "INTEGER": return ParameterType.Integer;
                case "NUMBER": return ParameterType.Number;
                case "LENGTH": return ParameterType.Length;
                case "AREA": return ParameterType.Area;
                case "VOLUME": return ParameterType.Volume;
                case "ANGLE": return ParameterType.Angle;
                case "URL": return ParameterType.URL;
                case "MATERIAL": return ParameterType.Material;
                case "YESNO": return ParameterType.YesNo;
                default: return ParameterType.Invalid;
            }
        }

        private static string FormatType(ParameterType type)
        {
            return type == ParameterType.YesNo ? "YESNO" : type.ToString().ToUpperInvariant();
        }
    }
}
