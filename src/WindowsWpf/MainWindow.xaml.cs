/*
 * Hosts a hidden window that passes tutorial commands between external target windows and an
 * overlay TutorialWindow1, using WM_COPYDATA in both directions. OnSourceInitialized hooks
 * WndProc, which routes each incoming WM_COPYDATA to OnCopyData. OnCopyData unpacks a command code
 * and a binary payload, then shows or hides dialogs, rectangles, arrows, WPF content or images on
 * a single lazily created overlay. ScriptStart, ScriptStop and CallFunc send strings or bare
 * commands back out. The static fields are shared state: wih provides the sender handle for
 * outgoing messages, wTutorial is the one overlay instance, and taskList receives the finish
 * notification.
 */
using System;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using Talvino.Common;
using Newtonsoft.Json;
using Tutorial.Properties;
using System.Windows;
using Tutorial.WindowsWpf;
using Tutorial.Tutorial;
using System.Collections.Generic;
using static Tutorial.Tutorial.Core;
using static Talvino.Common.WinApi.NativeMethods;

namespace Tutorial.WindowsWpf
{
    public partial class MainWindow
    {
        /// <summary>
        /// IntPtr取得用
        /// </summary>
        private static WindowInteropHelper wih;
        /// <summary>
        /// チュートリアルウィンドウ
        /// </summary>
        private static TutorialWindow1 wTutorial = null;

        /// <summary>
        /// タスクリスト
        /// </summary>
        public static TaskList taskList;

        /// <summary>
        /// タスクの状態
        /// </summary>
        public enum TASKSTATUS
        {
            NOTRUN,
            DOING
        }

        //http://msdn.microsoft.com/ja-jp/library/dd375731.aspx 
        private const int WM_DESTROY = 0x0002;
        private const int WM_GETTEXT = 0x000D;
        private const int WM_CLOSE = 0x0010;
        private const int WM_ACTIVATEAPP = 0x001C;
        private const int WM_GETMINMAXINFO = 0x0024;
        private const int WM_WINDOWPOSCHANGING = 0x0046;
        private const int WM_WINDOWPOSCHANGED = 0x0047;
        /// <summary>
        /// WM_COPYDATA is the only message this window acts on; the other constants appear only as
        /// no-op cases in WndProc.
        /// </summary>
        private const int WM_COPYDATA = 0x004A;
        private const int WM_GETICON = 0x007F;
        private const int WM_NCDESTROY = 0x0082;
        private const int WM_NCACTIVATE = 0x0086;
        private const int WM_COMMAND = 0x0111;
        private const int WM_SYSCOMMAND = 0x0112;
        private const int CB_GETCOMBOBOXINFO = 0x0164;
        private const int WM_DEVICECHANGE = 0x0219;
        private const int WM_IME_SETCONTEXT = 0x0281;
        private const int WM_IME_NOTIFY = 0x0282;

        public MainWindow()
        {
            // The helper is created before the native handle exists. Its Handle is read only after
            // source initialization, so the static senders below depend on this window having
            // reached OnSourceInitialized.
            wih = new WindowInteropHelper(this);
            InitializeComponent();
        }

        /// <summary>
        ///     ウィンドウソース初期化時の処理
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // The base call comes first so that the HWND exists before its handle is used for the
            // taskbar change and the hook.
            base.OnSourceInitialized(e);
            // 自分自身をタスクバーに表示しない
            WinApi.HideTaskbarIcon(MainWindow.wih.Handle);

            HwndSource hwndSource = HwndSource.FromHwnd(MainWindow.wih.Handle);
            // From here on, every message to this window also passes through WndProc.
            hwndSource.AddHook(new HwndSourceHook(this.WndProc));

            // 一覧ウィンドウ
            taskList = new TaskList();
            // This instance is read by the Finished command in OnCopyData, so it must exist before
            // any script reports completion.
            taskList.Show();
        }

        /// <summary>
        /// ウィンドウプロシージャ
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // WndProc always returns zero and never sets handled, so every message, WM_COPYDATA
            // included, still reaches default processing.
            IntPtr hr = IntPtr.Zero;
            try
            {
                switch (msg)
                {
                    // These cases behave the same as the default case. Any exception from
                    // OnCopyData is swallowed by the catch below.
                    case WM_DEVICECHANGE:
                    case WM_SYSCOMMAND:
                    case WM_IME_SETCONTEXT:
                    case WM_IME_NOTIFY:
                    case WM_GETICON:
                    case WM_GETTEXT:
                    case WM_WINDOWPOSCHANGING:
                    case WM_WINDOWPOSCHANGED:
                    case WM_DESTROY:
                    case WM_COMMAND:
                    case WM_ACTIVATEAPP:
                    case WM_GETMINMAXINFO:
                    case CB_GETCOMBOBOXINFO:
                        break;
                    case WM_COPYDATA:
                        // ウィンドウ間のデータ転送
                        OnCopyData(wParam, lParam);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }
            return hr;
        }

