/*
 * Shows a message with a "don't prompt again" checkbox. The caller may set NotPromptNext before
 * showing the window. The checkbox handlers keep the property in step with the box, and the caller
 * can read it after the Close button ends the dialog.
 */
using System.Windows;

namespace MainUi.Detection
{
	/// <summary>
	/// RemindWindow.xaml 的交互逻辑
	/// </summary>
	public partial class RemindWindow : Window
	{
		private bool notPromptNext;
		/// <summary>
		/// 以后不再提示
		/// </summary>
		public bool NotPromptNext
		{
			get => this.notPromptNext;
			set => this.notPromptNext = value;
		}

		public RemindWindow(string prompt)
		{
			this.InitializeComponent();

			this.tbMessage.Text = prompt;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// The flag is applied on Loaded, not in the constructor, so a value set after
			// construction still reaches the checkbox.
			this.chkNotPromptLater.IsChecked = this.NotPromptNext;
		}

		/// <summary>
		/// 设置提示内容
		/// </summary>
		public void SetPrompt(string prompt)
		{
			this.tbMessage.Text = prompt;
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}

		private void CheckBoxChecked(object sender, RoutedEventArgs e)
		{
			this.NotPromptNext = true;
		}

		private void CheckBoxUnChecked(object sender, RoutedEventArgs e)
		{
			this.NotPromptNext = false;
		}
	}
}
