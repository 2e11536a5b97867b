// Stand-in for the host's Autodesk.Revit.DB.Definitions (RevitAPI): the definitions of a shared parameter group.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Definitions : APIObject, IEnumerable<Definition>
    {
        private readonly List<Definition> definitions = new List<Definition>();
        private readonly DefinitionFile file;
        private readonly DefinitionGroup group;

        internal Definitions(DefinitionFile file, DefinitionGroup group)
        {
            this.file = file;
            this.group = group;
        }

        public int Size
        {
            get { return definitions.Count; }
        }

        public Definition this[string name]
        {
            get { return definitions.FirstOrDefault(d => d.Name == name); }
        }

        public Definition Create(ExternalDefinitionCreationOptions option)
        {
            if (option == null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(option));
            }
            if (this[option.Name] != null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("A definition of that name already exists in the group.");
            }
            Guid guid = option.GUID == Guid.Empty ? Guid.NewGuid() : option.GUID;
            var definition = new ExternalDefinition(option.Name, option.Type, guid, group)
            {
                Visible = option.Visible,
                Description = option.Description ?? string.Empty,
            };
            definitions.Add(definition);
            file.Save();
            return definition;
        }

        internal void Add(Definition definition)
        {
            definitions.Add(definition);
        }

        public IEnumerator<Definition> GetEnumerator()
        {
            return definitions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
