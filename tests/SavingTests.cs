/*
 * Checks that world edits survive a restart: each test starts a game, which returns its save
 * folder, changes blocks, water or a chunk's herds, quits, then starts again from that same folder
 * and reads the state back. At fetches a loaded chunk by its chunk coordinates.
 */
using Braroria;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SavingTests
    {
        static Chunk At(int x, int z)
        {
            return ChunkManager.Instance.GetChunk(null, x, 0, z);
        }

        [Fact]
        public void ABrokenAndAPlacedBlockAreBackInTheNextRun()
        {
            string folder = Game.Start();
            // Breaks the grass at 8 24 9, then builds with slot 9 on the face aimed at, which the
            // later check finds as Stone at 10 25 8; quit writes the save.
            Game.Run("look 8 24.4 9", "hold Destroy 3", "select 9", "look 10 24.5 8", "press Build", "quit");
            Game.Start(folder);
            Assert.Contains("Air", Game.Run("block 8 24 9"));
            Assert.Contains("Stone", Game.Run("block 10 25 8"));
            Assert.Contains("pos: 8 25 8", Game.Run("frames 1"));
        }

        [Fact]
        public void WaterHeightsABucketSetAreBackInTheNextRun()
        {
            string folder = Game.Start();
            Game.Run("move -24 25 21", "select 0", "look -26 23.5 21", "press Destroy", "look -22 24.5 21", "press Build", "wait 3");
            string placed = Game.Run("block -22 25 21"), spread = Game.Run("block -21 25 21");
            Assert.Contains("water height 26", placed);
            Game.Run("quit");
            Game.Start(folder);
            // Both the block the bucket filled and the neighbour the water spread to must read
            // back exactly as before the quit, height text included.
            Assert.Equal(placed, Game.Run("block -22 25 21"));
            Assert.Equal(spread, Game.Run("block -21 25 21"));
        }

        [Fact]
        public void SeaWaterABucketTookIsNoLongerAimedAtAndStaysTakenInTheNextRun()
        {
            string folder = Game.Start();
            Game.Run("move -25 25 21", "look -27 23.4 21");
            Assert.DoesNotContain("looking at: Air -27 23 21", Game.Run("press Destroy"));
            Game.Run("quit");
            Game.Start(folder);
            Assert.Contains("Air", Game.Run("block -27 23 21"));
        }

        [Fact]
        public void ASavedChunkDecodesWholeAndChunksWithNothingSavedAreGenerated()
        {
            string folder = Game.Start();
            Chunk chunk = At(0, 0);
            chunk.SetBlock(3, 40, 3, BlockType.Door);
            chunk.SetBlockDirection(3, 40, 3, Direction.Back);
            HerdManager.Instance.Generate(5, 25, 6, chunk, AnimalTypes.Cow, 3);
            // Marked so the quit writes this chunk; the neighbours are left unmarked, so nothing
            // is saved for them, as the Load checks below expect.
            chunk.needsSaved = true;
            BlockType[] blocks = chunk.blocks;
            Direction[] directions = chunk.blockDirections;
            Game.Run("quit");
            Game.Start(folder);
            Assert.Equal(blocks, At(0, 0).blocks);
            Assert.Equal(directions, At(0, 0).blockDirections);
            Herd herd = Assert.Single(At(0, 0).herds);
            Assert.Equal((AnimalTypes.Cow, 3, new Vector3(5, 25, 6)), (herd.animalType, herd.members.Count, herd.transform.localPosition));
            Assert.False(SaveLoadChunks.Instance.Load(At(1, 0)));
            Assert.False(SaveLoadChunks.Instance.Load(At(-1, 0)));
            // Bedrock at the bottom of chunk -1 shows that chunk came from generation instead.
            Assert.Contains("Bedrock", Game.Run("block -8 0 8"));
        }
    }
}
