using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A label drawn through its Text; the font is changed only when one is given.
/// </summary>
public class CLayerText : MonoBehaviour
{
    public Text m_uiText;

    public void SetText(string strText, Font font)
    {
        m_uiText.text = strText;
        if (font != null)
        {
            m_uiText.font = font;
        }
    }

    public void SetText(string strText)
    {
        SetText(strText, null);
    }
}
