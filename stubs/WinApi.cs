// Replacement for the maker's Win32 helper library (Talvino.Common), which can't be had here.
// Only the members this program calls, doing their work through user32.
using System;
using System.Runtime.InteropServices;

namespace Talvino.Common
{
    /// <summary>
    /// Win32 API ヘルパー
    /// </summary>
    public static class WinApi
    {
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_TOOLWINDOW = 0x00000080;
        private const int WS_EX_APPWINDOW = 0x00040000;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// タスクバーに表示しない（ツールウィンドウにする）
        /// </summary>
        /// <param name="hWnd"></param>
        public static void HideTaskbarIcon(IntPtr hWnd)
        {
            int nStyle = GetWindowLong(hWnd, GWL_EXSTYLE);
            SetWindowLong(hWnd, GWL_EXSTYLE, (nStyle | WS_EX_TOOLWINDOW) & ~WS_EX_APPWINDOW);
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// WM_COPYDATA の受け渡し構造体（Win32 と同じ並び）
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            private IntPtr dwData;
            private uint cbData;
            private IntPtr lpData;

            public void SetDwData(IntPtr dwData) { this.dwData = dwData; }
            public IntPtr GetDwData() { return dwData; }
            public void SetLpData(IntPtr lpData) { this.lpData = lpData; }
            public IntPtr GetLpData() { return lpData; }
            public void SetCbData(uint cbData) { this.cbData = cbData; }
        }

        public static class NativeMethods
        {
            [DllImport("user32.dll")]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);

            [DllImport("user32.dll")]
            public static extern int IsWindowVisible(IntPtr hWnd);

            [DllImport("user32.dll")]
            public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);
        }
    }
}
