/*
 * Tree view node that wraps a Revit FilterElement and uses the filter's name as its title. Clone
 * goes through the private copy constructor, so the clone shares the same FilterElement reference.
 */
using System.Diagnostics;
using Autodesk.Revit.DB;
using Common;

namespace MainUi.PortFilter
{
  public sealed class FilterElementNode : TreeViewElement
  {
    public FilterElementNode(FilterElement filter)
    {
      this.Title = filter.Name;
      this.FilterElem = filter;
    }

    private FilterElementNode(FilterElementNode other)
      : base(other)
    {
      this.FilterElem = other.FilterElem;
    }

    public string Name => this.Title;

    public FilterElement FilterElem { get; }

    [DebuggerStepThrough]
    public override string ToString() => this.Title;

    public override object Clone() => new FilterElementNode(this);
  }
}
