/*
 * Checks single components outside the command-driven play, using objects from Example.Scene or
 * objects built here. Shoot spawns an arrow from the scene's prefab and points it straight down
 * from a temporary bow object. The tests then follow it landing in a chunk, sticking, switching
 * off, and staying uncollidable during the friendly-fire time. The other tests check the bucket's
 * texture indices, the Floor mesh NewFloor builds from its length, and TakeScreenshot destroying
 * its own object after a frame.
 */
using Braroria;
using Braroria.StructureBuilding;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PartsTests
    {
        /// <summary>
        /// A new empty object stands in as the bow. Rotating it 90 degrees about x turns its
        /// forward axis from +z to -y, so the arrow flies straight down.
        /// </summary>
        static Arrow Shoot(float x, float y, float z, float power)
        {
            Arrow arrow = Object.Instantiate(Scene.arrowPrefab).GetComponent<Arrow>();
            Transform bow = new GameObject("Bow").transform;
            bow.position = new Vector3(x, y, z);
            bow.rotation = Quaternion.Euler(90, 0, 0);
            arrow.SetArrow(bow, power);
            return arrow;
        }

        [Fact]
        public void AnArrowShotAtAChunkStopsInItAndIsSwitchedOffAfterItsTime()
        {
            Game.Start();
            // Power 1000 from height 30 reaches the ground at height 24 within the one second
            // waited.
            Arrow arrow = Shoot(8, 30, 10, 1000);
            Game.Run("wait 1");
            // A stuck arrow becomes a child of the chunk it hit.
            Assert.Same(ChunkManager.Instance.GetChunkAtWorld(new Index(8, 24, 10)).transform, arrow.transform.parent);
            // Its position ends up around 24.5, the top surface of the block at height 24.
            Assert.InRange(arrow.transform.position.y, 24.4f, 24.6f);
            // Once stuck, the arrow's collider is a trigger and its body is kinematic, so it no
            // longer pushes or falls.
            Assert.True(arrow.collider.isTrigger);
            Assert.True(arrow.rigidBody.isKinematic);
            Assert.True(arrow.gameObject.activeSelf);
            // A total of 5.1 seconds after the shot, the arrow is switched off.
            Game.Run("wait 4.1");
            Assert.False(arrow.gameObject.activeSelf);
            // Setting the arrow again takes it out of the chunk, so its parent is cleared.
            arrow.SetArrow(new GameObject("Bow").transform, 0);
            Assert.Null(arrow.transform.parent);
        }

        [Fact]
        public void AnArrowsColliderStaysOffForTheFriendlyFireTime()
        {
            Game.Start();
            // With power 0 from height 60, the arrow is still in the air during these checks.
            ArrowManager.Instance.FriendlyFire = 0.5f;
            Arrow arrow = Shoot(8, 60, 10, 0);
            Game.Run("wait 0.4");
            // At 0.4 seconds, still within the 0.5 second friendly-fire time, the collider is off.
            Assert.False(arrow.collider.enabled);
            Game.Run("wait 0.2");
            // At 0.6 seconds, past the friendly-fire time, the collider is on again.
            Assert.True(arrow.collider.enabled);
        }

        [Fact]
        public void TheBucketShowsItsBlockTexturesOrItsManualIndexAndHidesNoContents()
        {
            Game.Start();
            Bucket bucket = Scene.camera.GetComponentInChildren<Bucket>();
            Block[] blocks = BlockDatabase.Instance.blocks;
            // The bucket's shader index comes from the stone block's first texture, and its
            // contents from water's first texture.
            Assert.Equal(blocks[(int)BlockType.Stone].texture[0], bucket.bucketObject.material.GetInt("_Texture"));
            Assert.Equal(blocks[(int)BlockType.Water].texture[0], bucket.contentObject.material.GetInt("_Texture"));
            Assert.True(bucket.contentObject.gameObject.activeSelf);

            // Copying the scene's bucket gives a second one whose fields can be changed on their
            // own.
            Bucket empty = Object.Instantiate(bucket);
            empty.manualTextureIndex = 7;
            empty.contentTexture = BlockType.Air;
            // One frame lets the copy apply the new values.
            Game.Run("frames 1");
            // The manual index 7 takes the place of the block texture.
            Assert.Equal(7, empty.bucketObject.material.GetInt("_Texture"));
            // Air counts as no contents, so the content object is hidden.
            Assert.False(empty.contentObject.gameObject.activeSelf);
        }

        /// <summary>
        /// Builds a floor at 100 0 100 with its own MeshFilter, MeshCollider and a new Chunk. It
        /// links the floor to the world chunk at 8 0 8 as mainChunk.
        /// </summary>
        static Floor NewFloor(int length)
        {
            GameObject floorObject = new GameObject("Floor", typeof(MeshFilter), typeof(MeshCollider));
            Floor floor = floorObject.AddComponent<Floor>();
            floor.collider = floorObject.GetComponent<MeshCollider>();
            floor.mesh = floorObject.GetComponent<MeshFilter>();
            floor.mainChunk = ChunkManager.Instance.GetChunkAtWorld(new Index(8, 0, 8));
            floor.thisChunk = floorObject.AddComponent<Chunk>();
            floor.length = length;
            floorObject.transform.position = new Vector3(100, 0, 100);
            return floor;
        }

        [Fact]
        public void AFloorOfLength3IsNineUpwardQuads()
        {
            Game.Start();
            Floor floor = NewFloor(3);
            Game.Run("frames 1");
            // A length of 3 gives 3 × 3 quads, each of two triangles, so 9 × 6 = 54 indices.
            Assert.Equal(9 * 6, floor.collider.sharedMesh.triangles.Length);
            Assert.Same(floor.collider.sharedMesh, floor.mesh.sharedMesh);
            Assert.All(floor.mesh.sharedMesh.normals, normal => Assert.Equal(Vector3.up, normal));
            // The ray starts at 102.3, 101.8, which lies over the floor, and hits it.
            Assert.True(Physics.Raycast(new Vector3(102.3f, 5, 101.8f), Vector3.down, out RaycastHit hit, 10));
            // The floor's surface sits at y -0.5.
            Assert.Equal(-0.5f, hit.point.y, 3);
            // x 103.7 is past the three-block width, so the ray hits nothing on layer mask 1.
            Assert.False(Physics.Raycast(new Vector3(103.7f, 5, 101), Vector3.down, out hit, 10, 1));
            // Building the floor sets the main chunk's maxBlockHeight to the top layer,
            // chunkHeight - 1.
            Assert.Equal(ChunkManager.Instance.chunkHeight - 1, floor.mainChunk.maxBlockHeight);
            Assert.Same(floor.transform, floor.thisChunk.transform);
        }

        [Fact]
        public void AFloorIsRebuiltOnlyWhenItsLengthChanges()
        {
            Game.Start();
            Floor floor = NewFloor(3);
            Game.Run("frames 1");
            Mesh built = floor.collider.sharedMesh;
            Game.Run("frames 2");
            // The same length on later frames keeps the same mesh object, so it is not rebuilt.
            Assert.Same(built, floor.collider.sharedMesh);

            floor.length = 20;
            Game.Run("frames 1");
            built = floor.collider.sharedMesh;
            // A length of 20 builds only 16 × 16 quads, giving 1536 indices.
            Assert.Equal(16 * 16 * 6, built.triangles.Length);
            Game.Run("frames 2");
            Assert.Same(built, floor.collider.sharedMesh);
        }

        [Fact]
        public void TakeScreenshotRemovesItsObjectAfterAFrame()
        {
            Game.Start();
            GameObject shot = new GameObject("Screenshot", typeof(TakeScreenshot));
            // Unity's overloaded == reports a destroyed object as null, so this checks the object
            // is still alive before the frame and gone after it.
            Assert.False(shot == null);
            Game.Run("frames 1");
            Assert.True(shot == null);
        }
    }
}
