using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game over dialog's best score and score.
/// </summary>
public class CScoreBoard : MonoBehaviour
{
    public Text m_uiTextBestScore;
    public Text m_uiTextScore;

    public void UpdateScore(int nBestScore, int nScore)
    {
        m_uiTextBestScore.text = string.Format("{0:N0}", nBestScore);
        m_uiTextScore.text = string.Format("{0:N0}", nScore);
    }
}
