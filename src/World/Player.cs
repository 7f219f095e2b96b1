using UnityEngine;
using Braroria.Screens;

namespace Braroria
{
    [System.Serializable]
    public class Tool
    {
        public ToolType type;
    }

    /// <summary>
    /// The player: the tool follows the held item, each hit damages the looked-at block and
    /// shows its damage stage, and the block breaks at its durability.
    /// </summary>
    public class Player : MonoBehaviour
    {
        public static Player Instance;

        public float clickingDelay = 0.25f;
        public float holdingDelay = 0.25f;
        public Tool currentTool = new Tool();
        public PlayerMotor motor;
        public BlockDamageEffect blockDamageEffectPrefab;
        public Sprite[] damageSprites;

        BlockDamageEffect blockDamageEffect;
        Index damagedBlock;
        int damage;

        void Start()
        {
            Instance = this;
        }

        void Update()
        {
            Objects.ItemData item = HUDScreen.Instance.GetCurrentItem();
            currentTool.type = item == null ? ToolType.None : item.toolType;
        }

        public void BlockClicked(BlockInfo blockInfo)
        {
            Block block = blockInfo.GetBlock();
            Index worldIndex = blockInfo.worldIndex;
            if (!worldIndex.Equals(damagedBlock))
            {
                damagedBlock = worldIndex;
                damage = 0;
            }
            damage++;
            AudioDatabase.Instance.PlayClip(block.onHitSound, blockInfo.GetPosition());

            if (blockDamageEffect == null)
                blockDamageEffect = Instantiate(blockDamageEffectPrefab);
            if (damage >= block.durability)
            {
                blockDamageEffect.gameObject.SetActive(false);
                damagedBlock = null;
                block.DestroyBlock(blockInfo);
                return;
            }
            blockDamageEffect.gameObject.SetActive(true);
            blockDamageEffect.transform.position = blockInfo.GetPosition();
            blockDamageEffect.SetSprite(damageSprites[damage * damageSprites.Length / block.durability]);
        }

        /// <summary>
        /// The horizontal direction the player looks along; towardsPlayer gives the opposite, the
        /// way a placed block faces the player.
        /// </summary>
        public Direction GetDirectionFacing(bool towardsPlayer)
        {
            Vector3 forward = Camera.main.transform.forward;
            Direction direction;
            if (Mathf.Abs(forward.x) > Mathf.Abs(forward.z))
                direction = (forward.x > 0) == towardsPlayer ? Direction.Left : Direction.Right;
            else
                direction = (forward.z > 0) == towardsPlayer ? Direction.Back : Direction.Front;
            return direction;
        }

        public void DisableEnableCamera(bool enable)
        {
            foreach (ZalmeRa.MouseLook look in GetComponentsInChildren<ZalmeRa.MouseLook>())
                look.enabled = enable;
        }
    }

    /// <summary>
    /// What moves the player: it keeps whether the player swims or climbs.
    /// </summary>
    public class PlayerMotor : MonoBehaviour
    {
        public bool isSwimming;
        public bool isClimbing;

        public void SetIsSwimming(bool swimming)
        {
            isSwimming = swimming;
        }

        public void SetIsClimbing(bool climbing)
        {
            isClimbing = climbing;
        }
    }

    public class ArrowManager : MonoBehaviour
    {
        public static ArrowManager Instance;

        /// <summary>
        /// Seconds an arrow's collider stays off after the shot, so it does not hit the shooter.
        /// </summary>
        public float FriendlyFire = 0.2f;

        void Start()
        {
            Instance = this;
        }
    }
}
