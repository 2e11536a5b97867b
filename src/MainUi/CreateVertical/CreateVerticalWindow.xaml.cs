/*
 * Code-behind of two windows: a toolbar window that only loads its markup, and a dialog for
 * entering a start or end offset. The offset dialog starts with a start offset of zero and an end
 * offset taken from a fixed height. One entered value, CurrentText, is copied into either
 * StartOffset or EndOffset. The user picks the target by releasing S or E, caught by an
 * application-wide key hook, or with the matching button; both close the dialog with DialogResult
 * true, while Escape closes it with false. Each setter raises PropertyChanged so that bound
 * controls follow the values.
 */
using System.ComponentModel;
using System.Windows;
using Gma.System.MouseKeyHook;
using MainUi.GuiCommon;
using RevitCommon;
using UiCommon;
using Forms = System.Windows.Forms;

namespace MainUi.CreateVertical
{
    /// <summary>
    /// CreateVerticalWindow.xaml 的交互逻辑
    /// 管线模型创建工具栏的主窗口， 
    /// 用来设置管件的连接模式和管线的生成方式
    /// </summary>
    public partial class CreateVerticalWindow : UniqueWindow
    {

        #region Constructors

        public CreateVerticalWindow()
        {
            InitializeComponent();
        }

        #endregion

    }

    /// <summary>
    /// 水平垂直管线偏移量输入窗口类
    /// </summary>
    public partial class SetOffsetWindow : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Holds 2800 passed through UnitMmToFt and is fixed at construction; Reset uses it as the
        /// default EndOffset.
        /// </summary>
        private readonly double _cableTrayHeight;

        /// <summary>
        /// Holds the value waiting to be assigned to one of the offsets; despite its name it is a
        /// number, not text.
        /// </summary>
        private double _currentText;

        private double _startOffset;

        private double _endOffset;

        #endregion

        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="SetOffsetWindow" /> class.
        /// </summary>
        public SetOffsetWindow()
        {
            // This is set before Initiate runs at the end of the constructor, because Reset reads
            // it.
            _cableTrayHeight = DoubleExtensions.UnitMmToFt( 2800 );
            
            InitializeComponent();

            // The hook is registered in the constructor, before the window is shown, and only the
            // Closed handler removes it.
            SetKeyMonitor();

            Initiate();
        }

        #endregion

        #region Public Properties

        public event PropertyChangedEventHandler PropertyChanged;

        public double CurrentText
        {
            get => _currentText;
            set
            {
                _currentText = value;
                PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( "CurrentText" ) );
            }
        }

        //当前Offset的取值,正值向上，负值向下
        public double StartOffset
        {
            get => _startOffset;
            set
            {
                _startOffset = value;
                PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( "StartOffset" ) );
            }
        }

        /// <summary>
        /// Follows the same pattern as StartOffset, but starts at the default height instead of
        /// zero.
        /// </summary>
        public double EndOffset
        {
            get => _endOffset;
            set
            {
                _endOffset = value;
                PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( "EndOffset" ) );
            }
        }

        #endregion

        #region Keyboard Actions

        /// <summary>
        ///     传递当前按下的按键，
        ///     按下Keydown然后按下Keyup触发各种动作
        /// </summary>
        /// <summary>
        ///     Gets the last key down.
        /// </summary>
        public Forms.Keys LastKeyDown { get; private set; }

        private Gma.System.MouseKeyHook.IKeyboardMouseEvents _m_GlobalHook;
        /// <summary>
        /// 设置窗口键盘监测事件
        /// </summary>
        private void SetKeyMonitor()
        {
            // Hook.AppEvents listens to this application's key events; removing each handler
            // before adding it prevents a double subscription.
            _m_GlobalHook = Hook.AppEvents();
            _m_GlobalHook.KeyDown -= GlobalHookKeyDown;
            _m_GlobalHook.KeyDown += GlobalHookKeyDown;
            _m_GlobalHook.KeyUp -= GlobalHookKeyUp;
            _m_GlobalHook.KeyUp += GlobalHookKeyUp;
        }

        private void GlobalHookKeyDown( object Sender, Forms.KeyEventArgs Event )
        {
            LastKeyDown = Event.KeyData;
        }

        /// <summary>
        /// 取消事件监听，并释放内存监听
        /// </summary>
        private void UnsubscribePressKey()
        {
            _m_GlobalHook.KeyUp -= GlobalHookKeyUp;
            _m_GlobalHook.KeyDown -= GlobalHookKeyDown;
            _m_GlobalHook.Dispose();
            _m_GlobalHook = null;
        }

        private void GlobalHookKeyUp( object Sender, Forms.KeyEventArgs Event )
        {
            // Only the release of the most recently pressed key acts: holding E, pressing S and
            // then releasing E does nothing. KeyData includes modifiers, so Shift+S matches none
            // of the cases below.
            if( Event.KeyData != LastKeyDown )
            {
                return;
            }

            switch( Event.KeyData )
            {
                case Forms.Keys.S:
                {
                    // Handled is set only for the three keys used here; other keys are left
                    // unhandled.
                    Event.Handled = true;

                    StartSetter();

                    // In WPF, DialogResult can only be assigned on a window opened with
                    // ShowDialog.
                    DialogResult = true;

                    Close();

                    break;
                }
                case Forms.Keys.E:
                {
                    Event.Handled = true;

                    EndSetter();

                    DialogResult = true;

                    Close();

                    break;
                }
                case Forms.Keys.Escape:
                {
                    Event.Handled = true;

                    DialogResult = false;

                    Close();

                    break;
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// 回复窗口默认设置
        /// </summary>
        public void Reset()
        {
            // Restores the default state: the start offset at zero and the end offset at the fixed
            // height set in the constructor.
            StartOffset = 0;
            EndOffset = _cableTrayHeight;
        }

        /// <summary>
        /// 初始化窗口设置
        /// </summary>
        public void Initiate()
        {
            Reset();
        }

        private void StartSetter()
        {
            // Copies the pending value into StartOffset only; EndOffset keeps whatever it held.
            StartOffset = CurrentText;
        }

        private void EndSetter()
        {
            EndOffset = CurrentText;
        }

        #endregion

        #region UI Events

        /// <summary>
        /// 关闭窗口时取消键盘钩子监听
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void xThisWindow_Closed(object sender, System.EventArgs e)
        {
            // Detaches both handlers and disposes the hook, so it stops receiving key events once
            // the dialog has closed.
            UnsubscribePressKey();
        }

        #endregion
        private void xButtonSetStart_Click( object sender, RoutedEventArgs e )
        {
            // The button path matches the S key path in GlobalHookKeyUp.
            StartSetter();
            DialogResult = true;
            Close();
        }

        private void xButtonSetEnd_Click( object sender, RoutedEventArgs e )
        {
            EndSetter();
            DialogResult = true;
            Close();
        }
    }
}
