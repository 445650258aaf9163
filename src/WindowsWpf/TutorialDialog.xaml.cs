/*
 * A user control with two buttons. Each stores its caption and a command string in Tag, and a
 * click sends that string to MainWindow.CallFunc.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tutorial.WindowsWpf
{
    /// <summary>
    /// チュートリアルのメッセージダイアログ
    /// </summary>
    public partial class TutorialDialog : UserControl
    {
        public TutorialDialog()
        {
            InitializeComponent();
        }

        public void SetButton1(string strText, string strCommand)
        {
            SetButton(btn1, strText, strCommand);
        }

        public void SetButton2(string strText, string strCommand)
        {
            SetButton(btn2, strText, strCommand);
        }

        /// <summary>
        /// ボタンの文字とコマンドを設定する。文字が空なら非表示
        /// </summary>
        private static void SetButton(Button btn, string strText, string strCommand)
        {
            btn.Content = strText;
            btn.Tag = strCommand;
            // An empty or null caption collapses the button so it takes no layout space, though
            // its Tag is still set.
            btn.Visibility = string.IsNullOrEmpty(strText) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// ボタンのコマンドを本家へ送る
        /// </summary>
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.CallFunc((string)((Button)sender).Tag);
        }
    }
}
