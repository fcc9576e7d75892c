/*
 * Checks the Item type's derived properties, its upgrade chain and its round trip through Mirror's
 * writer and reader extensions, all without booting the host.
 */
using Mirror;
using Xunit;

public class ItemTests
{
    // Names, the cooking flag, the upgrade chain, and an item through the network writer and reader.
    [Fact]
    public void ItemsUpgradeAndCrossTheNetwork()
    {
        var rawBeef = new Item(Item.ItemID.RAW_BEEF);
        Assert.Equal("raw-beef", rawBeef.Name);
        Assert.True(rawBeef.IsCookable);
        Item beef = rawBeef.UpgradeToNextItem();
        Assert.Equal(Item.ItemID.BEEF, beef.ID);
        Assert.True(beef.CanPutOnFood);
        Assert.False(beef.IsCookable);
        Assert.Equal("shredded_cheese", new Item(Item.ItemID.BLOCK_CHEESE).UpgradeToNextItem().Name);
        // Beef is the end of its chain, so upgrading it again gives EMPTY rather than another
        // food.
        Assert.Equal(Item.ItemID.EMPTY, beef.UpgradeToNextItem().ID);

        var cheese = new Item(Item.ItemID.BLOCK_CHEESE) { TimeToCook = 12.5f, AmountGrated = 40f, NumTimesGrated = 2 };
        var writer = new NetworkWriter();
        writer.WriteItem(cheese);
        // The reader is built on the writer's bytes, so each field set in the initializer,
        // including TimeToCook, AmountGrated and NumTimesGrated, must come back equal.
        Item read = new NetworkReader(writer.ToArray()).ReadItem();
        Assert.Equal(Item.ItemID.BLOCK_CHEESE, read.ID);
        Assert.Equal("block_cheese", read.Name);
        Assert.Equal(12.5f, read.TimeToCook);
        Assert.Equal(40f, read.AmountGrated);
        Assert.Equal(2f, read.NumTimesGrated);
    }
}
