/*
 * Wraps a Revit application, controlled application or external command context in a CmdAid. One
 * constructor handles each of these three inputs, and each rejects null before building it. The
 * private helpers read a document's file name from its path, its project name from
 * ProjectInformation, and the views behind the document's open UI views.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Common;

namespace RevitCommon
{
  public sealed class ViewManager
  {
    public ViewManager( UIApplication uiApp )
    {
      ArgumentHelperExtensions.AssertNotNull( uiApp, "uiApp" );

      Aid = new CmdAid( uiApp );
    }

    public ViewManager( UIControlledApplication uiCtrlApp )
    {
      ArgumentHelperExtensions.AssertNotNull( uiCtrlApp, "uiCtrlApp" );

      Aid = new CmdAid( uiCtrlApp );
    }

    public ViewManager( ExternalCommandData cmdData )
    {
      ArgumentHelperExtensions.AssertNotNull( cmdData, "cmdData" );

      Aid = new CmdAid( cmdData );
    }


    public CmdAid Aid { get; private set; }

    public string DocFileName { get; private set; }

    public string DocName { get; private set; }

    public LinkedList<View> OpenViews { get; private set; }


    [MethodImpl( MethodImplOptions.NoInlining )]
    private string GetDocFileName( Document doc )
    {
      ArgumentHelperExtensions.AssertNotNull( doc, "doc" );

      return Path.GetFileName( doc.PathName );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    private string GetDocName( Document doc )
    {
      ArgumentHelperExtensions.AssertNotNull( doc, "doc" );

      return doc.ProjectInformation.Name;
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    private LinkedList<View> GetOpenViews( UIDocument uiDoc )
    {
      ArgumentHelperExtensions.AssertNotNull( uiDoc, "uiDoc" );

      var views = new LinkedList<View>();

      IList<UIView> uiViews = uiDoc.GetOpenUIViews();

      foreach( UIView uiv in uiViews )
      {
        // The views follow the order that GetOpenUIViews returns. The as cast adds null for any id
        // whose element is not a View, so the list may hold null entries.
        views.AddLast( uiDoc.Document.GetElement( uiv.ViewId )
          as View );
      }

      return views;
    }
  }
}