        /// <summary>
        /// ウィンドウPOS変更用
        /// </summary>
        /// <param name="hWnd"></param>
        private void ShowTutorial(IntPtr hWnd)
        {
            // This does nothing until one of the Show methods has created the overlay.
            if (wTutorial == null)
            {
                return;
            }

            // オーナウィンドウ設定
            WindowInteropHelper wih = new WindowInteropHelper(wTutorial);
            // Making the sender window the owner keeps the overlay above it. CallFunc later reads
            // this owner to decide where to send commands.
            wih.Owner = hWnd;

            // POS調整
            Talvino.Common.WinApi.RECT rect = new Talvino.Common.WinApi.RECT();
            // GetWindowRect returns physical pixels, while WPF positions are in device-independent
            // units, so the coordinates are divided by the device transform. For example, at 150%
            // scaling M11 is 1.5, and a left edge of 300 px becomes 200.
            GetWindowRect(hWnd, ref rect);
            System.Windows.Media.Matrix matrix = PresentationSource.FromVisual(this).CompositionTarget.TransformToDevice;
            double dScaleX = matrix.M11;
            double dScaleY = matrix.M22;
            double top = rect.top / dScaleY;
            double left = rect.left / dScaleX;

            wTutorial.Top = top;
            wTutorial.Left = left;
            wTutorial.Show();

            // The same scale factors are passed on so the overlay can position its child elements.
            wTutorial.MoveElement(dScaleX, dScaleY);
        }

        /// <summary>
        /// ウィンドウ表示（ダイアログ）
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="td"></param>
        private void ShowTutorialDialog(IntPtr hWnd, TutorialWindow1.TutorialDialogParam td)
        {
            if (wTutorial == null)
            {
                // Only one overlay is ever created and then reused, so each Add call adds to what
                // earlier commands placed on it.
                wTutorial = new TutorialWindow1();
            }

            if (wTutorial == null)
            {
                return;
            }

            wTutorial.AddDialog(td);

            ShowTutorial(hWnd);
        }

        private static void HideTutorialDialog()
        {
            // Hiding the dialog is tolerated before any overlay exists; the other Hide methods
            // have no such check.
            if (wTutorial != null)
            {
                wTutorial.HideTutorialDialog();
            }
        }

        private void ShowTutorialRect(IntPtr hWnd, TutorialWindow1.TutorialRectParam tr)
        {
            if (wTutorial == null)
            {
                wTutorial = new TutorialWindow1();
            }

            if (wTutorial == null)
            {
                return;
            }

            wTutorial.AddRect(tr);

            ShowTutorial(hWnd);
        }

        private static void HideTutorialRect(TutorialWindow1.TutorialCommonParam trh)
        {
            // This has no null check, so it expects an earlier show command to have created the
            // overlay. The same holds for the arrow, WPF and image hide methods.
            wTutorial.HideRect(trh);
        }

        private void ShowTutorialArrow(IntPtr hWnd, TutorialWindow1.TutorialArrowParam ta)
        {
            if (wTutorial == null)
            {
                wTutorial = new TutorialWindow1();
            }

            if (wTutorial == null)
            {
                return;
            }

            wTutorial.AddArrow(ta);
            ShowTutorial(hWnd);
        }

        private static void HideTutorialArrow(TutorialWindow1.TutorialCommonParam tah)
        {
            wTutorial.HideArrow(tah);
        }

        private void ShowTutorialWpf(IntPtr hWnd, TutorialWindow1.TutorialWpfParam tw)
        {
            if (wTutorial == null)
            {
                wTutorial = new TutorialWindow1();
            }

            if (wTutorial == null)
            {
                return;
            }

            wTutorial.AddWpf(tw);

            ShowTutorial(hWnd);
        }

        private static void HideTutorialWpf(TutorialWindow1.TutorialCommonParam twh)
        {
            wTutorial.HideWpf(twh);
        }

        private void ShowTutorialImage(IntPtr hWnd, TutorialWindow1.TutorialImageParam ti)
        {
            if (wTutorial == null)
            {
                wTutorial = new TutorialWindow1();
            }

            if (wTutorial == null)
            {
                return;
            }

            wTutorial.AddImage(ti);
            ShowTutorial(hWnd);
        }

