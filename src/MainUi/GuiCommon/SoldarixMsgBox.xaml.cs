/*
 * Code-behind for a message box window whose Abstract, Context and Result properties raise
 * PropertyChanged on every assignment so that their XAML bindings refresh.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace MainUi.GuiCommon
{
    /// <summary>
    /// 建模工具消息框样式
    /// </summary>
    [Obsolete]
    public partial class SoldarixMsgBox : UiCommon.NaiveWindowBase, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public SoldarixMsgBox()
        {
            InitializeComponent();
            // Set after InitializeComponent, so it replaces any title the XAML gives the window.
            Title = Locale.Application.AppName;
        }

        private MessageBoxResult _mResult;
        private string _mAbstract;
        private string _mContext;

        /// <summary>
        /// 返回结果
        /// </summary>
        public MessageBoxResult Result
        {
            get => this._mResult;
            // Only code inside this class, including its other partial parts, can assign Result;
            // everything else can only read it.
            private set 
            {
                this._mResult = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Result)));
            }
        }

        /// <summary>
        /// 内容摘要
        /// </summary>
        public string Abstract
        {
            get => this._mAbstract;
            set
            {
                // The notification is raised even when the new text equals the old one.
                this._mAbstract = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Abstract)));
            }
        }


        /// <summary>
        /// 内容
        /// </summary>
        public string Context
        {
            get => this._mContext;
            set
            {
                this._mContext = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Context)));
            }
        }
    }
}
