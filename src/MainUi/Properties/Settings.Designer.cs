using System.CodeDom.Compiler;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace MainUi.Properties
{
  [CompilerGenerated]
  [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.3.0.0")]
  internal sealed class Settings : ApplicationSettingsBase
  {
    private static Settings defaultInstance = (Settings) SettingsBase.Synchronized(new Settings());
    public static Settings Default => Settings.defaultInstance;
  }
}
