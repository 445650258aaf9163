/*
 * Builds and updates lists of per-item progress snapshots, each holding an ID, current step,
 * status, done flag and expanded flag. ParseJson reads the snapshots from a dynamic JSON array,
 * Convert copies them from a list of Item objects, and Merge writes one Item's values into an
 * existing list by matching ID. The two builders return null instead of an empty list when the
 * input is empty or any conversion throws, so callers must check for null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Tutorial.Tutorial
{
    public class ItemStatus
    {
        /// <summary>
        /// ID
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// 現在のステップ
        /// </summary>
        public int NowStep { get; set; }

        /// <summary>
        /// ステータス
        /// </summary>
        public int Status { get; set; }

        public bool Done { get; set; }

        /// <summary>
        /// 展開
        /// </summary>
        public bool IsExpand { get; set; }

        /// <summary>
        /// Expects an object exposing Count and an integer indexer whose elements cast to JObject,
        /// such as a JArray; a key that is absent leaves its default (null ID, 0, false).
        /// </summary>
        public static List<ItemStatus> ParseJson(dynamic items)
        {
            if (items == null)
            {
                return null;
            }

            // Count is bound at runtime outside the try, so an object without it throws a
            // RuntimeBinderException to the caller rather than returning null.
            int iMax = items.Count;
            if (iMax == 0)
            {
                return null;
            }

            try
            {
                List<ItemStatus> itemList = new List<ItemStatus>(iMax);
                for ( int i = 0; i < iMax; i++)
                {
                    // A non-object element, or a value that cannot be cast (for example "abc" for
                    // NowStep), throws and is caught below, so the whole call returns null rather
                    // than a partial list.
                    JObject item = (JObject)items[i];
                    ItemStatus itemData = new ItemStatus();

                    JToken token = null;

                    // A plain property name makes SelectToken a direct child lookup; it gives null
                    // when the key is missing.
                    token = item.SelectToken("ID");
                    if (token != null)
                    {
                        itemData.ID = (string)token;
                    }

                    token = item.SelectToken("NowStep");
                    if (token != null)
                    {
                        itemData.NowStep = (int)token;
                    }

                    token = item.SelectToken("Status");
                    if (token != null)
                    {
                        itemData.Status = (int)token;
                    }

                    token = item.SelectToken("Done");
                    if (token != null)
                    {
                        itemData.Done = (bool)token;
                    }

                    token = item.SelectToken("IsExpand");
                    if (token != null)
                    {
                        itemData.IsExpand = (bool)token;
                    }

                    itemList.Add(itemData);
                }

                return itemList;
            }
            catch (Exception)
            {
            }

            return null;
        }

        public static List<ItemStatus> Convert(List<Item> itemList)
        {
            // itemList must not be null, since Count is read before the try; an empty list yields
            // null.
            int iMax = itemList.Count;
            if (iMax == 0)
            {
                return null;
            }

            try
            {
                List<ItemStatus> itemStatusList = new List<ItemStatus>(iMax);
                for (int i = 0; i < iMax; i++)
                {
                    Item item = itemList[i];
                    ItemStatus itemStatus = new ItemStatus();
                    // Every Item becomes its own entry; unlike Merge, repeated IDs are kept as
                    // separate entries.
                    itemStatus.ID = item.ID;
                    itemStatus.NowStep = item.NowStep;
                    itemStatus.Status = item.Status;
                    itemStatus.IsExpand = item.IsExpand;
                    itemStatus.Done = item.Done;
                    itemStatusList.Add(itemStatus);
                }

                return itemStatusList;
            }
            catch (Exception)
            {
            }

            return null;
        }

        public static void Merge(ref List<ItemStatus> itemList, Item item)
        {
            if (itemList == null)
            {
                return;
            }

            if (item == null)
            {
                return;
            }

            // IDs are compared with ordinal string equality; given entries "a" and "b", an item
            // with ID "b" and NowStep 3 sets the second entry's step to 3, while ID "c" appends a
            // third entry.
            bool isFound = false;
            foreach (ItemStatus i in itemList)
            {
                if (i.ID == item.ID)
                {
                    i.NowStep = item.NowStep;
                    i.Status = item.Status;
                    i.IsExpand = item.IsExpand;
                    i.Done = item.Done;
                    isFound = true;
                    // Only the first entry with a matching ID is updated when the list holds
                    // duplicates.
                    break;
                }
            }

            if (!isFound)
            {
                ItemStatus itemStatus = new ItemStatus();
                itemStatus.ID = item.ID;
                itemStatus.NowStep = item.NowStep;
                itemStatus.Status = item.Status;
                itemStatus.IsExpand = item.IsExpand;
                itemStatus.Done = item.Done;
                itemList.Add(itemStatus);
            }
        }
    }
}