        private static void HideTutorialImage(TutorialWindow1.TutorialCommonParam tih)
        {
            wTutorial.HideImage(tih);
        }

        /// <summary>
        /// スクリプト実行
        /// </summary>
        /// <param name="nTarget"></param>
        /// <param name="strScriptFileFullPath"></param>
        /// <returns></returns>
        public static bool ScriptStart(int nTarget, string strScriptFileFullPath)
        {
            // target探し
            IntPtr hWndTarget = GetHwnd(nTarget);

            // A missing target fails, and a Madori target also fails if its window is not visible.
            // A ThreeD target only needs to exist.
            if (hWndTarget == IntPtr.Zero || (nTarget == (int)Targets.Madori) && WinApi.NativeMethods.IsWindowVisible(hWndTarget) == 0)
            {
                string strErrorMessage;
                switch (nTarget)
                {
                    case (int)Targets.Madori:
                        strErrorMessage = Properties.Resources.StringTargetMadori;
                        break;
                    case (int)Targets.ThreeD:
                        strErrorMessage = Properties.Resources.StringTarget3D;
                        break;
                    // Only Madori and ThreeD have a message; any other target fails without
                    // telling the user.
                    default:
                        return false;
                }
                MessageBox.Show(strErrorMessage);
                return false;
            }

            WinApi.COPYDATASTRUCT lParam = default(WinApi.COPYDATASTRUCT);
            // dwData carries the command code and lpData carries the script path as a UTF-16
            // string.
            lParam.SetDwData((IntPtr)Command.Start); // スクリプト開始
            IntPtr hGlobal = Marshal.StringToHGlobalUni(strScriptFileFullPath);
            lParam.SetLpData(hGlobal);
            // The count includes the terminating null of two bytes: a 7-character path gives (7 +
            // 1) * 2 = 16 bytes.
            lParam.SetCbData((uint)((strScriptFileFullPath.Length + 1) * 2));
            WinApi.NativeMethods.SendMessage(hWndTarget, WM_COPYDATA, MainWindow.wih.Handle, ref lParam);
            // SendMessage returns only after the target has handled the message, so the buffer can
            // be freed here.
            Marshal.FreeHGlobal(hGlobal);
            return true;
        }

        public static void ScriptStop(int nTarget)
        {
            // target探し
            IntPtr hWndTarget = GetHwnd(nTarget);

            // With no target window, stopping does nothing and reports nothing.
            if (hWndTarget == IntPtr.Zero)
            {
                return;
            }

            WinApi.COPYDATASTRUCT lParam = default(WinApi.COPYDATASTRUCT);
            lParam.SetDwData((IntPtr)Command.Stop); // スクリプト停止
            lParam.SetLpData(IntPtr.Zero);
            // Stop has no payload; the command code alone is enough.
            lParam.SetCbData(0);
            WinApi.NativeMethods.SendMessage(hWndTarget, WM_COPYDATA, MainWindow.wih.Handle, ref lParam);
        }

