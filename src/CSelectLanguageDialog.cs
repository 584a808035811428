/*
 * Language picker that moves a highlight over the current or clicked language button and records
 * the clicked choice as a string. Each time it is enabled, the choice is cleared and the highlight
 * returns to the current language. IsChangedLanguage is true only after a click picks a language
 * other than the current one. Applying the change is left to whoever reads
 * GetSelectedLanguageString.
 */
using UnityEngine;
using System.Collections.Generic;

public class CSelectLanguageDialog : MonoBehaviour {

    public CLayerText m_layerTextTitle;
    public List<UnityEngine.UI.Button> m_listLanguageButtons;
    public GameObject m_objSelectedImage;

    /// <summary>
    /// Empty means no button has been clicked since the dialog was last enabled.
    /// </summary>
    private string m_langSelectedLanguageString;

	// Use this for initialization
	void Start () 
    {
        m_layerTextTitle.SetText(CLocalizationManager.Instance.GetLocString("TEXT_SELECT_LANGUAGE"), CLocalizationManager.Instance.GetFont());
	}
	
	// Update is called once per frame
	void Update () 
    {
	}

    void OnEnable()
    {
        Debug.Log("Enabled Select Language Dialog");

        m_langSelectedLanguageString = string.Empty;
        SelectedLanguageButton(CLocalizationManager.Instance.GetCurrentLanguage());
    }

    public void OnClicked_LanguageButton(string strLanguage)
    {
        CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");

        m_langSelectedLanguageString = strLanguage;
        // The string is kept as given; only the highlight uses the language parsed from it.
        SelectedLanguageButton(CLocalizationManager.Instance.GetLanguageWithString(m_langSelectedLanguageString));
    }

    public bool IsChangedLanguage()
    {
        if (m_langSelectedLanguageString.Equals(string.Empty))
        {
            return false;
        }

        if (CLocalizationManager.Instance.GetCurrentLanguage() == CLocalizationManager.Instance.GetLanguageWithString(m_langSelectedLanguageString))
        {
            return false;
        }

        return true;
    }

    public string GetSelectedLanguageString()
    {
        return m_langSelectedLanguageString;
    }

    /// <summary>
    /// The button list order is fixed: index 0 is Japanese, 1 is Korean and 2 is English, so the
    /// list needs at least three entries. Any other language highlights the English button.
    /// </summary>
    void SelectedLanguageButton(Language language)
    {
        Debug.Log(language);

        int nBtnIndex = 0;
        switch(language)
        {
        case Language.japanese:
            nBtnIndex = 0;
            break;
        
        case Language.korean:
            nBtnIndex = 1;
            break;

        case Language.english:
        default:
            nBtnIndex = 2;
            break;
        }
        // The button's local position is copied, so the highlight must share the buttons' parent
        // to line up with them.
        m_objSelectedImage.transform.localPosition = m_listLanguageButtons[nBtnIndex].gameObject.transform.localPosition;
    }
}
