/*
 * Keeps the tutorial launcher's shared static state, filled in from command-line switches,
 * together with the operations that read it. The task list is built by reading a local JSON list
 * and the per-user status.json in isolated storage in parallel and merging them through Item. It
 * can then be merged again with a list fetched from the web service. The start, stop and end
 * handlers change item statuses in memory and write them back to status.json.
 * PrepareScriptFileAsync finds the script for one tutorial, downloading and unzipping it when
 * needed; calls made before ParseCommandLine see the built-in default paths and zero window
 * handles.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.IO.IsolatedStorage;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Newtonsoft.Json;
using Tutorial.WindowsWpf;

namespace Tutorial.Tutorial
{
    /// <summary>
    /// チュートリアルコアクラス
    /// </summary>
    public class Core
    {
        /// <summary>
        /// 共通データフォルダ
        /// </summary>
        private static string strCommonDataDir = @"C:\Program Files (x86)\3DAD2016\contents";
        /// <summary>
        /// 本家インストールフォルダ
        /// </summary>
        private static string strInstallFolder = @"C:\Program Files (x86)\3DAD2016";
        /// <summary>
        /// チュートリアルのサブフォルダ
        /// </summary>
        private static readonly string strTutorialSubFolder = @"\Tutorial\";
        /// <summary>
        /// TASKの種類：null：通常、HPなどのセルフチュートリアルコンテンツ
        /// </summary>
        private static string strMode = null;
        /// <summary>
        /// 間取りの本家ウィンドウハンドル
        /// </summary>
        private static IntPtr hWndMadori = IntPtr.Zero;
        /// <summary>
        /// 3Dの本家ウィンドウハンドル
        /// </summary>
        private static IntPtr hWnd3D = IntPtr.Zero;
        /// <summary>
        /// 起動時スクリプト
        /// </summary>
        private static string strInitialScript = null;

        /// <summary>
        /// Passed to GetHwnd as int: Madori and ThreeD select the stored window handles, while
        /// Menu, like any other number, yields IntPtr.Zero.
        /// </summary>
        public enum Targets
        {
            Menu = 0,
            Madori,
            ThreeD
        }
        public enum Command
        {
            Start = 20000,
            Stop = 20001,
            DialogShow = 20002,
            DialogHide = 20003,
            CallFunc = 20004,
            RectShow = 20005,
            RectHide = 20006,
            ArrowShow = 20007,
            ArrowHide = 20008,
            WpfShow = 20009,
            WpfHide = 20010,
            ImageShow = 20011,
            ImageHide = 20012,
            Quit = 21000,
            Finished = 21001
        }
        #region 引数解析
        /// <summary>
        /// 引数解析
        /// </summary>
        public static void ParseCommandLine()
        {
            // Starts empty so that, if GetCommandLineArgs throws NotSupportedException, the loop
            // runs zero times and every field keeps its default.
            string[] strCmd = new string[0];

            try
            {
                strCmd = Environment.GetCommandLineArgs();
            }
            catch (NotSupportedException)
            {
                // User32.dllが使用されていると例外がでる
            }

            // 最終引数取得
            int nCnt = strCmd.Length;

            // 最初の引数は捨てる
            for (int i = 1; i < nCnt; i++)
            {

                string strParam = strCmd[i];
                bool bFlag = false;
                // True only for the final argument, so ParseLast can tell when the whole command
                // line has been seen.
                bool bLast = ((i + 1) == nCnt);

                // 先頭の -, / 判定
                if ((strParam[0] == '-') || (strParam[0] == '/'))
                {
                    // フラグ有
                    bFlag = true;

                    // "-" は 1byte, "/" は 1byte とみなす
                    try
                    {
                        // Removes the one marker character; a lone "-" becomes an empty string,
                        // which ParseParamFlag then ignores.
                        strParam = strParam.Substring(1);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        continue;
                    }
                }
                // Unflagged arguments go to ParseParamNotFlag, which has no body, so only flagged
                // switches change any state.
                ParseParam(strParam, bFlag, bLast);
            }

        }

        /// <summary>
        /// 引数解析
        /// </summary>
        /// <param name="strParam">文字列</param>
        /// <param name="bFlag">フラグ有無(-/)</param>
        /// <param name="bLast">最終引数可否</param>
        protected static void ParseParam(string strParam, bool bFlag, bool bLast)
        {
            // Each argument is dispatched and then followed by ParseLast, so ParseLast runs once
            // per argument rather than once per command line.
            if (bFlag)
            {
                // 先頭文字の判定
                ParseParamFlag(strParam);
            }
            else
            {
                ParseParamNotFlag(strParam);
            }

            // 最終引数
            ParseLast(bLast);

            return;
        }
        /// <summary>
        /// 先頭キー付引数解析
        /// </summary>
        /// <param name="strParam">文字列</param>
        protected static void ParseParamFlag(string strParam)
        {

            // The key letter is compared upper-cased, so "-c" and "-C" are the same key.
            strParam = strParam.ToUpper();

            // 3文字目以降取得
            string strVal = null;
            try
            {
                // The value starts at the third character, so one separator is expected after the
                // key letter. For example, "-C:D:\Data" arrives here as "C:D:\DATA" and yields
                // "D:\DATA", because the upper-casing above applies to the value too. A
                // one-character switch throws here and is ignored, and a two-character one gives
                // an empty value.
                strVal = strParam.Substring(2);
            }
            catch (ArgumentOutOfRangeException)
            {
                return;
            }
            if (strVal == null)
            {
                return;
            }

            // Only the first character picks the field, and unknown letters are ignored. A later
            // switch with the same letter overwrites an earlier one.
            switch (strParam[0])
            {
                // 共通データフォルダ
                case 'C':
                    strCommonDataDir = strVal;
                    break;

                // TASKの種類：null：通常、HPなどのセルフチュートリアルコンテンツ
                case 'M':
                    strMode = strVal;
                    break;

                // インストールフォルダ
                case 'I':
                    strInstallFolder = strVal;
                    break;

                // 本家渡りのWindowsハンドル
                case 'H':
                    // The value must be a decimal integer; otherwise long.Parse throws, and
                    // nothing between here and ParseCommandLine catches it.
                    hWndMadori = (IntPtr)long.Parse(strVal);
                    break;
                case 'T':
                    hWnd3D = (IntPtr)long.Parse(strVal);
                    break;

                // init.js
                case 'S':
                    strInitialScript = strVal;
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// 非先頭キー付引数解析
        /// </summary>
        /// <param name="strParam">文字列</param>
        protected static void ParseParamNotFlag(string strParam)
        {
            // なし
        }
        /// <summary>
        /// 最終引数解析
        /// </summary>
        /// <param name="bLast">最終引数可否</param>
        protected static void ParseLast(bool bLast)
        {
        }
        #endregion

        /// <summary>
        /// チュートリアル一覧取得(ローカル)
        /// </summary>
        public static async Task<List<Item>> GetItemsLocalAsync()
        {
            // Stays null if anything below throws, so after the error message the caller gets null
            // rather than a partial list.
            List<Item> itemList = null;
            try
            {
                // タスク一覧取得
                dynamic jsonDataLocal = null;
                dynamic jsonStatus = null;
                // The list file and the status file are read at the same time on pool threads.
                // Each lambda sets its own captured variable, and WhenAll ensures both are set
                // before the merge reads them. A missing list file leaves jsonDataLocal null, and
                // a missing status file leaves jsonStatus null.
                Task tsk1 = Task.Run(async () =>
                {
                    string strFile = strCommonDataDir + strTutorialSubFolder + Properties.Resources.StringTaskListFileName;
                    jsonDataLocal = await ReadTaskListAsync(strFile);
                });
                Task tsk2 = Task.Run(async () =>
                {
                    jsonStatus = await GetDataFromIsolatedFile();
                });
                await Task.WhenAll(tsk1, tsk2);

                // タスク一覧作成
                itemList = Item.MergeItemStatus(jsonDataLocal, jsonStatus);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return itemList;
        }

        /// <summary>
        /// チュートリアル一覧取得(Web)
        /// </summary>
        /// <param name="itemList"></param>
        /// <returns></returns>
        public static async Task<List<Item>> GetItemsWebAsync(List<Item> itemList)
        {
            // If anything throws, the caller's list is returned unchanged, so the local list
            // survives a failed request or merge.
            List <Item> itemListNew = null;
            try
            {
                // タスク一覧取得
                dynamic jsonDataWeb = null;
                dynamic jsonStatus = null;
                Task tsk1 = Task.Run(async () =>
                {
                    jsonDataWeb = await DataService.GetDataFromServiceAsync(Properties.Resources.StringTaskListQuery).ConfigureAwait(false);
                });
                Task tsk2 = Task.Run(async () =>
                {
                    jsonStatus = await GetDataFromIsolatedFile();
                });
                await Task.WhenAll(tsk1, tsk2);

                // タスク一覧作成
                List<Item> itemList2 = Item.MergeItemStatus(jsonDataWeb, jsonStatus);
                // The web items, already paired with their saved status, are combined with the
                // caller's existing list by Item.MergeItemList.
                itemListNew = Item.MergeItemList(itemList, itemList2);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            if (null != itemListNew)
            {
                return itemListNew;
            }
            else            
            {
                return itemList;    // エラーだったのでそのまま戻す
            }            
        }

        /// <summary>
        /// タスクリスト取得(ローカル)
        /// </summary>
        /// <param name="file"></param>
        protected static async Task<object> ReadTaskListAsync(string file)
        {
            // Returns null for a missing file, and also after a read or parse error has been
            // shown. Otherwise it returns Json.NET's untyped tree (a JObject or JArray), which
            // callers read through dynamic.
            if (false == File.Exists(file))
            {
                return null;
            }
            object items = null;
            try
            {
                using (var reader = new StreamReader(file))
                {
                    try
                    {
                        string strJson = await reader.ReadToEndAsync();
                        items = JsonConvert.DeserializeObject(strJson);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message + "\nCore.GetDataFromIsolatedFile 1");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\nCore.GetDataFromIsolatedFile 4");
            }
            return items;
        }

        /// <summary>
        /// タスクリスト保存（ローカル）
        /// </summary>
        /// <param name="itemList"></param>
        public static async void SaveTaskListAsync(List<Item> itemList)
        {
            // Writes to the same path that ReadTaskListAsync reads, so the next local load sees
            // this list. Being async void, the call returns at the first await: the caller cannot
            // wait for the write, and failures show up only as message boxes.
            string strFile = strCommonDataDir + strTutorialSubFolder + Properties.Resources.StringTaskListFileName;
            try
            {
                using (var writer = new StreamWriter(strFile))
                {
                    string strJson = JsonConvert.SerializeObject(itemList);
                    try
                    {
                        await writer.WriteAsync(strJson);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message + "\nCore.SaveTaskListAsync 1");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\nCore.SaveTaskListAsync 2");
            }
        }
        /// <summary>
        /// Status保存(タスク一覧)
        /// </summary>
        /// <param name="itemList"></param>
        public static async void SetDataToIsolatedFile(List<Item> itemList)
        {
            // A null list leaves the stored status untouched.
            if (null == itemList)
            {
                return;
            }
            try
            {
                // The store is scoped by user, domain and assembly. All three status methods open
                // it with this same scope, which is how they find the same status.json.
                using (var isoStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Domain | IsolatedStorageScope.Assembly, null, null))
                {
                    try
                    {
                        // FileMode.Create truncates the existing file, so the whole stored status
                        // is replaced by ItemStatus.Convert(itemList) rather than merged.
                        using (var isoStream = new IsolatedStorageFileStream(FILE_STATUS, FileMode.Create, FileAccess.Write, isoStore))
                        {
                            try
                            {
                                using (var writer = new StreamWriter(isoStream))
                                {
                                    string strJson = JsonConvert.SerializeObject(ItemStatus.Convert(itemList));
                                    try
                                    {
                                        await writer.WriteAsync(strJson);
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show(ex.Message + "\nCore.SetDataToIsolatedFile 1");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message + "\nCore.SetDataToIsolatedFile 2");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message + "\nCore.SetDataToIsolatedFile 3");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\nCore.SetDataToIsolatedFile 4");
            }
        }
        /// <summary>
        /// ステータス更新（1件）
        /// </summary>
        /// <param name="item"></param>
        public static async void SetDataToIsolatedFile(Item item)
        {
            // This is a read-modify-write, unlike the list overload. The saved status is loaded,
            // this one item is merged in with ItemStatus.Merge, and the whole list is rewritten.
            // When status.json does not exist yet, the read yields null and ItemStatus.ParseJson
            // gets null. Both overloads are async void, so EndTutorial and BtnStartClick continue
            // before the file is written.
            if (null == item)
            {
                return;
            }
            dynamic itemjson = await GetDataFromIsolatedFile();
            List<ItemStatus> statusList = ItemStatus.ParseJson(itemjson);
            ItemStatus.Merge(ref statusList, item);
            try
            {
                using (var isoStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Domain | IsolatedStorageScope.Assembly, null, null))
                {
                    try
                    {
                        using (var isoStream = new IsolatedStorageFileStream(FILE_STATUS, FileMode.Create, FileAccess.Write, isoStore))
                        {
                            try
                            {
                                using (var writer = new StreamWriter(isoStream))
                                {
                                    string strJson = JsonConvert.SerializeObject(statusList);
                                    try
                                    {
                                        await writer.WriteAsync(strJson);
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show(ex.Message + "\nCore.SetDataToIsolatedFile2 1");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message + "\nCore.SetDataToIsolatedFile2 2");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message + "\nCore.SetDataToIsolatedFile2 3");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\nCore.SetDataToIsolatedFile2 4");
            }
        }
        /// <summary>
        /// Name of the status file in isolated storage, shared by the reader and both writers.
        /// </summary>
        private static readonly string FILE_STATUS = "status.json";
        /// <summary>
        /// Status取得
        /// </summary>
        /// <returns></returns>
        protected async static Task<object> GetDataFromIsolatedFile()
        {
            object items = null;
            try
            {
                using (var isoStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Domain | IsolatedStorageScope.Assembly, null, null))
                {
                    try
                    {
                        // FileMode.Open throws when the file does not exist yet, as on first run.
                        // The empty catch below takes that, so a missing file returns null without
                        // any message.
                        using (var isoStream = isoStore.OpenFile(FILE_STATUS, FileMode.Open))
                        {
                            try
                            {
                                using (var reader = new StreamReader(isoStream))
                                {
                                    try
                                    {
                                        string strJson = await reader.ReadToEndAsync();
                                        items = JsonConvert.DeserializeObject(strJson);
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show(ex.Message + "\nCore.GetDataFromIsolatedFile 1");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message + "\nCore.GetDataFromIsolatedFile 2");
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\nCore.GetDataFromIsolatedFile 4");
            }
            return items;
        }

        /// <summary>
        /// スタートボタンクリック
        /// </summary>
        /// <returns></returns>
        public static Item BtnStartClick(ref List<Item> itemList, string strID, ref bool bStop)
        {
            // Returns the item with the matching ID, or null when none matches or the user
            // declines to stop the running tutorial. The returned item's status is not changed
            // here. bStop is set only when a running tutorial was found; otherwise it keeps the
            // caller's value.
            Item item = null;
            foreach (Item it in itemList)
            {
                if (it.ID == strID)
                {
                    if (true == IsRunningAnyTutorial(itemList))
                    {
                        // 稼働中は止めるか確認する
                        if (MessageBoxResult.No == MessageBox.Show(Properties.Resources.StringQuestionStop2,
                                                     Properties.Resources.StringTitleQuestion,
                                                     MessageBoxButton.YesNo,
                                                     MessageBoxImage.Question))
                        {
                            return null;    // 何もしない
                        }
                        // 稼働中のタスクを停止
                        bStop = StopTutorial(ref itemList);
                        // Saves right after the reset so status.json no longer shows the stopped
                        // tutorial as running. The call is not awaited.
                        SetDataToIsolatedFile(itemList);
                    }
                    item = it;
                    break;
                }
            }
            return item;
        }
        /// <summary>
        /// ストップボタンクリック
        /// </summary>
        /// <returns></returns>
        public static Item BtnStopClick(ref List<Item> itemList, string strID, ref bool bStop)
        {
            // After a Yes, the matching item is reset to NOTRUN and returned with bStop true. A
            // No, or an ID that matches nothing, returns null with bStop false. The new status is
            // only held in memory; status.json is not written here.
            foreach (Item it in itemList)
            {
                if (it.ID == strID)
                {
                    if (MessageBoxResult.No == MessageBox.Show(Properties.Resources.StringQuestionStop,
                                                 Properties.Resources.StringTitleQuestion,
                                                 MessageBoxButton.YesNo,
                                                 MessageBoxImage.Question))
                    {
                        bStop = false;
                        return null;    // 何もしない
                    }
                    // 未実行に戻す
                    it.Status = (int)MainWindow.TASKSTATUS.NOTRUN;
                    bStop = true;
                    return it;
                }
            }
            bStop = false;
            return null;
        }
        /// <summary>
        /// 稼働中のタスク判定
        /// </summary>
        /// <param name="itemList"></param>
        /// <returns></returns>
        private static bool IsRunningAnyTutorial(List<Item> itemList)
        {
            // True as soon as one item is DOING; an empty list gives false.
            foreach (Item item in itemList)
            {
                if ((int)MainWindow.TASKSTATUS.DOING == item.Status)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 稼働中のタスクを停止
        /// </summary>
        /// <param name="itemList"></param>
        /// <returns></returns>
        private static bool StopTutorial(ref List<Item> itemList)
        {
            // Resets only the first DOING item it finds and reports whether one existed.
            // BtnStartClick calls it only after IsRunningAnyTutorial returned true.
            foreach (Item item in itemList)
            {
                if ((int)MainWindow.TASKSTATUS.DOING == item.Status)
                {
                    // 未実行に戻す
                    item.Status = (int)MainWindow.TASKSTATUS.NOTRUN;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// チュートリアル終了
        /// </summary>
        public static void EndTutorial(ref List<Item> itemList, int nRet)
        {
            // Closes the first DOING item. An nRet of 0 marks it Done, while any other value
            // leaves Done as it was. In both cases the item goes back to NOTRUN and is saved on
            // its own through the merging overload. With no DOING item, nothing changes and
            // nothing is saved.
            foreach (Item item in itemList)
            {
                if ((int)MainWindow.TASKSTATUS.DOING == item.Status)
                {
                    // 完了にする
                    if (0 == nRet)
                    {
                        item.Done = true;
                    }
                    item.Status = (int)MainWindow.TASKSTATUS.NOTRUN;
                    SetDataToIsolatedFile(item);
                    break;
                }
            }
        }

        /// <summary>
        /// チュートリアルスクリプト取得処理
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static async Task<String> PrepareScriptFileAsync(Item item)
        {
            // For ID "T01" the folder is <data>\Tutorial\T01 and the script is
            // <data>\Tutorial\T01\T01.js; when needed, the zip sits beside it as T01.zip.
            string strTmp = strCommonDataDir + strTutorialSubFolder + item.ID;
            string strScriptFileFullPath = strTmp + @"\" + item.ID + ".js";

            // チュートリアルフォルダ配下であることを確認
            if (false == IsInsideFolder(strCommonDataDir + strTutorialSubFolder, strTmp) ||
                false == IsInsideFolder(strTmp, strScriptFileFullPath))
            {
                // スクリプトを取得できなかった
                MessageBox.Show(Properties.Resources.StringErrorDownload);
                // Reached when the ID resolves outside the tutorial folder. Examples are "..",
                // which normalizes to the data folder, and an empty ID, which names the tutorial
                // folder itself rather than a subfolder.
                return null;
            }

            // スクリプトファイルの存在チェック
            if (false == File.Exists(strScriptFileFullPath))
            {
                MessageBox.Show("スクリプトファイル[" + strScriptFileFullPath + "]がない");
                string strZipFileFullPath = strTmp + @"\" + item.ID + ".zip";

                // zipファイルの存在チェック
                if (false == File.Exists(strZipFileFullPath))
                {
                    MessageBox.Show("zip[" + strZipFileFullPath + "]もない。ダウンロードします");
                    // download
                    byte[] bdata = await DataService.GetBinaryFromServiceAsync(Properties.Resources.StringDownloadPath + item.ID + ".zip");
                    if (null != bdata)
                    {
                        try
                        {
                            // CreateDirectory does nothing when the folder already exists, and the
                            // zip cannot be written until the folder exists.
                            Directory.CreateDirectory(strTmp);
                            File.WriteAllBytes(strZipFileFullPath, bdata);
                            MessageBox.Show(strZipFileFullPath + " ダウンロードしました");
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message + "\nPrepareScriptFileAsync 0");
                        }
                    }
                }

                // zipから展開
                if (true == File.Exists(strZipFileFullPath))
                {
                    // Any zip present, whether just downloaded or left from before, is extracted
                    // into the tutorial folder. ExtractToDirectory throws if an extracted file
                    // already exists there; that is shown, and the final existence check then
                    // decides the message.
                    using (ZipArchive archive = ZipFile.Open(strZipFileFullPath, ZipArchiveMode.Read))
                    {
                        try
                        {
                            archive.ExtractToDirectory(strTmp);
                        }
                        catch(Exception ex)
                        {
                            MessageBox.Show(ex.Message + "\nPrepareScriptFileAsync 1");
                        }
                    }
                }
                else
                {
                    // スクリプトを取得できなかった
                    MessageBox.Show(Properties.Resources.StringErrorDownload);
                    return null;
                }
            }

            // A script still missing here only produces a message; the path is returned anyway. So
            // a non-null result does not prove the file exists, and null comes only from the
            // folder check or from having no zip at all.
            if (false == File.Exists(strScriptFileFullPath))
            {
                // スクリプトを取得できなかった
                MessageBox.Show(Properties.Resources.StringErrorExtract);
            }

            return strScriptFileFullPath;
        }

        /// <summary>
        /// パスが基準フォルダ配下か判定
        /// </summary>
        /// <param name="strBaseDir"></param>
        /// <param name="strPath"></param>
        /// <returns></returns>
        private static bool IsInsideFolder(string strBaseDir, string strPath)
        {
            try
            {
                // GetFullPath resolves .. segments before the comparison. The base gets exactly
                // one trailing separator and the candidate none.
                string strBase = Path.GetFullPath(strBaseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string strFull = Path.GetFullPath(strPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                // The separator on the base stops a sibling such as Tutorial2 from matching
                // Tutorial, and the length test rejects the base folder itself. The comparison
                // ignores case. Characters that make GetFullPath throw count as outside.
                return strFull.Length > strBase.Length && strFull.StartsWith(strBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 本家ウィンドウハンドル取得
        /// </summary>
        /// <param name="nTarget"></param>
        /// <returns></returns>
        public static IntPtr GetHwnd(int nTarget)
        {
            // A handle stays IntPtr.Zero unless the matching -H or -T switch was parsed.
            switch(nTarget)
            {
                case (int)Targets.Madori:
                    return hWndMadori;
                case (int)Targets.ThreeD:
                    return hWnd3D;
                default:
                    return IntPtr.Zero;
            }
        }
    }
}
