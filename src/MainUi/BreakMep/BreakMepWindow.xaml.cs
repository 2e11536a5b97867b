namespace MainUi.BreakMep
{
    using System.Diagnostics.CodeAnalysis;
    using UiCommon;

    /// <summary>
    /// BreakMepWindow.xaml 的交互逻辑
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "<挂起>")]
    public partial class BreakMepWindow: UniqueWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BreakMepWindow"/> class.
        /// 构造方法
        /// </summary>
        public BreakMepWindow()
        {
            // Everything the window shows is defined in its XAML.
            this.InitializeComponent();
        }
    }
}
