using System.Linq;
using Mahjong;
using Xunit;

// The helpers DebugF and Mahjong.Utils, as the game's code calls them.
[Collection("Engine")]
public class HelpersTests
{
    [Fact]
    public void DebugMappingWritesEveryValueOnOneLine()
    {
        string console = SceneBuilder.ConsoleOf(() =>
        {
            DebugF.Mapping(1, null, new[] { 2, 3 }, new int[0], "a");
            DebugF.Mapping();
        });
        Assert.Equal(new[] { "1; null; { 2, 3 }; { }a; ", "No items to mapping" }, console.TrimEnd().Split(System.Environment.NewLine));
    }

    [Fact]
    public void UtilsJoinAndShuffleCollections()
    {
        Assert.Equal("1, 2, 3", Utils.ToString(Utils.CreateList(1, 2, 3)));
        Assert.Equal("1;2", Utils.ToString(new[] { 1, 2 }, ";"));
        Assert.Equal("1, 2\n3", Utils.ToString(new[] { new[] { 1, 2 }, new[] { 3 } }, ";"));
        Assert.Equal("Array is empty", Utils.ToString(new int[0]));
        Assert.Equal("Array in null", Utils.ToString((int[])null));

        var shuffled = Utils.ArrayShufle(Enumerable.Range(0, 50).ToArray());
        Assert.Equal(Enumerable.Range(0, 50), shuffled.OrderBy(x => x));
        Assert.Equal(new[] { 7, 7, 7 }, Utils.CreateArray(3, 7));
    }

    // Each of the 6 orders of 3 items comes up about 10000 times in 60000 shuffles (a fixed seed,
    // bounds far beyond chance); a swap with any index would give some 8900 or 11100 times.
    [Fact]
    public void UtilsShuffleGivesEveryOrderAlike()
    {
        Utils.RandomValue = new System.Random(1);
        var arrays = Enumerable.Range(0, 60000).Select(i => string.Concat(Utils.ArrayShufle(new[] { 1, 2, 3 })));
        var lists = Enumerable.Range(0, 60000).Select(i => string.Concat(Utils.ListShufle(Utils.CreateList(1, 2, 3))));
        foreach (var orders in new[] { arrays.GroupBy(x => x).ToArray(), lists.GroupBy(x => x).ToArray() })
        {
            Assert.Equal(6, orders.Length);
            Assert.All(orders, order => Assert.InRange(order.Count(), 9500, 10500));
        }
        Utils.RandomValue = null;
    }
}
