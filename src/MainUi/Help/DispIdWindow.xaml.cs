/*
 * Shows identifying text for an element picked in Revit. DispIdWindow holds that text in the
 * DispString dependency property, and DispIdWindowSelectionFilter writes to it each time it judges
 * an element during picking. MEP elements and link instances are accepted and described; anything
 * else is rejected and the text is cleared. For references into a linked model, the filter looks
 * the element up in the link document it stored when it accepted a link instance, so that
 * acceptance has to happen first.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Common.Collections;
using RevitCommon;
using DependencyProperty = System.Windows.DependencyProperty;

namespace MainUi.Help
{
    /// <summary>
    ///     DispIdWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DispIdWindow : Window
    {
        public DispIdWindow ()
        {
            InitializeComponent ();
        }

        public string DispString
        {
            get { return ( string ) GetValue ( DispStringProperty ); }
            set { SetValue ( DispStringProperty, value ); }
        }

// Using a DependencyProperty as the backing store for DispString.
        public static readonly DependencyProperty DispStringProperty =
            DependencyProperty.Register ( "DispString", typeof ( string ),
                typeof ( DispIdWindow ), new PropertyMetadata ( null ) );
    }

    internal sealed class DispIdWindowSelectionFilter : ISelectionFilter
    {
        private readonly HashSet<ElementId> visibleIds = new HashSet<ElementId> ();
        private readonly DispIdWindow wnd;
        private Document hostedDoc;

        internal DispIdWindowSelectionFilter ( View view, DispIdWindow window )
        {
            // Collects the ids of elements visible in the given view; the filter exposes them
            // through VisibleIds but does not consult them itself.
            var col2 = new FilteredElementCollector ( view.Document, view.Id );
            visibleIds.AddRange ( col2.ToElementIds () );

            wnd = window;
        }

        internal HashSet<ElementId> VisibleIds => visibleIds;

        internal DispIdWindow Window => wnd;

        public bool AllowElement ( Element elem )
        {
            if ( elem.IsMepMainElem () ||
                 elem.IsMepFitting () ||
                 elem.IsMepAccessory () )
            {
                var sb = new StringBuilder ();
                sb.AppendLine ( elem.GetType ().Name );
                sb.Append ( elem.GetBuiltInCategory ().ToString () );
                // Fittings and accessories append their MEP part type to the category line, giving
                // text such as Category.PartType, followed by the element id on its own line.
                if ( elem.IsMepFitting () || elem.IsMepAccessory () )
                    sb.Append ( $".{(elem as FamilyInstance).GetMepPartType ()}" );

                sb.AppendLine ();
                sb.AppendLine ( elem.Id.ToString () );

                Window.DispString = sb.ToString ();
                return true;
            }

            if ( elem is RevitLinkInstance )
            {
                // Remembers the link's document so that AllowReference can resolve linked element
                // ids; the path line below is that linked document's path.
                hostedDoc = ( elem as RevitLinkInstance ).GetLinkDocument ();
                var sb = new StringBuilder ();
                sb.AppendLine ( elem.GetType ().Name );
                sb.AppendLine ( elem.GetBuiltInCategory ().ToString () );
                sb.AppendLine ( elem.Id.ToString () );
                sb.AppendLine ( Doc?.PathName );

                Window.DispString = sb.ToString ();
                return true;
            }

            Window.DispString = null;
            return false;
        }

        public bool AllowReference ( Reference reference, XYZ position )
        {
            // Only references into a linked element are considered; if no link instance has been
            // accepted yet, Doc is null and the reference is rejected.
            if ( reference.LinkedElementId != null &&
                 reference.LinkedElementId != ElementId.InvalidElementId )
            {
                var elem = Doc?.GetElement ( reference.LinkedElementId );
                return elem != null && AllowElement ( elem );
            }

            return false;
        }

        private Document Doc => hostedDoc;
    }
}
