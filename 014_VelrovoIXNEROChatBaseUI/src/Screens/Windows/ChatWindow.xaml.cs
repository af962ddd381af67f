/*
 * Hosts a chat view model in a WPF window and lets it flash the window's caption and taskbar
 * button through the Win32 FlashWindowEx call. The constructor gives the view model this window,
 * the message text box and the window's Close method. A flag allows one flash per activation:
 * Flash sets it and OnActivated clears it. When the window unloads, a view model that implements
 * IViewModelUnload is told to unload.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.ViewModels;
using Velrovo.IXNERO.ChatBase.UI.Abstractions.Infrastructure;


namespace Velrovo.IXNERO.ChatBase.UI.Screens.Windows
{
    public partial class ChatWindow : Window
    {
        //表示済みかどうかのフラグ
        private bool _isSignaled = false;

        public ChatWindow(IChatWindowViewModel viewModel)
        {
            // Checking for null before assigning DataContext means bindings never start against a
            // missing view model.
            ViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            DataContext = viewModel;
            // The view model is assigned before InitializeComponent so that bindings created from
            // XAML find their data context at once.
            InitializeComponent();

            ViewModel.AssociatedWindow = this;
            // This must come after InitializeComponent, because InputCtrl is only created there.
            ViewModel.ChatTextBoxControlInstance = InputCtrl.TextBoxMessage;
            // Passing the Close method as a delegate lets the view model close the window.
            ViewModel.CloseWindowAction = Close;

            Unloaded += OnUnloaded;
        }

        public IChatWindowViewModel ViewModel { get; }

        protected override void OnActivated(EventArgs e)
        {
            // Clearing the flag on activation means the window can flash again the next time a
            // flash is requested.
            _isSignaled = false;
            base.OnActivated(e);
        }

        /// <summary>
        /// ウィンドウをフラッシュさせるメソッド
        /// </summary>
        public void Flash()
        {
            // Repeated calls do nothing until the window is activated again, so a burst of calls
            // produces a single flash.
            if (_isSignaled) return;// 表示済みの場合はフラッシュせずにリターンする
            _isSignaled = true; // 表示済みと設定

            WindowInteropHelper helper = new(this);

            //ウィンドウをフラッシュさせる
            FLASHWINFO info = new();
            // FlashWindowEx reads cbSize to check the structure, so it gets the unmanaged size
            // from Marshal.SizeOf.
            info.cbSize = Convert.ToUInt32(Marshal.SizeOf(typeof(FLASHWINFO)));
            info.hwnd = helper.Handle;
            // The flags combine to 1 | 2 | 4 = 7, which sets caption, taskbar and timer flashing
            // together.
            info.dwFlags = (int)FLASHWINFOFLAGS.FLASHW_CAPTION | (int)FLASHWINFOFLAGS.FLASHW_TRAY | (int)FLASHWINFOFLAGS.FLASHW_TIMER;
            info.uCount = 3;
            info.dwTimeout = 0;
            // The return value is ignored.
            NativeMethods.FlashWindowEx(ref info);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // View models that do not implement IViewModelUnload are left untouched.
            if (ViewModel is IViewModelUnload clearable)
            {
                clearable.Unload();
            }
        }


        /// <summary>
        /// フラッシュ ウィンドウに渡される FLASHWINFO 構造体の情報を格納する
        /// </summary>
        struct FLASHWINFO
        {
            /// <summary>構造体のサイズ</summary>
            [MarshalAs(UnmanagedType.U4)]
            public uint cbSize;
            /// <summary>フラッシュまたは変更される対象ウィンドウのハンドル</summary>
            [MarshalAs(UnmanagedType.SysInt)]
            public IntPtr hwnd;
            /// <summary>フラッシュ ステータス</summary>
            [MarshalAs(UnmanagedType.I4)]
            public int dwFlags;
            /// <summary>移行終了までにフラッシュする回数</summary>
            [MarshalAs(UnmanagedType.U4)]
            public uint uCount;
            /// <summary>ウィンドウが点滅するレート(ミリ秒)</summary>
            [MarshalAs(UnmanagedType.I4)]
            public int dwTimeout;
        }


        /// <summary>
        /// フラッシュステータス
        /// </summary>
        [FlagsAttribute()]
        enum FLASHWINFOFLAGS
        {
            /// <summary>
            /// フラッシュ ウィンドウ行為を中止
            /// </summary>
            FLASHW_STOP = 0,
            /// <summary>
            /// 指定したウィンドウの見出しをフラッシュさせる
            /// </summary>
            FLASHW_CAPTION = 1,
            /// <summary>
            /// 指定したウィンドウのタスクバーボタンをフラッシュさせる
            /// </summary>
            FLASHW_TRAY = 2,
            /// <summary>
            /// 指定したウィンドウの見出しとタスクバーボタンをフラッシュさせる
            /// </summary>
            FLASHW_ALL = FLASHW_CAPTION | FLASHW_TRAY,
            /// <summary>
            /// ウィンドウを停止するか FLASHW_STOP を指定するまでウィンドウをフラッシュさせる
            /// </summary>
            FLASHW_TIMER = 4,
            /// <summary>
            /// フォアグランドに戻るのではなく指定されたカウントだけウィンドウをフラッシュさせる
            /// </summary>
            FLASHW_TIMERNOFG = 12
        }

        static class NativeMethods
        {
            /// <summary>
            /// ウィンドウをフラッシュさせる
            /// </summary>
            /// <param name="pfwi">フラッシュ ウィンドウに渡される FLASHWINFO 構造体の情報</param>
            /// <returns>フラッシュより前にウィンドウがアクティブならば０以外 フラッシュより前にウィンドウがアクティブでないならば０</returns>
            [DllImport("user32.dll")]
            public static extern int FlashWindowEx(ref FLASHWINFO pfwi);
        }
    }
}
