/*
 * Runs the WPF application from its own STAThread Main, which builds the App, loads its XAML and
 * enters the message loop. At startup the command line is parsed first, then a MainWindow gets a
 * native window handle without ever being shown.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Tutorial.Tutorial;

namespace Tutorial
{
    /// <summary>
    /// アプリケーション
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// エントリポイント
        /// </summary>
        [STAThread]
        public static void Main()
        {
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }

        /// <summary>
        /// 起動時：引数解析後、WM_COPYDATA 受信用の MainWindow を表示せずにハンドルだけ作る
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Core.ParseCommandLine();
            WindowsWpf.MainWindow w = new WindowsWpf.MainWindow();
            new WindowInteropHelper(w).EnsureHandle();
        }
    }
}
