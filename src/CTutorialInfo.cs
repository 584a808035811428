using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tutorial helper's speech: ShowTutorialInfo(n) shows the line TEXT_TUTORIAL_INFO_n.
/// </summary>
public class CTutorialInfo : MonoBehaviour
{
    public Text m_uiTextInfo;

    public void ShowTutorialInfo(int nInfo)
    {
        m_uiTextInfo.text = CLocalizationManager.Instance.GetLocString(string.Format("TEXT_TUTORIAL_INFO_{0}", nInfo));
        m_uiTextInfo.font = CLocalizationManager.Instance.GetFont();
        gameObject.SetActive(true);
    }
}
