/*
 * Puts one given sprite on every SpriteRenderer in its array at once.
 */
using UnityEngine;

namespace Braroria {
    public class BlockDamageEffect : MonoBehaviour {

        public SpriteRenderer[] sprites;

        public void SetSprite(Sprite sprite) {
            for (int i = 0; i < sprites.Length; i++)
                sprites[i].sprite = sprite;
        }
    }
}
