/*
 * Tests Item's two merges: building items from a task-list array plus a status array, and folding
 * a Web list into a local one, including which side's fields win and when the input list itself is
 * returned.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Tutorial.Tutorial;
using Xunit;

namespace Tutorial.Tests
{
    public class ItemTests
    {
        /// <summary>
        /// Detail is derived from the title, so title A2 gives "A2 detail" and the Detail check
        /// follows the Title update.
        /// </summary>
        private static Item NewItem(string strID, string strTitle, int nTarget)
        {
            return new Item { ID = strID, Title = strTitle, Detail = strTitle + " detail", Target = nTarget };
        }

        [Fact]
        public void MergeItemStatusAppliesStoredStatusByID()
        {
            dynamic jsonList = JsonConvert.DeserializeObject(
                "[{\"ID\":\"a\",\"Title\":\"A\",\"Detail\":\"dA\",\"Target\":1},{\"ID\":\"b\",\"Title\":\"B\",\"Detail\":\"dB\",\"Target\":2}]");
            dynamic jsonStatus = JsonConvert.DeserializeObject(
                "[{\"ID\":\"b\",\"NowStep\":3,\"Status\":1,\"Done\":true,\"IsExpand\":true}]");

            List<Item> itemList = Item.MergeItemStatus(jsonList, jsonStatus);

            Assert.Equal(2, itemList.Count);
            // Item a has no status entry, so its progress fields keep their defaults of 0, 0,
            // false and false.
            Assert.Equal(new object[] { "a", "A", "dA", 1, 0, 0, false, false },
                new object[] { itemList[0].ID, itemList[0].Title, itemList[0].Detail, itemList[0].Target,
                               itemList[0].NowStep, itemList[0].Status, itemList[0].Done, itemList[0].IsExpand });
            Assert.Equal(new object[] { "b", 2, 3, 1, true, true },
                new object[] { itemList[1].ID, itemList[1].Target, itemList[1].NowStep, itemList[1].Status,
                               itemList[1].Done, itemList[1].IsExpand });
        }

        [Fact]
        public void MergeItemStatusReadsBackSavedListAndNull()
        {
            List<Item> itemList = new List<Item> { NewItem("a", "A", 1), NewItem("b", "B", 2) };
            itemList[1].NowStep = 2;
            itemList[1].Done = true;
            // The whole Item list serves as the task list and its converted statuses as the status
            // array, and the round trip must give back the same JSON.
            string strList = JsonConvert.SerializeObject(itemList);
            string strStatus = JsonConvert.SerializeObject(ItemStatus.Convert(itemList));

            List<Item> itemListRead = Item.MergeItemStatus(JsonConvert.DeserializeObject(strList), JsonConvert.DeserializeObject(strStatus));

            Assert.Equal(strList, JsonConvert.SerializeObject(itemListRead));
            // A null task list gives an empty list even though statuses exist.
            Assert.Empty(Item.MergeItemStatus(null, JsonConvert.DeserializeObject(strStatus)));
        }

        [Fact]
        public void MergeItemListUpdatesAppendsAndKeepsLocal()
        {
            List<Item> itemListLocal = new List<Item> { NewItem("a", "A", 1), NewItem("c", "C", 1) };
            itemListLocal[0].Done = true;
            List<Item> itemListWeb = new List<Item> { NewItem("a", "A2", 2), NewItem("b", "B", 1) };

            List<Item> itemList = Item.MergeItemList(itemListLocal, itemListWeb);

            // Local order a, c is kept, and b, found only on the Web, goes last.
            Assert.Equal(new[] { "a", "c", "b" }, itemList.ConvertAll(it => it.ID));
            Assert.Equal("A2", itemList[0].Title);
            Assert.Equal("A2 detail", itemList[0].Detail);
            Assert.Equal(2, itemList[0].Target);
            // Done comes from the local item, since the Web copy had false.
            Assert.True(itemList[0].Done);
        }

        [Fact]
        public void MergeItemListWithoutWebListKeepsLocal()
        {
            List<Item> itemListLocal = new List<Item> { NewItem("a", "A", 1) };
            List<Item> itemListWeb = new List<Item> { NewItem("b", "B", 1) };

            // Assert.Same shows that no copy is made when one side is null or empty.
            Assert.Same(itemListLocal, Item.MergeItemList(itemListLocal, null));
            Assert.Same(itemListLocal, Item.MergeItemList(itemListLocal, new List<Item>()));
            Assert.Equal(new[] { "a" }, itemListLocal.ConvertAll(it => it.ID));
            Assert.Same(itemListWeb, Item.MergeItemList(null, itemListWeb));
        }
    }
}
