/*
 * Checks, without loading WPF, that each listed view's XAML binds to members its view model really
 * has. The test finds the src folder, loads those add-in types that can load, and walks each
 * view's XAML with a Checker. The Checker carries the data context from element to element and
 * resolves every binding path by reflection. Faults from all views go into one list, so a single
 * run reports them all. It also checks {x:Type} and {x:Static} names against their clr-namespace,
 * and a last test checks that a converter leaves the bound value as it was on unreadable text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using MainUi.ViewModel;
using Xunit;

namespace MainUi.Tests
{
    /// <summary>
    /// The views are joined to their view models in XAML, which WPF would load and this machine can't:
    /// each view's XAML under src/ is read and its bindings are checked against its view model's members.
    /// </summary>
    public class ViewBindingTests
    {
        /// <summary>
        /// A view (path under src/), its view model's type name (null: it has none of its own, its parts
        /// bring theirs) and whether it gets it from the Locator.
        /// </summary>
        private static readonly (string View, string ViewModel, bool FromLocator)[] views =
        {
            ("Detection/DetectPane.xaml", "DetectViewModel", true),
            ("MainUi/Detection/ResultCtrl.xaml", "ResultCtrlViewModel", true),
            ("MainUi/Detection/ResultFilterWindow.xaml", "ResultFilterWindowViewModel", false),
            ("MainUi/Detection/RulesWindow.xaml", null, false),
            ("MainUi/Detection/RulesCtrl.xaml", "RulesCtrlViewModel", true),
            ("MainUi/Detection/RuleCtrl.xaml", "RuleCtrlViewModel", false),
            ("MainUi/Detection/NewRuleWindow.xaml", "NewRuleWindowViewModel", false),
            ("MainUi/Detection/RenameRuleWindow.xaml", "RenameRuleWindowViewModel", false),
            ("MainUi/Detection/SelectKindWindow.xaml", "SelectKindWindowViewModel", false),
            ("MainUi/Detection/FamiliesWindow.xaml", "FamiliesCtrlViewModel", true),
            ("MainUi/Detection/FamiliesCtrl.xaml", "FamiliesCtrlViewModel", false),
            ("MainUi/Detection/FilterManagerWindow.xaml", "FilterManagerWindowViewModel", false),
            ("MainUi/Detection/DimentionConfigWindow.xaml", "DimentionConfigWindowViewModel", false),
            ("MainUi/Detection/ExportWindow.xaml", "ExportWindowViewModel", false),
            ("MainUi/Detection/GetProjectFiltersWindow.xaml", "GetProjectFiltersWindowViewModel", false),
            ("MainUi/Detection/ApplyProjectFiltersWindow.xaml", "ApplyProjectFiltersWindowViewModel", false),
            ("MainUi/Opening/CreateOpeningsWindow.xaml", "CreateOpeningsViewModel", true),
            ("MainUi/ConnectMepCurve/ConnectMepWindow.xaml", "ConnectMepViewModel", true),
            ("MainUi/OffsetSaddleBend/OffsetDimensionWindow.xaml", "OffsetDimensionViewModel", true),
            ("MainUi/OffsetSaddleBend/OffsetPointWindow.xaml", "OffsetPointViewModel", true),
            ("MainUi/OffsetSaddleBend/SaddleBendDimensionWindow.xaml", "SaddleBendDimensionViewModel", true),
            ("MainUi/OffsetSaddleBend/SaddleBendPointWindow.xaml", "SaddleBendPointViewModel", true),
            ("MainUi/AlignMepCurve/AlignHorizontalWindow.xaml", "AlignHorizontalViewModel", true),
            ("MainUi/AlignMepCurve/AlignVerticalWindow.xaml", "AlignVerticalViewModel", true),
            ("MainUi/BreakMep/BreakMepWindow.xaml", "BreakMepWindowViewModel", true),
            ("MainUi/CreateVertical/CreateVerticalWindow.xaml", "CreateVerticalViewModel", true),
            ("MainUi/RelateViews/RelateViewsWindow.xaml", "RelateViewsViewModel", true),
            ("MainUi/Protector/RegisterWindow.xaml", "RegisterWindowViewModel", true),
            ("MainUi/MepCurveSpacing/MepCurveSpacingWindow.xaml", "MepCurveSpacingViewModel", true),
            ("MainUi/RotateAccessary/RotateAccessaryWindow.xaml", "RotateAccessaryViewModel", true),
            ("MainUi/MigrateViewFilter/MigrateViewFilterWindow.xaml", "MigrateViewFilterViewModel", true),
            ("MainUi/PortFilter/ExportFilterWindow.xaml", "ExportFilterViewModel", true),
            ("MainUi/Help/AboutWindow.xaml", "AboutWindowViewModel", true),
            ("MainUi/ViewOverrides/ViewOverridesWindow.xaml", "ViewOverridesWindowViewModel", false),
            ("MainUi/DocUpdateWindow.xaml", "DocUpdateWindowViewModel", false),
            ("TestCmd/TestWindow.xaml", "TestWindowViewModel", false),
        };

        /// <summary>
        /// Splits a binding into a leading path and the rest: "{Binding Name, Mode=TwoWay}" gives
        /// path "Name" and rest ", Mode=TwoWay". For "{Binding Mode=OneWay, Path=X}" the lookahead
        /// rejects "Mode" because "=" follows it, so there is no path group and the rest holds
        /// "Path=X".
        /// </summary>
        private static readonly Regex bindingPath = new Regex(@"^\{Binding(?:\s+(?:Path=)?(?<path>[^,=}\s]+)(?=[,}\s]))?(?<rest>.*)\}$");

        /// <summary>Where a view names a member that its view model doesn't have, lacks the Locator that it should have, or names a type or static member that its namespace doesn't hold.</summary>
        [Fact]
        public void EachViewBindsMembersOfItsViewModel()
        {
            // Faults are collected, not asserted one by one, so one failing view does not hide the
            // others.
            var src = FindSource();
            var types = LoadableTypes();
            var faults = new List<string>();
            foreach (var (view, viewModel, fromLocator) in views)
            {
                var file = Path.Combine(src, view);
                // A listed view whose file is gone counts as a fault rather than being skipped
                // quietly.
                if (!File.Exists(file))
                {
                    faults.Add(view + ": missing");
                    continue;
                }

                var root = XDocument.Load(file).Root;
                // Single makes the test throw if the name matches no loadable type or more than
                // one.
                var type = viewModel == null ? null : types.Single(t => t.Name == viewModel);
                var checker = new Checker(view, faults);
                // Walk returns the context that the root element gives its children. The Checker
                // records the root's Locator use as it walks.
                var rootContext = checker.Walk(root, type);
                // Both conditions are needed: the root's DataContext must mention the Locator, and
                // it must resolve to exactly the listed view model.
                if (fromLocator && (!checker.RootFromLocator || rootContext != type))
                    faults.Add(view + ": gets no " + viewModel + " from the Locator");
                faults.AddRange(MissingNames(view, root, types));
            }

            Assert.True(faults.Count == 0, string.Join(Environment.NewLine, faults));
        }

        /// <summary>
        /// Matches forms such as "{x:Static local:Global.DetectPaneId}", capturing kind Static,
        /// prefix "local" and name "Global.DetectPaneId".
        /// </summary>
        private static readonly Regex typeOrStatic = new Regex(@"\{x:(?<kind>Type|Static)\s+(?:(?:TypeName|Member)=)?(?<prefix>\w+):(?<name>[\w.]+)\s*\}");

        /// <summary>Each {x:Type p:T} and {x:Static p:T.Member} (element form too) whose type or member isn't in the clr-namespace that p maps to.</summary>
        private static IEnumerable<string> MissingNames(string view, XElement root, Type[] types)
        {
            // Element-form statics (<x:Static Member="p:T.M"/>) are rewritten as "{x:Static
            // p:T.M}" so that the one regex reads both forms.
            var uses = root.DescendantsAndSelf().Attributes().Select(a => a.Value)
                .Concat(root.Descendants().Where(e => e.Name.LocalName == "Static" && e.Attribute("Member") != null)
                    .Select(e => "{x:Static " + e.Attribute("Member").Value + "}"));
            foreach (Match use in uses.SelectMany(value => typeOrStatic.Matches(value).Cast<Match>()))
            {
                // A prefix that maps to nothing gives an empty string, and a non-clr namespace
                // gives a URI. Neither matches the clr pattern, so both are skipped.
                var map = root.GetNamespaceOfPrefix(use.Groups["prefix"].Value)?.NamespaceName ?? string.Empty;
                var clr = Regex.Match(map, @"^clr-namespace:(?<ns>[\w.]+)(?:;assembly=(?<asm>[\w.]+))?$");
                if (!clr.Success)
                    continue;
                var name = use.Groups["name"].Value;
                // For Static the text after the last dot is the member: "Global.DetectPaneId"
                // gives member "DetectPaneId" and type name "<ns>.Global".
                var member = use.Groups["kind"].Value == "Static" ? name.Substring(name.LastIndexOf('.') + 1) : null;
                var typeName = clr.Groups["ns"].Value + "." + (member == null ? name : name.Substring(0, name.LastIndexOf('.')));
                // A mapping with assembly= is looked up by assembly-qualified name; otherwise the
                // type must be one of the add-in's loadable types.
                var type = clr.Groups["asm"].Success
                    ? Type.GetType(typeName + ", " + clr.Groups["asm"].Value)
                    : types.FirstOrDefault(t => t.FullName == typeName);
                // FlattenHierarchy lets a public static member inherited from a base type count as
                // present.
                if (type == null || member != null && type.GetMember(member, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).Length == 0)
                    yield return $"{view}: {use.Value} names {typeName}{(member == null ? "" : "." + member)}, which {map} does not hold";
            }
        }

        /// <summary>The add-in's types that load here: those that derive from WPF types that the run-time stand-in lacks do not.</summary>
        private static Type[] LoadableTypes()
        {
            try
            {
                // GetTypes throws when any type fails to load, which is why the partial list is
                // taken below.
                return typeof(ViewModelLocator).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // The exception's Types array holds null for each type that failed to load; only
                // the rest are kept.
                return e.Types.Where(t => t != null).ToArray();
            }
        }

        private static string FindSource()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Climbs from the test's base directory until a folder holds src/MainUi.csproj.
            while (!File.Exists(Path.Combine(dir.FullName, "src", "MainUi.csproj")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "src");
        }

        /// <summary>
        /// Walks one view and writes its faults into the list shared with the test; RootFromLocator
        /// is set during the walk.
        /// </summary>
        private sealed class Checker
        {
            private readonly string view;
            private readonly List<string> faults;

            public Checker(string view, List<string> faults)
            {
                this.view = view;
                this.faults = faults;
            }

            public bool RootFromLocator { get; private set; }

            /// <summary>Checks an element's bindings against its data context and returns the context its children see.</summary>
            public Type Walk(XElement element, Type context)
            {
                var name = element.Name.LocalName;
                // Templates, styles and columns bind to their items.
                if (name.EndsWith("Template") || name.EndsWith("Style") || name.EndsWith("Column") || name.EndsWith(".Columns"))
                    return context;

                var own = context;
                // The DataContext may be an attribute or a property element. A Binding child
                // becomes its markup text. Any other child becomes "{Binding}", which keeps the
                // parent's context.
                var dataContext = element.Attribute("DataContext")?.Value
                                  ?? element.Elements(element.Name.Namespace + (name + ".DataContext")).Elements().Select(BindingText).FirstOrDefault();
                if (dataContext != null)
                {
                    // The DataContext binding itself is resolved against the parent's context, not
                    // the new one.
                    own = Resolve(dataContext, context, element);
                    // Only the root element, the one with no parent, decides RootFromLocator.
                    if (element.Parent == null)
                        RootFromLocator = dataContext.Contains("StaticResource Locator");
                }

                // The element's other bindings see its own DataContext, so they are resolved
                // against own.
                foreach (var attribute in element.Attributes().Where(a => a.Name.LocalName != "DataContext" && a.Value.StartsWith("{Binding")))
                    Resolve(attribute.Value, own, element);
                // A Binding element is resolved against the context passed in, which for a
                // property element is its owner's.
                if (name == "Binding")
                    Resolve(BindingText(element), context, element);

                // A property element (Owner.Property) sees its owner's context; resources are no part of the tree.
                foreach (var child in element.Elements().Where(c => c.Name.LocalName != name + ".DataContext" && !c.Name.LocalName.EndsWith(".Resources")))
                    Walk(child, own);

                // Returned to the caller so that the test can compare the root's context with the
                // expected view model.
                return own;
            }

            /// <summary>A Binding element written as its markup extension.</summary>
            private static string BindingText(XElement binding)
            {
                if (binding.Name.LocalName != "Binding")
                    return "{Binding}";
                var path = binding.Attribute("Path")?.Value;
                // <Binding Path="A.B" Mode="TwoWay"/> becomes "{Binding A.B, Mode=TwoWay}".
                var rest = string.Concat(binding.Attributes().Where(a => a.Name.LocalName != "Path").Select(a => ", " + a.Name.LocalName + "=" + a.Value));
                return "{Binding" + (path == null ? string.Empty : " " + path) + rest + "}";
            }

            /// <summary>Resolves a binding's path on its context; a missing first member is a fault.</summary>
            private Type Resolve(string binding, Type context, XElement element)
            {
                var match = bindingPath.Match(binding);
                // Text that is not a plain binding gives null, an unknown context, so nothing
                // below it is checked.
                if (!match.Success)
                    return null;
                var rest = match.Groups["rest"].Value;
                // A Locator source replaces the context with ViewModelLocator. Any other source,
                // element name or relative source makes the context unknown.
                if (rest.Contains("StaticResource Locator"))
                    context = typeof(ViewModelLocator);
                else if (rest.Contains("Source=") || rest.Contains("ElementName=") || rest.Contains("RelativeSource="))
                    return null;

                // Takes the leading path if there is one; otherwise a Path= found in the rest.
                // When neither exists the path is empty.
                var path = match.Groups["path"].Success ? match.Groups["path"].Value : Regex.Match(rest, @"Path=([^,}\s]+)").Groups[1].Value;
                // An empty path or "." binds the context itself.
                if (path.Length == 0 || path == ".")
                    return context;

                var first = true;
                foreach (var member in path.Split('.'))
                {
                    // An unknown context, an attached property "(…)" or an indexer segment "[…]"
                    // ends the walk with no fault.
                    if (context == null || member.StartsWith("(") || member.StartsWith("["))
                        return null;
                    // A trailing indexer is stripped, so "Items[0]" looks up the property "Items".
                    var property = context.GetProperty(Regex.Replace(member, @"\[.*\]$", string.Empty), BindingFlags.Public | BindingFlags.Instance);
                    if (property == null)
                    {
                        // Only a miss on the first segment is a fault; a miss further along only
                        // returns null.
                        if (first)
                            faults.Add($"{view}: <{element.Name.LocalName}> binds {path}, which {context.Name} does not have");
                        return null;
                    }

                    // Each segment's property type becomes the context for the next, so "A.B"
                    // looks B up on A's declared type.
                    context = property.PropertyType;
                    first = false;
                }

                return context;
            }
        }

        [Fact]
        public void UnreadableLengthLeavesTheBoundValueAsItWas()
        {
            // ConvertBack must give back Binding.DoNothing, the same object, so that the bound
            // value stays as it was.
            var converter = new MainUi.GuiCommon.FootToMmConverter();

            // Both empty text and text that is not a number are checked.
            Assert.Same(System.Windows.Data.Binding.DoNothing, converter.ConvertBack("", typeof(double), null, System.Globalization.CultureInfo.InvariantCulture));
            Assert.Same(System.Windows.Data.Binding.DoNothing, converter.ConvertBack("abc", typeof(double), null, System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
