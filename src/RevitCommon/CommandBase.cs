/*
 * Base for Revit external commands that runs a fixed sequence before handing control to the
 * subclass's Execute. The explicit IExternalCommand.Execute checks an authorization attribute,
 * builds the CmdAid helper, lets CanExecute refuse the run and stores the UI application in
 * Workspace. It then turns exceptions into Cancelled or Failed, with the message in msg. The
 * availability query is wrapped the same way: it also sets Workspace.UiApp and reports any
 * exception as unavailable.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using AppContext.Protector;
using RevitCommon.Ribbon;

namespace RevitCommon
{

    /// <summary>
    /// 提供基本辅助信息和方法的 Revit 外部命令的基类。
    /// <para>子类构造后可添加到 Ribbon 面板中。</para>
    /// </summary>
    /// <remarks>如果要显示错误消息窗口，则应该返回 <see cref="Result.Failed"/> 并将参数 <paramref name="msg"/> 赋值给失败的原因，错误窗口将显示 <paramref name="msg"/> 的值。
    /// <para>如果要取消当前操作且静默处理，可以返回 <see cref="Result.Cancelled"/>，错误窗口不会显示。</para></remarks>
    public abstract class CommandBase : IExternalCommand, IExternalCommandAvailability
    {
        #region Protect Properties
        /// <summary>
        /// 获取一些方便使用的命令辅助工具。
        /// </summary>
        protected CmdAid Aid { get; set; }
        #endregion

        #region Protect Methods

        /// <summary>
        /// 检查授权后执行子类重写的这个方法进行初始化并确定是否可执行。
        /// </summary>
        protected virtual bool CanExecute(ref string msg)
        {
            // The default has no preconditions; overrides can read Aid, which is already set when
            // this runs, and should set msg when they refuse.
            return true;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// 检查授权状态。
        /// <para>如果授权状态不合法，则进入用户授权面板对其授权；否则返回 <c>true</c>。</para>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckAuthorization()
        {
            AuthManager.Initialize();

            // Only Registered and Trial pass; any other state opens the user authorization panel
            // through its ribbon button and returns false.
            if (AuthManager.AuthState == AuthState.Registered || AuthManager.AuthState == AuthState.Trial)
            {
                return true;
            }

            CommandInvokeHelper.Invoke(RibbonManager.UserAuthButton.Id);

            return false;
        }
        #endregion

        #region IExternalCommand interface methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        Result IExternalCommand.Execute(ExternalCommandData cmd, ref string msg, ElementSet elems)
        {
            // 执行前检查授权状态。
            var ty = GetType();
            // A command type without AuthAttribute skips this check; one whose attribute is not
            // authorized opens the authorization panel and returns Succeeded, so no error window
            // appears.
            if (ty.GetCustomAttribute<AuthAttribute>() is AuthAttribute attr && !attr.IsAuthorized)
            {
                CommandInvokeHelper.Invoke(RibbonManager.UserAuthButton.Id);
                return Result.Succeeded;
            }

            // Aid must exist before CanExecute, because overrides such as TransactionCmdBase read
            // Aid.App and Aid.Doc.
            Aid = new CmdAid(cmd);

            if (!CanExecute(ref msg))
            {
                return Result.Failed;
            }

            // Workspace.UiApp is set only after CanExecute passes, so a refused command leaves the
            // earlier value in place.
            Workspace.UiApp = cmd.Application;

            try
            {
                return Execute(cmd, ref msg, elems);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException e)
            {
                // A Revit cancellation maps to Cancelled, which shows no error window; any other
                // exception becomes Failed, with its message shown.
                msg = e.Message;
                return Result.Cancelled;
            }
            catch (Exception e)
            {
                msg = e.Message;
                return Result.Failed;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IExternalCommandAvailability.IsCommandAvailable(UIApplication uiApp, CategorySet selectedCategories)
        {
            // Exceptions from overriding availability checks are swallowed here and reported as
            // unavailable rather than reaching Revit.
            Workspace.UiApp = uiApp;

            try
            {
                var ok = IsCommandAvailable(uiApp, selectedCategories);
                return ok;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 确认是否可以执行，选项卡中的按钮颜色无法更改。
        /// <para>此方法不应该有重操作，只应该是很快的那种。</para>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool IsCommandAvailable(UIApplication uiApp, CategorySet categories)
        {
            // By default the command is enabled only while a document is active in the UI; a null
            // uiApp also gives false.
            return uiApp?.ActiveUIDocument != null;
        }

        /// <summary>
        /// 执行命令核心内容。
        /// </summary>
        protected abstract Result Execute(ExternalCommandData cmd, ref string msg, ElementSet elems);
        #endregion
    }
}
