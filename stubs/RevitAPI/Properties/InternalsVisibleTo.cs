// Stand-in's own wiring (not a host type): the host's user interface (RevitAPIUI) sets what only
// the host may set on the model, such as a document's active view; the host example and the tests
// build their models with the host's internal builders, as the host itself does when it opens a model.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("RevitAPIUI")]
[assembly: InternalsVisibleTo("RevitHost")]
[assembly: InternalsVisibleTo("MainUi.Tests")]
