/*
 * Adds an attached HelpPath property and a class-wide handler for ApplicationCommands.Help on
 * every FrameworkElement. When Help reaches an element whose HelpPath is set, the path is resolved
 * against AppConfig.HelpBaseUrl and the resulting address is opened with Process.Start.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;
using Common;
using static RevitCommon.Workspace;

namespace UiCommon
{
	/// <summary>
	/// 帮助提供.
	/// </summary>
	public static class HelpProvider
	{
		/// <summary>
		/// 依赖属性.
		/// </summary>
		public static readonly DependencyProperty HelpPathProperty;

		[MethodImpl(MethodImplOptions.NoInlining)]
		static HelpProvider ()
		{
			HelpPathProperty = DependencyProperty.RegisterAttached ( "HelpPath", typeof(string), typeof(HelpProvider ));
            // The binding covers all FrameworkElements, but it only exists once this static
            // constructor has run, which happens when HelpPathProperty, GetHelpPath or SetHelpPath
            // is first used.
            CommandManager.RegisterClassCommandBinding ( 
                typeof(FrameworkElement), 
                new CommandBinding ( ApplicationCommands.Help, (sender, args) =>
                {
                    var element = sender as FrameworkElement;
                    var path = GetHelpPath ( element );
                    if ( path.IsNullOrEmpty () )
                    {
                        return;
                    }
                    var baseUrl = AppConfig.HelpBaseUrl;
                    // Without the trailing slash, Uri resolution replaces the base's last segment,
                    // so a base ending in docs combined with a.html would resolve beside docs
                    // instead of inside it.
                    if ( !baseUrl.EndsWith ( "/" ) )
                    {
                        baseUrl += "/";
                    }
                    var baseUri = new Uri ( baseUrl, UriKind.Absolute );
                    var relUri = new Uri ( path, UriKind.Relative );
                    var uri = new Uri ( baseUri, relUri );
                    var url = uri.AbsoluteUri;
                    Process.Start ( new ProcessStartInfo ( url ) );
                }, (sender, args) =>
                {
                    var element = sender as FrameworkElement;
                    // Any non-null path, even an empty one, enables the command; for an empty path
                    // the Executed handler returns without opening anything.
                    if ( GetHelpPath ( element ) != null )
                    {
                        args.CanExecute = true;
                    }
                } )
            );
		}

		/// <summary>
		/// 附加属性获取程序.
		/// </summary>
		/// <param name="obj">附加属性拥有者.</param>
		/// <returns>附加属性.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetHelpPath ( DependencyObject obj )
		{
			return obj.GetValue ( HelpPathProperty ) as string;
		}

		/// <summary>
		/// 附加属性设置程序.
		/// </summary>
		/// <param name="obj">附加属性拥有者.</param>
		/// <param name="value">附加属性新值.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetHelpPath ( DependencyObject obj, string value )
		{
			obj.SetValue ( HelpPathProperty, value );
		}
	}
}
