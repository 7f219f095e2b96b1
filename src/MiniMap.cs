using UnityEngine;
using UnityEngine.UI;

namespace Braroria
{
	/// <summary>
	///	The MiniMap class provides a minimap that is displayed on screen and follows the players positions.	
	/// </summary>
    public class MiniMap : MonoBehaviour
    {
		// --- BEHAVIOUR --- //

        public static MiniMap Instance;

		public Image mapImage;

		public float zoomLevel = 2; // in chunks, how far left/right from the center the minimap checks

		public float updateTime = 2.0f; // in seconds, how often the minimap updates

		private Color[] blockData = new Color[0]; // stores the colour values in an array
		
		private float previousZoom; // used to check if the zoom level was changed

		private int width;
		private int halfWidth;
		private Texture2D texture;

		private WaitForSeconds waitTime;

        private void Start()
        {
            Instance = this;

			waitTime = new WaitForSeconds(updateTime);

            // The map is zoomLevel chunks wide in blocks. Example: 2 chunks of 16 give 32 pixels
            // and a half-width of 16.
            width = (int)(zoomLevel * ChunkManager.Instance.chunkWidth);
            halfWidth = width / 2; 

            StartCoroutine(UpdateMap());
        }

		private System.Collections.IEnumerator UpdateMap()
		{
			while (true)
			{
				yield return waitTime;
				// The map is not refreshed while the player component is disabled.
				if(Player.Instance.enabled) //проверяем на активность, для скорости работы
				{
					// Changing zoomLevel at runtime rebuilds the texture and resizes the colour
					// buffer to width squared.
					if (previousZoom != zoomLevel)
					{
						width = (int)(zoomLevel * ChunkManager.Instance.chunkWidth);
						halfWidth = width / 2;
						texture = new Texture2D(width, width);

						System.Array.Resize<Color>(ref blockData, width * width);

						previousZoom = zoomLevel;
					}

                    if (zoomLevel > 0) // zoomLevel = 0, disables minimap
					{
						Index pIndex = new Index(Player.Instance.transform.position);

						// Negative coordinates are shifted by one before the chunk lookup and
						// NegativeClamp, so blocks just left of or behind zero land in the right
						// chunk.
						if (pIndex.X < 0)
						{
							pIndex.X++;
						}

						if (pIndex.Z < 0)
						{
							pIndex.Z++;
						}

						Index cIndex = ChunkManager.Instance.PositionToChunkIndex(pIndex);

						pIndex.NegativeClamp(ChunkManager.Instance.chunkWidth);

						// Only the chunk at ground-level height under the player is sampled, and
						// pixels are read relative to the player's block inside that chunk.
						Chunk chunk = ChunkManager.Instance.GetChunk(new Index(0, 0, 0), cIndex.X, WorldSettings.Instance.groundLevelChunkY, cIndex.Z);

						if (chunk != null)
						{
							int i = 0;

							// Pixels are filled row by row from -halfWidth up to halfWidth-1,
							// which matches SetPixels order.
							for (int z = -halfWidth; z < halfWidth; z++)
							{
								for (int x = -halfWidth; x < halfWidth; x++)
								{
									blockData[i++] = chunk.GetTopBlockColor(pIndex.X + x, pIndex.Z + z);
								}
							}
						}

						// If no chunk was found, the previous colours are shown again.
						texture.SetPixels(blockData);
						texture.Apply();

						// A new sprite is created on every refresh, and the last one is destroyed.
						if (mapImage.sprite != null)
							Destroy(mapImage.sprite);
						mapImage.sprite = Sprite.Create(texture, new Rect(0, 0, width, width), new Vector2(0, 0));
					}
				}
			}
		}
    }
}
