/*
 * Shows the tutorial list and drives scripts from it. On load the list is shown twice, first from
 * local data and then after merging the Web list, which is then saved. Start and Stop buttons pass
 * their item ID through Button.Tag to Core, which decides what changes. This window then calls
 * MainWindow to start or stop the script and saves the list. Closing the window ends the
 * application.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Tutorial.Tutorial;

namespace Tutorial.WindowsWpf
{
    /// <summary>
    /// チュートリアル一覧ウィンドウ
    /// </summary>
    public partial class TaskList : Window
    {
        /// <summary>
        /// タスク一覧
        /// </summary>
        public List<Item> itemList = new List<Item>();

        public TaskList()
        {
            InitializeComponent();
            // XAML のルート要素に書くと生成コードの Tutorial.* が名前空間 Tutorial.Tutorial と衝突するため、ここで登録する
            Loaded += Window_Loaded;
            Closed += Window_Closed;
        }

        /// <summary>
        /// 一覧取得（ローカル、Web の順）
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The ?? keeps itemList non-null when there is no local data, so the merge and the
            // button handlers can use it.
            itemList = await Core.GetItemsLocalAsync() ?? new List<Item>();
            listTask.ItemsSource = itemList;

            // ItemsSource is set again because the merge can return a different list object.
            itemList = await Core.GetItemsWebAsync(itemList);
            listTask.ItemsSource = itemList;
            Core.SaveTaskListAsync(itemList);
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            // Shuts the application down explicitly, whatever other windows exist.
            Application.Current.Shutdown();
        }

        private void ToggleExpand_Click(object sender, RoutedEventArgs e)
        {
            // Saves the whole list on each toggle click.
            Core.SetDataToIsolatedFile(itemList);
        }

        /// <summary>
        /// スタートボタンクリック
        /// </summary>
        private async void BtnStart_Click(object sender, RoutedEventArgs e)
        {
            string strID = (string)((Button)sender).Tag;
            // Read before BtnStartClick, which can change statuses, so the item that was running
            // is still known if it must be stopped.
            Item itemRunning = itemList.Find(it => it.Status == (int)MainWindow.TASKSTATUS.DOING);
            bool bStop = false;
            Item item = Core.BtnStartClick(ref itemList, strID, ref bStop);
            if (item == null)
            {
                return;
            }
            if (bStop)
            {
                MainWindow.ScriptStop(itemRunning.Target);
            }

            // A null path or a missing file returns without marking the item DOING.
            string strPath = await Core.PrepareScriptFileAsync(item);
            if (strPath == null || !File.Exists(strPath))
            {
                return;
            }
            // The status becomes DOING, and the list is saved, only when ScriptStart reports
            // success.
            if (MainWindow.ScriptStart(item.Target, strPath))
            {
                item.Status = (int)MainWindow.TASKSTATUS.DOING;
                Core.SetDataToIsolatedFile(itemList);
            }
        }

        /// <summary>
        /// ストップボタンクリック
        /// </summary>
        private void BtnStop_Click(object sender, RoutedEventArgs e)
        {
            bool bStop = false;
            Item item = Core.BtnStopClick(ref itemList, (string)((Button)sender).Tag, ref bStop);
            if (bStop)
            {
                MainWindow.ScriptStop(item.Target);
                Core.SetDataToIsolatedFile(itemList);
            }
        }
    }
}
