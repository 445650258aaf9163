/*
 * Holds one tutorial entry and builds lists of them. Title, Detail and Target come from a
 * task-list JSON array, while NowStep, Status, Done and IsExpand come from a separate status array
 * matched by ID. Only Status, Done and IsExpand raise PropertyChanged, so bound views refresh just
 * for those. MergeItemList then folds a second list into the first by ID and keeps the first
 * list's progress fields.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.ComponentModel;

namespace Tutorial.Tutorial
{
    /// <summary>
    /// チュートリアル一覧の項目
    /// </summary>
    public class Item : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// ID
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// タイトル
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 説明
        /// </summary>
        public string Detail { get; set; }

        /// <summary>
        /// 実行先の本家ウィンドウ（Core.Targets）
        /// </summary>
        public int Target { get; set; }

        /// <summary>
        /// 現在のステップ
        /// </summary>
        public int NowStep { get; set; }

        private int nStatus;
        /// <summary>
        /// ステータス（MainWindow.TASKSTATUS）
        /// </summary>
        public int Status
        {
            get { return nStatus; }
            set { nStatus = value; OnPropertyChanged("Status"); }
        }

        private bool bDone;
        /// <summary>
        /// 完了
        /// </summary>
        public bool Done
        {
            get { return bDone; }
            set { bDone = value; OnPropertyChanged("Done"); }
        }

        private bool bIsExpand;
        /// <summary>
        /// 展開
        /// </summary>
        public bool IsExpand
        {
            get { return bIsExpand; }
            set { bIsExpand = value; OnPropertyChanged("IsExpand"); }
        }

        /// <summary>
        /// With no subscriber the null-conditional call does nothing.
        /// </summary>
        private void OnPropertyChanged(string strName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(strName));
        }

        /// <summary>
        /// タスク一覧(JSON)に保存済みのステータスを反映する
        /// </summary>
        /// <param name="jsonList">タスク一覧の配列、なしは null</param>
        /// <param name="jsonStatus">ステータスの配列、なしは null</param>
        public static List<Item> MergeItemStatus(dynamic jsonList, dynamic jsonStatus)
        {
            List<Item> itemList = new List<Item>();
            // A null task list gives an empty list even when statuses exist, while a null status
            // array still lets items be built with default progress.
            if (jsonList == null)
            {
                return itemList;
            }

            // Per ItemStatusTests, ParseJson gives null for none, empty or any bad element, so one
            // bad status entry drops every stored status, not just that one.
            List<ItemStatus> statusList = ItemStatus.ParseJson(jsonStatus);
            // Each element must be a JObject, because any other element makes the cast in foreach
            // throw.
            foreach (JObject json in jsonList)
            {
                Item item = new Item();
                item.ID = (string)json["ID"];
                item.Title = (string)json["Title"];
                item.Detail = (string)json["Detail"];
                // A missing or null Target becomes 0.
                item.Target = (int?)json["Target"] ?? 0;

                // If the status array has duplicate IDs, Find takes the first match.
                ItemStatus status = statusList?.Find(s => s.ID == item.ID);
                if (status != null)
                {
                    item.NowStep = status.NowStep;
                    item.Status = status.Status;
                    item.Done = status.Done;
                    item.IsExpand = status.IsExpand;
                }
                itemList.Add(item);
            }
            return itemList;
        }

        /// <summary>
        /// ローカルの一覧に Web の一覧をマージする
        /// </summary>
        /// <param name="itemList">ローカルの一覧</param>
        /// <param name="itemList2">Web の一覧</param>
        public static List<Item> MergeItemList(List<Item> itemList, List<Item> itemList2)
        {
            // These early returns hand back the caller's own list rather than a copy: null local
            // returns the Web list, and a null or empty Web list returns the local list.
            if (itemList == null)
            {
                return itemList2;
            }
            if (itemList2 == null || itemList2.Count == 0)
            {
                return itemList;
            }

            // The list is new, but its Item objects are shared, so items matched below are changed
            // in place and the caller's local list sees the Web titles too.
            List<Item> itemListNew = new List<Item>(itemList);
            foreach (Item item2 in itemList2)
            {
                Item item = itemListNew.Find(it => it.ID == item2.ID);
                if (item == null)
                {
                    // New IDs go after all local items in Web order, and local items missing from
                    // the Web stay. For example, local a, c plus Web a, b gives a, c, b.
                    itemListNew.Add(item2);
                }
                else
                {
                    // Only the descriptive fields come from the Web; NowStep, Status, Done and
                    // IsExpand keep their local values.
                    item.Title = item2.Title;
                    item.Detail = item2.Detail;
                    item.Target = item2.Target;
                }
            }
            return itemListNew;
        }
    }
}
