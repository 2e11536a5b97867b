/*
 * Backs the export-report dialog: StartCmd fills in defaults, SelectDirectoryCmd lets the user
 * pick a folder, and OkCommand sets DialogResult so the caller can read the settings. StartCmd
 * must run when the window opens. It loads the sectioning and highlighting switches from
 * Workspace.GuiConfig, and builds the file name from the document title, DetectType and today's
 * date. Changes to those two switches are written straight back to GuiConfig. GetFilePath then
 * joins Directory, Name and an extension chosen by ReportFormat.
 */
using Common;
using Detection;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.FolderBrowser;
using RevitCommon;
using System;
using System.IO;
using System.Windows.Input;
using UiCommon;

namespace MainUi.Detection
{
	/// <summary>
	/// 导出报告窗口的对应模型
	/// </summary>
	public sealed class ExportWindowViewModel : ViewModelBase, IModalDialogViewModel
	{
		#region 公共成员字段及属性

		private string name;
		/// <summary>
		/// 文件名（未包含后缀名）
		/// </summary>
		public string Name
		{
			get => this.name;
			set => this.Set(ref this.name, value);
		}

		private string directory;
		/// <summary>
		/// 保存文件夹
		/// </summary>
		public string Directory
		{
			get => this.directory;
			set => this.Set(ref this.directory, value);
		}

		/// <summary>
		/// 导出的报告格式
		/// </summary>
		public ReportFormat ReportFormat { get; set; }

		private bool exportImage;
		/// <summary>
		/// 是否在导出时一同导出图片
		/// </summary>
		public bool ExportImage
		{
			get => this.exportImage;
			set => this.Set(ref this.exportImage, value);
		}

		private bool sectioning;
		/// <summary>
		/// 在截图时是否开启视图切剖（三维视图）、生成剖视图（三维视图和平面视图）
		/// </summary>
		public bool Sectioning
		{
			get => this.sectioning;
			set
			{
				// Set returns false when the value is unchanged, so GuiConfig is written only on a
				// real change.
				if (!this.Set(ref this.sectioning, value))
					return;

				Workspace.GuiConfig.Export_Sectioning = value;
			}
		}

		private bool isolating;
		/// <summary>
		/// 在截图时是否开启隔离图元（平、立、剖视图和三维视图剖切框内部）
		/// </summary>
		public bool Isolating
		{
			get => this.isolating;
			set => this.Set(ref this.isolating, value);
		}

		private bool avfHighlighting;
		/// <summary>
		/// 在截图时是否开启视图筛选器
		/// </summary>
		public bool AvfHighlighting
		{
			get => this.avfHighlighting;
			set
			{
				if (!this.Set(ref this.avfHighlighting, value))
					return;

				Workspace.GuiConfig.Export_AvfHighlighting = value;
			}
		}

		/// <summary>
		/// 本次导出的设计检查类型
		/// </summary>
		public DetectType DetectType { get; set; }
		#endregion

		#region 公共方法及事件、构造函数

		/// <summary>
		/// 获取设置的文件路径
		/// </summary>
		public string GetFilePath()
		{
			// Word gives ".docx" and Excel gives ".xlsx", so Directory "D:\out" with Name "A" and
			// Word gives "D:\out\A.docx". Any other format throws, and so does a null Directory or
			// Name through Path.Combine.
			return Path.Combine(this.Directory, this.Name) + (this.ReportFormat == ReportFormat.Word ? ".docx" :
				this.ReportFormat == ReportFormat.Excel ? ".xlsx" : throw new InvalidOperationException("不支持的导出格式。"));
		}
		#endregion
		#region 私有方法及事件、构造函数
		/// <summary>
		/// 构造
		/// </summary>
		public ExportWindowViewModel()
		{
			// The backing fields are assigned directly so that these defaults are not written into
			// GuiConfig; Init later replaces them with the saved settings.
			this.avfHighlighting = true;
			this.sectioning = true;

			this.startCmd = new RelayCommand(this.start);
			this.selectDirectoryCmd = new RelayCommand(this.selectDirectory);
			this.okCommand = new RelayCommand(this.ok);
		}

		/// <summary>
		/// 初始化设置
		/// </summary>
		private void Init()
		{
			// These go through the setters so bindings get change notifications.
			this.AvfHighlighting = Workspace.GuiConfig.Export_AvfHighlighting;
			this.Sectioning = Workspace.GuiConfig.Export_Sectioning;
		}

		private readonly RelayCommand startCmd;
		/// <summary>
		/// 打开窗口时需要执行的命令
		/// </summary>
		public RelayCommand StartCmd => this.startCmd;
		private void start()
		{
			// Name is rebuilt on every start, while a Directory that is already set is kept.
			this.Init();
			var name = Workspace.Doc.Title;
			var type = this.DetectType.ToDescription();
			var date = DateTime.Today.ToString("yyyyMMdd");
			// A title "P" whose DetectType description is "X" gives "P_X报告_" followed by today's
			// date as yyyyMMdd.
			this.Name = $"{name}_{type}报告_{date}";
			//默认导出路径为桌面
			if (this.Directory.IsNullOrWhiteSpace())
				this.Directory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
		}

		private readonly ICommand okCommand;
		/// <summary>
		/// 确定命令
		/// </summary>
		public ICommand OkCommand => this.okCommand;

		private readonly ICommand selectDirectoryCmd;
		/// <summary>
		/// 选择保存文件夹命令
		/// </summary>
		public ICommand SelectDirectoryCmd => this.selectDirectoryCmd;
		private void selectDirectory()
		{
			var initialPath = this.Directory.IsNullOrWhiteSpace() ?
				Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) : this.Directory;
			var settings = new FolderBrowserDialogSettings
			{
				Description = "选择导出报告目标文件夹：",
				SelectedPath = initialPath,
				ShowNewFolderButton = true
			};
			var bk = UiUtil.ShowFolderBrowserDialog(settings);
			// A null (dialog not shown) and a false (cancelled) result both leave Directory
			// unchanged.
			if (bk != true)
				return;
			this.Directory = settings.SelectedPath;
		}

		private void ok()
		{
			// Only this command sets the result, and only to true, so a closed dialog with a null
			// result means it was not confirmed.
			this.DialogResult = true;
		}

		private bool? dialogResult;
		/// <summary>
		/// 对话框结果
		/// </summary>
		public bool? DialogResult
		{
			get => this.dialogResult;
			private set => this.Set("DialogResult", ref this.dialogResult, value);
		}
		#endregion
	}
}
