/*
 * Tree nodes for choosing views. A ViewNodeElement leaf holds a name and a View, while a
 * ViewGroupNodeElement holds no view and collects the checked views beneath it. Because group
 * nodes are themselves ViewNodeElements, both kinds can sit side by side among a node's children.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Common;
using JetBrains.Annotations;

namespace RevitCommon
{
    public sealed class ViewGroupNodeElement : ViewNodeElement
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ViewGroupNodeElement(string name) : base(name, null) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ViewGroupNodeElement(ViewGroupNodeElement other) : base(other) { }

        /// <summary>
        /// Walks the children depth-first and returns the checked leaf views in child order. A
        /// group's own check state is ignored; only its descendants count.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IList<View> GetSelectedViews()
        {
            var result = new List<View>();

            foreach (var child in Children)
            {
                IList<View> views;
                switch (child)
                {
                    // This case must stay before the ViewNodeElement case. A group is also a
                    // ViewNodeElement, and matching it there would add its null View instead of
                    // recursing into it.
                    case ViewGroupNodeElement viewGroup:
                        views = viewGroup.GetSelectedViews();
                        result.AddRange(views);
                        break;
                    // Only a check state of exactly true counts; any child that is neither a group
                    // nor a view node is skipped.
                    case ViewNodeElement viewNode when viewNode.IsChecked == true:
                        result.Add(viewNode.View);
                        break;
                }
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Clone()
        {
            return new ViewGroupNodeElement(this);
        }
    }

    public class ViewNodeElement : TreeViewElement
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ViewNodeElement(string name, View view) : base(name)
        {
            // The name must be non-empty, while view may be null, as group nodes pass null.
            name.AssertNotNullOrEmpty(nameof(name));

            Name = name;
            View = view;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ViewNodeElement([NotNull] ViewNodeElement other) : base(other)
        {
            other.AssertNotNull(nameof(other));

            Name = other.Name;
            View = other.View;
        }

        public string Name { [MethodImpl(MethodImplOptions.NoInlining)] get; }

        public View View { [MethodImpl(MethodImplOptions.NoInlining)] get; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Clone()
        {
            return new ViewNodeElement(this);
        }
    }
}
