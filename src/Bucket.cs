/*
 * When the scene starts, sets the shader texture index on a bucket renderer and its content
 * renderer, taking each block type's first texture unless a positive override index is given.
 */
using Braroria;
using UnityEngine;

namespace Braroria
{
	public class Bucket : MonoBehaviour
	{
        public Renderer bucketObject;
        public Renderer contentObject;

		public int manualTextureIndex;

        public BlockType bucketTexture;
        public BlockType contentTexture;

		private void Start()
		{
			if(manualTextureIndex > 0)
			{
				bucketObject.material.SetInt("_Texture", manualTextureIndex);
			}
			else
			{
				bucketObject.material.SetInt("_Texture", BlockDatabase.Instance.blocks[(int)bucketTexture].texture[0]);
			}
			
			
			// Air and the enum's default value both mean an empty bucket, so the content mesh is
			// hidden.
			if (contentTexture == BlockType.Air || contentTexture == default(BlockType))
			{
				contentObject.gameObject.SetActive(false);
			}
			else
			{
				contentObject.material.SetInt("_Texture", BlockDatabase.Instance.blocks[(int)contentTexture].texture[0]);
			}
		}
	}
}
