/*
 * Revit test command for detecting connections between MEP elements. Execute creates a CmdAid from
 * the command data and stores it in the aid field, which every helper reads to get the UI
 * document, so it must be set before any helper runs; Execute then calls testCurvePair. Each
 * helper asks the user to pick elements and builds a ConnectionDetector with ExcludeTap set, and
 * testIsConnected and showElementsBetween report their result in a message box.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using RevitCommon;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;

namespace TestCmd
{
  [Transaction(TransactionMode.Manual)]
  [Regeneration(RegenerationOption.Manual)]
  public class TestConnDetect : IExternalCommand
  {
    private CmdAid aid;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public Result Execute(ExternalCommandData commandData,
                          ref string message, ElementSet elements)
    {
      aid = new CmdAid(commandData);

      try
      {
        testCurvePair();

        return Result.Succeeded;
      }
      catch (Autodesk.Revit.Exceptions.OperationCanceledException)
      {
        return Result.Cancelled;
      }
      catch (Exception ex)
      {
        // Any other exception fails the command, and Revit displays the message text.
        message = ex.Message;
        return Result.Failed;
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void testSingleCurve()
    {
      Element elem = UiDocumentExt.SelectOneElem(aid.UiDoc);
      MEPCurve mp = elem as MEPCurve;
      var cd = new ConnectionDetector();
      cd.ExcludeTap = true;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void testIsConnected()
    {
      IList<Element> elems = UiDocumentExt.SelectMultElems(aid.UiDoc, 2);
      Element elem1 = elems[0];
      Element elem2 = elems[1];
      ConnectionDetector cd = new ConnectionDetector();
      cd.ExcludeTap = true;
      // ExcludeTap is already set before this query, so the connection test runs with that option
      // on.
      bool result = cd.IsConnected(elem1, elem2);
      Util.ShowMessageBox(result ? "连接" : "不连接");
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void testCurvePair()
    {
      IList<Element> elems = UiDocumentExt.SelectMultElems(aid.UiDoc, 2);
      MEPCurve mp1 = elems[0] as MEPCurve;
      MEPCurve mp2 = elems[1] as MEPCurve;

      ConnectionDetector cd = new ConnectionDetector();
      cd.ExcludeTap = true;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void showElementsBetween()
    {
      IList<Element> elems = UiDocumentExt.SelectMultElems(aid.UiDoc, 2);
      Element elem1 = elems[0];
      Element elem2 = elems[1];
      ConnectionDetector cd = new ConnectionDetector();
      cd.ExcludeTap = true;

      var list = cd.GetElementsBetween(elem1, elem2);
      string msg = string.Empty;
      // Builds one element name per line; an empty result gives an empty message box.
      foreach (var item in list)
      {
        msg += item.Name + "\n";
      }

      Util.ShowMessageBox(msg);
    }
  }
}
