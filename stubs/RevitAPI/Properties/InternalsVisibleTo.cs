// Stand-in's own wiring (not a host type): the host's user interface (RevitAPIUI) sets what only
// the host may set on the model, such as a document's active view.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("RevitAPIUI")]
