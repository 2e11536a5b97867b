// Stand-in for the host's Autodesk.Revit.DB.BasicFileInfo (RevitAPI): the version a model file was saved in,
// read from the file's first line as the stand-in's Document.SaveAs writes it.
using System;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class BasicFileInfo : IDisposable
    {
        /// <summary>The version of the stand-in host.</summary>
        internal const string CurrentFormat = "2019";

        /// <summary>The first line of a model file that the stand-in writes; the format follows it.</summary>
        internal const string Header = "RevitModel\t";

        private BasicFileInfo(string format)
        {
            Format = format;
        }

        public string Format { get; }

        public bool IsSavedInCurrentVersion
        {
            get { return Format == CurrentFormat; }
        }

        public bool IsSavedInLaterVersion
        {
            get { return int.TryParse(Format, out int year) && year > int.Parse(CurrentFormat); }
        }

        public static BasicFileInfo Extract(string file)
        {
            if (string.IsNullOrEmpty(file))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(file));
            }
            if (!File.Exists(file))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The file does not exist.");
            }
            string first = File.ReadLines(file).FirstOrDefault() ?? string.Empty;
            if (!first.StartsWith(Header, StringComparison.Ordinal))
            {
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The file is not a model file.");
            }
            return new BasicFileInfo(first.Substring(Header.Length).Trim());
        }

        public void Dispose()
        {
        }
    }
}
