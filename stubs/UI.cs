// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.CanvasGroup): plain state holders, nothing is drawn.
namespace UnityEngine
{
    public sealed class CanvasGroup : Component
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true, m_BlocksRaycasts = true;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] float m_FillAmount = 1f;
        [SerializeField] bool m_RaycastTarget = true;
        Sprite m_OverrideSprite;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; set => m_OverrideSprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
    }

    public class Text : Behaviour
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Color m_Color = new Color(0.196f, 0.196f, 0.196f, 1f);
        [SerializeField] int m_FontSize = 14;
        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public Color color { get => m_Color; set => m_Color = value; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
    }

    public class ScrollRect : Behaviour
    {
        /// <summary>
        /// Unity's ScrollRect works out its normalized positions from the content and viewport
        /// bounds. Here they are plain stored numbers, and content has no effect on them.
        /// </summary>
        [SerializeField] RectTransform m_Content;
        [SerializeField] float m_Vertical = 1f, m_Horizontal;
        public RectTransform content { get => m_Content; set => m_Content = value; }
        public float verticalNormalizedPosition { get => m_Vertical; set => m_Vertical = Mathf.Clamp01(value); }
        public float horizontalNormalizedPosition { get => m_Horizontal; set => m_Horizontal = Mathf.Clamp01(value); }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : Behaviour
    {
        [SerializeField] float m_Spacing;
        [SerializeField] bool m_ChildForceExpandWidth = true, m_ChildForceExpandHeight = true;
        public float spacing { get => m_Spacing; set => m_Spacing = value; }
        public bool childForceExpandWidth { get => m_ChildForceExpandWidth; set => m_ChildForceExpandWidth = value; }
        public bool childForceExpandHeight { get => m_ChildForceExpandHeight; set => m_ChildForceExpandHeight = value; }
    }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    /// <summary>
    /// Unity's Button derives from Selectable and has an onClick event. This stub only stores
    /// interactable, so it has no click to raise.
    /// </summary>
    public class Button : Behaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    }
}
