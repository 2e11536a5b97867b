// Stand-in for the host's Autodesk.Revit.DB.ExternalDefinitionCreationOptions (RevitAPI).
using System;

namespace Autodesk.Revit.DB
{
    public class ExternalDefinitionCreationOptions : IDisposable
    {
        public ExternalDefinitionCreationOptions(string name, ParameterType type)
        {
            Name = name;
            Type = type;
            GUID = Guid.Empty;
            Visible = true;
            Description = string.Empty;
        }

        public string Name { get; set; }

        public ParameterType Type { get; set; }

        public Guid GUID { get; set; }

        public bool Visible { get; set; }


        public string Description { get; set; }

        /// <summary>
        /// This does nothing here. In the host, Dispose frees the native object behind the options.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
