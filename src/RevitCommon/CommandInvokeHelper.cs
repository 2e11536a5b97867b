/*
 * Runs a Revit command in one of two ways. A PostableCommand is resolved to a command id and
 * posted through the shared Workspace.UiApp application. A string id is offered first to the
 * external-command helper and then to the UI framework's command handler service. Each overload
 * returns false when nothing could be run.
 */
using System;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UIFrameworkServices;

namespace RevitCommon
{
  /// <summary>
  /// 命令执行帮助类。
  /// </summary>
  public static class CommandInvokeHelper
  {
    /// <summary>
    /// 执行 Revit 内部命令。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool Invoke(PostableCommand postableCommand)
    {
      RevitCommandId id = RevitCommandId.LookupPostableCommandId(postableCommand);
      // Lookup yields null for an unknown command, which is raised as an error; a known command
      // that cannot be posted right now returns false instead.
      if (id is null)
      {
        throw new InvalidOperationException("命令不存在。");
      }
      if (!Workspace.UiApp.CanPostCommand(id))
      {
        return false;
      }
      // PostCommand queues the command to run after the current API call returns, so true means it
      // was posted, not that it finished.
      Workspace.UiApp.PostCommand(id);
      return true;
    }

    /// <summary>
    /// 执行 Revit 命令 <see href="https://www.revitapidocs.com/2025/377F8C0D-9EDA-E9E3-3EDB-2102554FBC63.htm">Commands</see>。
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool Invoke(string cmdId)
    {
#pragma warning disable IDE0007 // 使用隐式类型
      // External commands take priority; the handler service is asked only when no external
      // command accepts this id.
      if (ExternalCommandHelper.CanExecute(cmdId))
      {
        ExternalCommandHelper.executeExternalCommand(cmdId);
        return true;
      }
      if (CommandHandlerService.canExecute(cmdId))
      {
        CommandHandlerService.invokeCommandHandler(cmdId);
        return true;
      }
#pragma warning restore IDE0007 // 使用隐式类型
      return false;
    }
  }
}
