using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the ranking ("Score Panel" prefab): rank, score, the town level's badge and name, and
/// the screenshot saved with the score.
/// </summary>
public class CScorePanel : MonoBehaviour
{
    public Text m_uiTextRank;
    public Text m_uiTextScore;
    public Text m_uiTextTownName;
    public Image m_uiImageBadge;
    public Image m_uiImageScreenShot;

    public void SetScoreInfo(int nRank, int nScore, int nTownLevel, string strFilename)
    {
        m_uiTextRank.text = string.Format("{0}", nRank);
        m_uiTextScore.text = string.Format("{0:N0}", nScore);

        // Badges are numbered from 1, town levels from 0, as in CTownLevelupDialog.
        m_uiImageBadge.sprite = Resources.Load(string.Format("Badge/badge_{0:D3}", nTownLevel + 1), typeof(Sprite)) as Sprite;
        m_uiTextTownName.text = CLocalizationManager.Instance.GetLocString(string.Format("TEXT_TOWN_NAME_LV{0}", nTownLevel));
        m_uiTextTownName.font = CLocalizationManager.Instance.GetFont();

        // Only the file name is kept and looked up in persistentDataPath, as CMainManager does.
        string strPath = Application.persistentDataPath + "/" + Path.GetFileName(strFilename ?? string.Empty);
        if (!File.Exists(strPath))
        {
            m_uiImageScreenShot.gameObject.SetActive(false);
            return;
        }

        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(strPath));
        m_uiImageScreenShot.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        m_uiImageScreenShot.sprite.name = strFilename;
        m_uiImageScreenShot.gameObject.SetActive(true);
    }
}
