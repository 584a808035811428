using UnityEngine;

/// <summary>
/// A group of blocks the player drags onto the board. In the tutorial only one group takes
/// touches, and it is led to a target block.
/// </summary>
public class CBlockGroup : MonoBehaviour
{
    public enum BlockType
    {
        Single,
    }

    private CBlock m_clsTutorialTarget;
    private bool m_bTouchEnable = true;

    public void SetTutorialTarget(CBlock clsTarget)
    {
        // The old target stops blinking; the new one blinks until it is reached.
        if (m_clsTutorialTarget != null)
        {
            LeanTween.cancel(m_clsTutorialTarget.gameObject);
            m_clsTutorialTarget.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
        }

        m_clsTutorialTarget = clsTarget;

        if (m_clsTutorialTarget != null)
        {
            LeanTween.color(m_clsTutorialTarget.gameObject, new Color(1f, 1f, 1f, 0.5f), 0.5f).setLoopPingPong();
        }
    }

    /// <summary>
    /// A group that takes no touches is drawn dimmed.
    /// </summary>
    public void SetTouchEnable(bool bEnable)
    {
        m_bTouchEnable = bEnable;

        float fColor = m_bTouchEnable ? 1f : 0.5f;
        GetComponent<SpriteRenderer>().color = new Color(fColor, fColor, fColor, 1f);
    }
}
