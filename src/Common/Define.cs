using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace Common
{
    /// <summary>
    /// 调试信息输出方式
    /// </summary>
    public enum DebugInfoMethod
    {
        MessageBox,
        WriteLine
    }

    /// <summary>
    /// 鼠标钩取方式
    /// </summary>
    public enum HookType
    {
        /// <summary>
        /// Numbers are the idHook values passed to SetWindowsHookEx and must not be renumbered.
        /// </summary>
        WH_JOURNALRECORD = 0,
        WH_JOURNALPLAYBACK = 1,
        WH_KEYBOARD = 2,
        WH_GETMESSAGE = 3,
        WH_CALLWNDPROC = 4,
        WH_CBT = 5,
        WH_SYSMSGFILTER = 6,
        WH_MOUSE = 7,
        WH_HARDWARE = 8,
        WH_DEBUG = 9,
        WH_SHELL = 10,
        WH_FOREGROUNDIDLE = 11,
        WH_CALLWNDPROCRET = 12,
        /// <summary>
        /// The low-level hooks (13 and 14) are global and run on the installing thread's message
        /// loop.
        /// </summary>
        WH_KEYBOARD_LL = 13,
        WH_MOUSE_LL = 14
    }

    /// <summary>
    /// No explicit values, so inserting a member shifts the numbers of all later ones.
    /// </summary>
    public enum CmdCode
    {
        About,

        CreateOpening,

        OpeningLinkage,

        Detect,

        CreateVerticalPipe
    }

    public enum CmdStage
    {
        None,

        Start,

        End
    }

    /// <summary>
    /// Composable predicate: each combinator returns a new specification rather than changing this
    /// one.
    /// </summary>
    public interface ISpecification<T>
    {
        bool IsSatisfiedBy(T candidate);

        ISpecification<T> And(ISpecification<T> other);

        ISpecification<T> AndNot(ISpecification<T> other);

        ISpecification<T> Or(ISpecification<T> other);

        ISpecification<T> OrNot(ISpecification<T> other);

        ISpecification<T> Not();
    }

    /// <summary>
    /// Validate returns errors keyed by property name; an empty dictionary means the instance is
    /// valid.
    /// </summary>
    public interface IValidator<in T> : INotifyDataErrorInfo
    {
        IDictionary<string, string> Validate(T instance);

        IList<string> GetAllErrors();
    }

    public interface IXmlSerialize
    {
        /// <summary>
        /// Kept out of the XML so the saved file does not record its own location.
        /// </summary>
        [XmlIgnore]
        string FilePath { get; set; }
    }

    #region unmanaged

    /// <summary>
    /// 鼠标钩取信息结构体
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MouseHookStruct
    {
        /// <summary>
        /// 点坐标
        /// </summary>
        public POINT pt;

        /// <summary>
        /// 窗口句柄
        /// </summary>
        public IntPtr hwnd;

        /// <summary>
        /// 碰撞测试代码
        /// </summary>
        public int wHitTestCode;

        /// <summary>
        /// 附加信息
        /// </summary>
        public int dwExtraInfo;
    }

    /// <summary>
    /// RedrawWindow flags; single bits that are combined with bitwise OR, e.g. RDW_INVALIDATE |
    /// RDW_UPDATENOW = 0x0101.
    /// </summary>
    public enum RDW
    {
        RDW_INVALIDATE = 0x0001,
        RDW_INTERNALPAINT = 0x0002,
        RDW_ERASE = 0x0004,
        RDW_VALIDATE = 0x0008,
        RDW_NOINTERNALPAINT = 0x0010,
        RDW_NOERASE = 0x0020,
        RDW_NOCHILDREN = 0x0040,
        RDW_ALLCHILDREN = 0x0080,
        RDW_UPDATENOW = 0x0100,
        RDW_ERASENOW = 0x0200,
        RDW_FRAME = 0x0400,
        RDW_NOFRAME = 0x0800
    }

    /// <summary>
    /// Layout must match the Win32 WINDOWPLACEMENT; length has to be set to the struct size before
    /// the API call.
    /// </summary>
    public struct WINDOWPLACEMENT
    {
        public int length;
        public int flags;
        public int showCmd;
        public POINT ptMinPosition;
        public POINT ptMaxPosition;
        public RECT rcNormalPosition;
    }

    [Flags]
    public enum WindowExStyleFlags
    {
        /// <summary>
        /// The window accepts drag-drop files.
        /// </summary>
        ACCEPTFILES = 0x00000010,

        /// <summary>
        /// Forces a top-level window onto the taskbar when the window is visible.
        /// </summary>
        APPWINDOW = 0x00040000,

        /// <summary>
        /// The window has a border with a sunken edge.
        /// </summary>
        CLIENTEDGE = 0x00000200,

        /// <summary>
        /// Paints all descendants of a window in bottom-to-top painting order using double-buffering.
        /// This cannot be used if the window has a class style of either CS_OWNDC or CS_CLASSDC.
        /// </summary>
        COMPOSITED = 0x02000000,

        /// <summary>
        /// Extended style bit for the title-bar help button.
        /// </summary>
        CONTEXTHELP = 0x00000400,

        /// <summary>
        /// The window itself contains child windows that should take part in dialog box navigation.
        /// </summary>
        CONTROLPARENT = 0x00010000,

        /// <summary>
        /// The window has a double border.
        /// </summary>
        DLGMODALFRAME = 0x00000001,

        /// <summary>
        /// The window is a layered window.
        /// </summary>
        LAYERED = 0x00080000,

        /// <summary>
        /// Mirrors the window layout right to left.
        /// </summary>
        LAYOUTRTL = 0x00400000,

        /// <summary>
        /// The window has generic "left-aligned" properties.  This is not valid if combined with WS.EX_RIGHT (qv.).
        /// </summary>
        LEFT = 0x00000000,

        LEFTSCROLLBAR = 0x00004000,

        /// <summary>
        /// Zero-valued defaults (LEFT, LTRREADING, RIGHTSCROLLBAR) cannot be tested with HasFlag,
        /// because any value contains 0.
        /// </summary>
        LTRREADING = 0x00000000,

        MDICHILD = 0x00000040,

        NOACTIVATE = 0x08000000,

        NOINHERITLAYOUT = 0x00100000,

        /// <summary>
        /// The child window created with this style does not send the WM.PARENTNOTIFY message to its parent window.
        /// </summary>
        NOPARENTNOTIFY = 0x00000004,

        /// <summary>
        /// The window is an overlapped window.
        /// </summary>
        OVERLAPPEDWINDOW = 0x00000300,

        /// <summary>
        /// The window is palette window, which is a modeless dialog box that presents an array of commands.
        /// </summary>
        PALETTEWINDOW = 0x00000188,

        /// <summary>
        /// The window has "right-aligned" properties, which depends on the window class.
        /// </summary>
        RIGHT = 0x00001000,

        RIGHTSCROLLBAR = 0x00000000,

        RTLREADING = 0x00002000,

        /// <summary>
        /// The window has a three-dimensional border style intended to be used for items that do not accept user input.
        /// </summary>
        STATICEDGE = 0x00020000,

        /// <summary>
        /// The window is intended to be used as a floating toolbar.  A tool window has a title bar that is shorter than a normal title bar, 
        /// and the window title is drawn using a smaller font.  A tool window does not appear in the taskbar or in the dialog that appears 
        /// when the user presses ALT+TAB.  If a tool window has a system menu, its icon is not displayed on the title bar.
        /// However, you can display the system menu by right-clicking or by typing ALT+SPACE.
        /// </summary>
        TOOLWINDOW = 0x00000080,

        /// <summary>
        /// The window should be placed above all non-topmost windows and should stay above them, even when the window is deactivated.
        /// To add or remove this style, use the SetWindowPos function.
        /// </summary>
        TOPMOST = 0x00000008,

        /// <summary>
        /// The window is a child window, and should not receive paint events unless all other siblings have already been painted.
        /// </summary>
        TRANSPARENT = 0x00000020,

        /// <summary>
        /// The window has a border with a raised edge.
        /// </summary>
        WINDOWEDGE = 0x00000100
    }

    /// <summary>
    /// Window styles for CreateWindow.  These are used in the dwStyle
    /// parameter.
    /// </summary>
    [Flags]
    public enum WindowStyleFlags
    {
        /// <summary>
        /// The window is an overlapped window, with a title bar and a border.
        /// </summary>
        OVERLAPPED = 0x00000000,

        /// <summary>
        /// The window is a pop-up window.  This style cannot be used with the WS.CHILD style.
        /// </summary>
        POPUP = unchecked((int)0x80000000),

        /// <summary>
        /// The window is a child window.  A window with this style cannot have a menu bar.
        /// </summary>
        CHILD = 0x40000000,

        /// <summary>
        /// The window is initially minimized.
        /// </summary>
        MINIMIZE = 0x20000000,

        /// <summary>
        /// The window is initially visible.  This can be turned on and off
        /// by called ShowWindow or SetWindowPos with SWP.SHOWWINDOW or SWP.HIDEWINDOW.
        /// </summary>
        VISIBLE = 0x10000000,

        /// <summary>
        /// The window is initially disabled.  A disabled window cannot receive input from the user.  To change this after a window has been 
        /// created, use the EnableWindow function.
        /// </summary>
        DISABLED = 0x08000000,

        /// <summary>
        /// Clips child windows relative to each other;  that is, when a particular child window receives a WM_PAINT message, the WS_CLIPSIBLINGS 
        /// style clips all other overlapping child windows out of the region of the child window to be updated.
        /// 
        /// If WS_CLIPSIBLINGS is not specified and child windows overlap, it is possible, when drawing within the client area of a child window, to 
        /// draw within the client area of a neighboring child window.
        /// </summary>
        CLIPSIBLINGS = 0x04000000,

        /// <summary>
        /// Excludes the area occupied by child windows when drawing occurs within the parent window.  This style is used when creating the 
        /// parent window.
        /// </summary>
        CLIPCHILDREN = 0x02000000,

        /// <summary>
        /// The window is initially maximized.
        /// </summary>
        MAXIMIZE = 0x01000000,

        /// <summary>
        /// CAPTION is the OR of BORDER and DLGFRAME: 0x00800000 | 0x00400000 = 0x00C00000.
        /// </summary>
        BORDER = 0x00800000,

        DLGFRAME = 0x00400000,

        /// <summary>
        /// The window has a vertical scroll bar.
        /// </summary>
        VSCROLL = 0x00200000,

        /// <summary>
        /// The window has a horizontal scroll bar.
        /// </summary>
        HSCROLL = 0x00100000,

        /// <summary>
        /// The window has a window menu on its title bar.  The WS.CAPTION style must also be specified.
        /// </summary>
        SYSMENU = 0x00080000,

        /// <summary>
        /// The window has a sizing border.
        /// </summary>
        THICKFRAME = 0x00040000,

        /// <summary>
        /// GROUP and TABSTOP share bits with MINIMIZEBOX and MAXIMIZEBOX; which meaning applies
        /// depends on whether the window is a dialog control or has a caption.
        /// </summary>
        GROUP = 0x00020000,

        TABSTOP = 0x00010000,

        /// <summary>
        /// The window has a minimize button.  Cannot be combined with the WS.EX.CONTEXTHELP extended style.  The WS.SYSMENU style must also be specified.
        /// </summary>
        MINIMIZEBOX = 0x00020000,

        /// <summary>
        /// The window has a maximize button.  Cannot be combined with the WS.EX.CONTEXTHELP extended style.  The WS.SYSMENU style must also be specified.
        /// </summary>
        MAXIMIZEBOX = 0x00010000,

        CAPTION = BORDER | DLGFRAME,

        TILED = 0x00000000,

        /// <summary>
        /// The window is initially minimized.  Same as the WS.MINIMIZE style.
        /// </summary>
        ICONIC = 0x20000000,

        SIZEBOX = 0x00040000,

        /// <summary>
        /// Refers to the member declared below it; in C# an enum member may use a later one, so
        /// TILEDWINDOW = 0x00CF0000.
        /// </summary>
        TILEDWINDOW = OVERLAPPEDWINDOW,

        /// <summary>
        /// Equals OVERLAPPED | CAPTION | SYSMENU | THICKFRAME | MINIMIZEBOX | MAXIMIZEBOX =
        /// 0x00CF0000.
        /// </summary>
        OVERLAPPEDWINDOW = 0x00cf0000,

        /// <summary>
        /// POPUP | BORDER | SYSMENU = 0x80880000; unchecked because the top bit overflows int.
        /// </summary>
        POPUPWINDOW = unchecked((int)0x80880000),

        CHILDWINDOW = 0x40000000
    }

    #endregion unmanaged
}
