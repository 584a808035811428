using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A building block of the board: its property (colour), whether it is a base block, its level
/// with the level's sprite, and a level label. An empty cell has level -1.
/// </summary>
public class CBlock : MonoBehaviour
{
    public enum Property
    {
        Green,
    }

    public Text m_uiTextLevel;

    private Property m_nProperty = Property.Green;
    private int m_nLevel = -1;

    public bool IsBaseBlock { get; set; }

    public BlockItemType ItemType { get; set; }

    public int Level
    {
        get { return m_nLevel; }
    }

    public void SetProperty(Property nProperty)
    {
        m_nProperty = nProperty;
        RefreshSprite();
    }

    public void SetLevel(int nLevel, bool bAnimated)
    {
        m_nLevel = nLevel;
        RefreshSprite();

        if (bAnimated)
        {
            transform.localScale = new Vector3(1.2f, 1.2f, 1f);
            LeanTween.scale(gameObject, new Vector3(1f, 1f, 1f), 0.2f).setEase(LeanTweenType.easeOutQuad);
        }
    }

    public void SetLevelLabel(int nLevel)
    {
        m_uiTextLevel.text = string.Format("Lv.{0}", nLevel + 1);
    }

    private void RefreshSprite()
    {
        SpriteRenderer srBlock = GetComponent<SpriteRenderer>();
        if (m_nLevel < 0)
        {
            srBlock.sprite = null;
            return;
        }
        // Base blocks have their own art: the ground the first buildings stand on.
        string strKind = IsBaseBlock ? "base" : m_nProperty.ToString().ToLowerInvariant();
        srBlock.sprite = Resources.Load(string.Format("Block/img_block_{0}_{1:D2}", strKind, m_nLevel), typeof(Sprite)) as Sprite;
    }
}
