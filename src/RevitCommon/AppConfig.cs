/*
 * Holds the application settings that are saved as XML under an "AppConfig" root: whether linked
 * documents open together with the last-modified command's UI, and a base URL for online help.
 * Load hands off to the generic base loader.
 */
using AppContext;
using Common;
using System.Xml.Serialization;

namespace RevitCommon
{
	[XmlRoot("AppConfig")]
	public class AppConfig : XmlSerializeBase
	{
		private bool _openingLinkAgeOpenCommand;  // 是否在打开上次修改的命令的界面时，同时打开相关联的链接文档。
		private string _helpBaseUrl; // 在线帮助文档的基础路径

		/// <summary>
		/// Each access builds a new instance with constructor defaults, bound to the application
		/// config file path, so changes made to one instance never carry over to the next.
		/// </summary>
		public static AppConfig Default => new AppConfig { FilePath = AppPathUtils.AppConfigFile };

		public bool OpeningLinkage { get => _openingLinkAgeOpenCommand; set => _openingLinkAgeOpenCommand = value; }
		public string HelpBaseUrl { get => _helpBaseUrl; set => _helpBaseUrl = value; }

		/// <summary>
		/// 初始化配置文件。
		/// </summary>
		public static new AppConfig Load(string filePath)
		{
			return Load<AppConfig>(filePath);
		}

		public AppConfig()
		{
			_openingLinkAgeOpenCommand = true;
			_helpBaseUrl = "http://help.example/doc/";
		}
	}
}
