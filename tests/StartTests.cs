/*
 * Walks a first session end to end: aims at grass, breaks it by holding Destroy, sees the dropped
 * dirt counted, then opens the inventory.
 */
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void APlayersLinesBreakABlockPickItUpAndOpenTheInventory()
        {
            Game.Start();
            Assert.Contains("Grass", Game.Run("block 8 24 9"));
            Assert.Contains("looking at: Grass 8 24 9", Game.Run("look 8 24.4 9"));
            Assert.Contains("Dirt x1", Game.Run("hold Destroy 3"));
            Assert.Contains("Air", Game.Run("block 8 24 9"));
            Assert.Contains("screen: Inventory", Game.Run("key Q"));
        }
    }
}
