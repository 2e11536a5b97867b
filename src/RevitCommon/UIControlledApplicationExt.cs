/*
 * Gets the UIApplication behind a UIControlledApplication by invoking a non-public instance method
 * through reflection.
 */
namespace RevitCommon
{
	public static class UIControlledApplicationExt
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Autodesk.Revit.UI.UIApplication GetUIApplication(this Autodesk.Revit.UI.UIControlledApplication uiCtrlApp)
		{
			const System.Reflection.BindingFlags flags =
				System.Reflection.BindingFlags.InvokeMethod
				| System.Reflection.BindingFlags.Instance
				| System.Reflection.BindingFlags.NonPublic;
			// The call looks up "getUIApplication" on the runtime type. If no such non-public
			// instance method exists, InvokeMember throws instead of returning null.
			var uiApp = uiCtrlApp.GetType().InvokeMember("getUIApplication",
			                                             flags,
			                                             System.Type.DefaultBinder,
			                                             uiCtrlApp,
			                                             null);
			// A null result casts to null. A result of any other type throws InvalidCastException.
			return (Autodesk.Revit.UI.UIApplication) uiApp;
		}
	}
}