        /// <summary>
        /// 送られてきたWM_COPYDATAメッセージを判別し、処理を行う。
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="lParam"></param>
        public void OnCopyData(IntPtr hwnd, IntPtr lParam)
        {
            // lParam points to the sender's COPYDATASTRUCT. Its dwData selects the case below, and
            // lpData points to the command's payload.
            WinApi.COPYDATASTRUCT lParam2 = (WinApi.COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(WinApi.COPYDATASTRUCT));
            // どのメッセージに対応するか
            int nMessage = (int)lParam2.GetDwData();
            IntPtr ct = lParam2.GetLpData();

            switch (nMessage)
            {
                // Dialog payload layout: six doubles (left, top, width, height, scaleX, scaleY),
                // then five int32 byte lengths, then the five strings back to back.
                case (int)Command.DialogShow:
                {
                    TutorialWindow1.TutorialDialogParam td = default(TutorialWindow1.TutorialDialogParam);
                    IntPtr ptr = ct;
                    {
                        double[] _tmpList = new double[6];
                        Marshal.Copy(ptr, _tmpList, 0, 6);
                        td.dLeft = _tmpList[0];
                        td.dTop = _tmpList[1];
                        td.dWidth = _tmpList[2];
                        td.dHeight = _tmpList[3];
                        td.dScaleX = _tmpList[4];
                        td.dScaleY = _tmpList[5];
                        // 6 * 8 = 48 bytes, so the five length fields sit at offsets 48 to 67.
                        ptr += 6 * 8; // double型変数分進める
                    }
                    int messageLength = Marshal.ReadInt32(ptr);
                    ptr += 4; // int型変数分進める

                    int button1TextLength = Marshal.ReadInt32(ptr);
                    ptr += 4; // int型変数分進める

                    int button1CommandLength = Marshal.ReadInt32(ptr);
                    ptr += 4; // int型変数分進める

                    int button2TextLength = Marshal.ReadInt32(ptr);
                    ptr += 4; // int型変数分進める

                    int button2CommandLength = Marshal.ReadInt32(ptr);
                    ptr += 4; // int型変数分進める

                    unsafe {
                        // The strings start at offset 68. Each length field is a byte count that
                        // includes the terminator: GetString reads length - 1 bytes, and the
                        // pointer then moves past the full length to reach the next string.
                        td.strMessageText = System.Text.Encoding.Unicode.GetString((byte*)ptr, messageLength - 1); // nullを含む分-1
                        ptr += messageLength; // 文字列分進める
                        td.strButton1Text = System.Text.Encoding.Unicode.GetString((byte*)ptr, button1TextLength - 1); // nullを含む分-1
                        ptr += button1TextLength; // 文字列分進める
                        td.strButton1Command = System.Text.Encoding.Unicode.GetString((byte*)ptr, button1CommandLength - 1); // nullを含む分-1
                        ptr += button1CommandLength; // 文字列分進める
                        td.strButton2Text = System.Text.Encoding.Unicode.GetString((byte*)ptr, button2TextLength - 1); // nullを含む分-1
                        ptr += button2TextLength; // 文字列分進める
                        td.strButton2Command = System.Text.Encoding.Unicode.GetString((byte*)ptr, button2CommandLength - 1); // nullを含む分-1
                        ptr += button2CommandLength; // 文字列分進める
                    }
                    // hwnd is the sender's handle, so the overlay is placed over and owned by the
                    // window that sent the command.
                    ShowTutorialDialog(hwnd, td);
                }
                break;
                case (int)Command.DialogHide:
                {
                    HideTutorialDialog();
                }
                break;
                case (int)Command.RectShow:
                {
                    // Rect and arrow payloads, and every hide payload, have fixed layouts and are
                    // marshaled straight into their structs.
                    TutorialWindow1.TutorialRectParam tr = (TutorialWindow1.TutorialRectParam)Marshal.PtrToStructure(ct, typeof(TutorialWindow1.TutorialRectParam));
                    ShowTutorialRect(hwnd, tr);
                }
                break;
                case (int)Command.RectHide:
                {
                    TutorialWindow1.TutorialCommonParam trh = (TutorialWindow1.TutorialCommonParam)Marshal.PtrToStructure(ct, typeof(TutorialWindow1.TutorialCommonParam));
                    HideTutorialRect(trh);
                }
                break;
                case (int)Command.ArrowShow:
                {
                    TutorialWindow1.TutorialArrowParam ta = (TutorialWindow1.TutorialArrowParam)Marshal.PtrToStructure(ct, typeof(TutorialWindow1.TutorialArrowParam));
                    ShowTutorialArrow(hwnd, ta);
                }
                break;
                case (int)Command.ArrowHide:
                {
                    TutorialWindow1.TutorialCommonParam tah = (TutorialWindow1.TutorialCommonParam)Marshal.PtrToStructure(ct, typeof(TutorialWindow1.TutorialCommonParam));
                    HideTutorialArrow(tah);
                }
                break;
                case (int)Command.WpfShow:
                {
                    // WPF payload layout: left and top (16 bytes), a 4-byte uID, scaleX and scaleY
                    // (16 bytes), and a 4-byte length. The file path therefore starts at offset
                    // 40.
                    TutorialWindow1.TutorialWpfParam tw = default(TutorialWindow1.TutorialWpfParam);
                    IntPtr ptr = ct;
                    {
                        double[] _tmpList = new double[2];
                        Marshal.Copy(ptr, _tmpList, 0, 2);
                        tw.dLeft = _tmpList[0];
                        tw.dTop = _tmpList[1];
                        ptr += 2 * 8; // double型変数分進める
                    }
                    // The id is read as a signed int32 and reinterpreted as uint, so the bit
                    // pattern is kept.
                    tw.uID = (uint)Marshal.ReadInt32(ptr);
                    ptr += 4; // uint型変数分進める
                    {
                        double[] _tmpList = new double[2];
                        Marshal.Copy(ptr, _tmpList, 0, 2);
                        tw.dScaleX = _tmpList[0];
                        tw.dScaleY = _tmpList[1];
                        ptr += 2 * 8; // double型変数分進める
                    }
                    int messageLength = Marshal.ReadInt32(ptr);
                    ptr += 4; // int型変数分進める

                    unsafe {
                        // The path length follows the same rule as the dialog strings: a byte
                        // count including the terminator.
                        tw.strFilePath = System.Text.Encoding.Unicode.GetString((byte*)ptr, messageLength - 1); // nullを含む分-1
                        ptr += messageLength; // 文字列分進める
                    }
                    ShowTutorialWpf(hwnd, tw);
                }
                break;
                case (int)Command.WpfHide:
                {
                    TutorialWindow1.TutorialCommonParam twh = (TutorialWindow1.TutorialCommonParam)Marshal.PtrToStructure(ct, typeof(TutorialWindow1.TutorialCommonParam));
                    HideTutorialWpf(twh);
                }
                break;
                case (int)Command.ImageShow:
                {
                    // Image payload layout: four doubles (32 bytes), a 4-byte uID, two scale
                    // doubles (16 bytes), and a 4-byte length. The file path therefore starts at
                    // offset 56.
                    TutorialWindow1.TutorialImageParam ti = default(TutorialWindow1.TutorialImageParam);
                    IntPtr ptr = ct;
                    {
                        double[] _tmpList = new double[4];
                        Marshal.Copy(ptr, _tmpList, 0, 4);
                        ti.dLeft = _tmpList[0];
                        ti.dTop = _tmpList[1];
                        ti.dWidth = _tmpList[2];
                        ti.dHeight = _tmpList[3];
                        ptr += 4 * 8; // double型変数分進める
                    }
                    ti.uID = (uint)Marshal.ReadInt32(ptr);
                    ptr += 4; // uint型変数分進める
                    {
                        double[] _tmpList = new double[2];
                        Marshal.Copy(ptr, _tmpList, 0, 2);
                        ti.dScaleX = _tmpList[0];
                        ti.dScaleY = _tmpList[1];
                        ptr += 2 * 8; // double型変数分進める
                    }
                    int messageLength = Marshal.ReadInt32(ptr);
                    ptr += 4; // int型変数分進める

                    unsafe {
                        ti.strFilePath = System.Text.Encoding.Unicode.GetString((byte*)ptr, messageLength - 1); // nullを含む分-1
                        ptr += messageLength; // 文字列分進める
                    }
                    ShowTutorialImage(hwnd, ti);
                }
                break;
                case (int)Command.ImageHide:
                {
                    TutorialWindow1.TutorialCommonParam tih = (TutorialWindow1.TutorialCommonParam)Marshal.PtrToStructure(ct, typeof(TutorialWindow1.TutorialCommonParam));
                    HideTutorialImage(tih);
                }
                break;

                case (int)Command.Finished:
                {
                    // The finish notification carries only an int result code, which is passed to
                    // EndTutorial together with the task list's items.
                    List<Item> itemList = MainWindow.taskList.itemList;
                    ScriptFinished scriptFinished = (ScriptFinished)Marshal.PtrToStructure(ct, typeof(ScriptFinished));
                    int ret = scriptFinished.nRet;
                    EndTutorial(ref itemList, ret);
                }
                break;

                default:
                    break;
            }

            return;
        }

