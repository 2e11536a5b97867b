// Stand-in for the host's Autodesk.Revit.DB.DefinitionGroups (RevitAPI): the groups of a shared parameter file.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class DefinitionGroups : APIObject, IEnumerable<DefinitionGroup>
    {
        private readonly List<DefinitionGroup> groups = new List<DefinitionGroup>();
        private readonly DefinitionFile file;

        internal DefinitionGroups(DefinitionFile file)
        {
            this.file = file;
        }

        public int Size
        {
            get { return groups.Count; }
        }

        public DefinitionGroup this[string name]
        {
            get { return groups.FirstOrDefault(g => g.Name == name); }
        }

        public DefinitionGroup Create(string name)
        {
            if (this[name] != null)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("A group of that name already exists.");
            }
            DefinitionGroup group = Add(name);
            file.Save();
            return group;
        }

        internal DefinitionGroup Add(string name)
        {
            var group = new DefinitionGroup(file, name);
            groups.Add(group);
            return group;
        }

        public IEnumerator<DefinitionGroup> GetEnumerator()
        {
            return groups.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
