/*
 * Tests ItemStatus, the saved progress record of an Item: parsing it from a JSON array, converting
 * an Item list into it, and merging one Item into a list by ID.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Tutorial.Tutorial;
using Xunit;

namespace Tutorial.Tests
{
    public class ItemStatusTests
    {
        [Fact]
        public void ParseJsonGivesNullForNoneEmptyOrBadElement()
        {
            Assert.Null(ItemStatus.ParseJson(null));
            Assert.Null(ItemStatus.ParseJson(JsonConvert.DeserializeObject("[]")));
            // One bad element voids the whole array, whether it is a number instead of an object
            // or a Status that is not a number.
            Assert.Null(ItemStatus.ParseJson(JsonConvert.DeserializeObject("[{\"ID\":\"a\"},1]")));
            Assert.Null(ItemStatus.ParseJson(JsonConvert.DeserializeObject("[{\"ID\":\"a\",\"Status\":\"x\"}]")));
        }

        [Fact]
        public void ConvertCopiesEachItemAndEmptyGivesNull()
        {
            Item item = new Item { ID = "a", NowStep = 2, Status = 1, Done = true, IsExpand = true };

            List<ItemStatus> statusList = ItemStatus.Convert(new List<Item> { item });

            // The record holds ID, NowStep, Status, Done and IsExpand in that order; Title, Detail
            // and Target are not part of it.
            Assert.Equal("[{\"ID\":\"a\",\"NowStep\":2,\"Status\":1,\"Done\":true,\"IsExpand\":true}]",
                JsonConvert.SerializeObject(statusList));
            Assert.Null(ItemStatus.Convert(new List<Item>()));
        }

        [Fact]
        public void MergeUpdatesByIDAndAppendsNewID()
        {
            List<ItemStatus> statusList = ItemStatus.ParseJson(JsonConvert.DeserializeObject(
                "[{\"ID\":\"a\",\"NowStep\":1},{\"ID\":\"b\",\"NowStep\":1}]"));

            // ID b exists, so its fields are overwritten; ID c is new and goes at the end.
            ItemStatus.Merge(ref statusList, new Item { ID = "b", NowStep = 5, Done = true });
            ItemStatus.Merge(ref statusList, new Item { ID = "c", Status = 1 });

            // Fields missing from a's JSON came in as 0 and false.
            Assert.Equal("[{\"ID\":\"a\",\"NowStep\":1,\"Status\":0,\"Done\":false,\"IsExpand\":false},"
                + "{\"ID\":\"b\",\"NowStep\":5,\"Status\":0,\"Done\":true,\"IsExpand\":false},"
                + "{\"ID\":\"c\",\"NowStep\":0,\"Status\":1,\"Done\":false,\"IsExpand\":false}]",
                JsonConvert.SerializeObject(statusList));
        }
    }
}