        /// <summary>
        /// Marshaling layout of the Finished payload: a single int32 result code.
        /// </summary>
        public struct ScriptFinished
        {
            public int nRet;
        }

        /// <summary>
        /// 指定された関数を呼び出す
        /// </summary>
        /// <param name="strCommand"></param>
        public static void CallFunc(string strCommand)
        {
            // Commands go nowhere unless an overlay exists and a show command has set its owner.
            if (wTutorial == null)
            {
                return;
            }

            if (strCommand == null)
            {
                return;
            }

            WindowInteropHelper wih_inner = new WindowInteropHelper(wTutorial);
            // The owner is the window whose most recent show command positioned the overlay, so
            // commands return to that window.
            if (wih_inner.Owner == IntPtr.Zero)
            {
                return;
            }

            WinApi.COPYDATASTRUCT cp = default(WinApi.COPYDATASTRUCT);

            cp.SetDwData((IntPtr)Command.CallFunc); // javascript control Message
            IntPtr hGlobal = Marshal.StringToHGlobalUni(strCommand);
            cp.SetLpData(hGlobal);
            // This uses the same byte count as ScriptStart: characters plus the null terminator,
            // times two.
            cp.SetCbData((uint)((strCommand.Length + 1) * 2));

            // wParam identifies this hidden window as the sender, matching how the targets address
            // their own WM_COPYDATA messages to it.
            WinApi.NativeMethods.SendMessage(wih_inner.Owner, WM_COPYDATA, MainWindow.wih.Handle, ref cp);
            Marshal.FreeHGlobal(hGlobal);
        }
    }
}
