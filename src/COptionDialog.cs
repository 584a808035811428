/*
 * Drives an options panel. Start sets the sound, notification and language icons from the current
 * state of the music, notification and localization singletons, and fills the four labels with
 * localized text and the localized font. The sound and notification buttons each flip their
 * setting through the owning manager and swap the matching icon. The language button opens a child
 * dialog, whose close handler either commits a changed language and reloads the main scene or
 * simply hides the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class COptionDialog : MonoBehaviour
{
    #region unity serializable fields
    public Image m_uiImgSound;
    public Image m_uiImgAlarm;
    public Image m_uiImgLanguage;

    public CLayerText m_textTitle;
    public CLayerText m_textSound;
    public CLayerText m_textNotification;
    public CLayerText m_textLanguage;

    /// <summary>
    /// The close handler reads a CSelectLanguageDialog component from this object to learn whether
    /// the selection changed and which language string was chosen.
    /// </summary>
    public GameObject m_objSelectedLanguageDialog;
    #endregion

    #region unity methods
    private void Start()
    {
        if (CMusicManager.Instance.IsSoundOn)
        {
            m_uiImgSound.sprite = Resources.Load("UI/icon_sound_on", typeof(Sprite)) as Sprite;
        }
        else
        {
            m_uiImgSound.sprite = Resources.Load("UI/icon_sound_off", typeof(Sprite)) as Sprite;
        }

        if (CLocalNotification.Instance.IsNotificationOn)
        {
            m_uiImgAlarm.sprite = Resources.Load("UI/icon_noti_on", typeof(Sprite)) as Sprite;
        }
        else
        {
            m_uiImgAlarm.sprite = Resources.Load("UI/icon_noti_off", typeof(Sprite)) as Sprite;
        }

        SetLanguageButtonIcon();

        m_textTitle.SetText(CLocalizationManager.Instance.GetLocString("TEXT_OPTIONS"), CLocalizationManager.Instance.GetFont());
        m_textSound.SetText(CLocalizationManager.Instance.GetLocString("TEXT_SOUND"), CLocalizationManager.Instance.GetFont());
        m_textNotification.SetText(CLocalizationManager.Instance.GetLocString("TEXT_NOTIFICATION"), CLocalizationManager.Instance.GetFont());
        m_textLanguage.SetText(CLocalizationManager.Instance.GetLocString("TEXT_LANGUAGE"), CLocalizationManager.Instance.GetFont());
    }

    private void Update()
    {
    }
    #endregion

    #region public method
    public void Onclicked_Language()
    {
        CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");

        m_objSelectedLanguageDialog.SetActive(true);
    }

    public void OnClicked_CloseSelectLanguageDialog()
    {
        CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");

        // A changed selection is stored through the localization manager, and the main scene is
        // then reloaded so every label is rebuilt in the new language. An unchanged selection only
        // hides the dialog.
        if (m_objSelectedLanguageDialog.GetComponent<CSelectLanguageDialog>().IsChangedLanguage())
        {
            Debug.Log("Changed Language!");
            CLocalizationManager.Instance.SetCurrentLanguageString(m_objSelectedLanguageDialog.GetComponent<CSelectLanguageDialog>().GetSelectedLanguageString(), true);
            Application.LoadLevel(CSceneManager.Instance.GetSceneName(CSceneManager.SceneType.Main));
        }
        else
        {
            m_objSelectedLanguageDialog.SetActive(false);
        }
    }

    private void SetLanguageButtonIcon()
    {
        // The sprite path comes from the localization manager for the current language, so the
        // icon always matches the language active when Start ran.
        m_uiImgLanguage.sprite = Resources.Load(CLocalizationManager.Instance.GetLanguageImagePath(CLocalizationManager.Instance.GetCurrentLanguage()), typeof(Sprite)) as Sprite;
    }

    public void OnClicekd_Alarm()
    {
        CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");

        // The current flag decides both steps: when notifications are on, the off icon is shown
        // and they are switched off, and the reverse when they are off.
        if (CLocalNotification.Instance.IsNotificationOn)
        {
            m_uiImgAlarm.sprite = Resources.Load("UI/icon_noti_off", typeof(Sprite)) as Sprite;
            CLocalNotification.Instance.NotificationOnOff(false);
        }
        else
        {
            m_uiImgAlarm.sprite = Resources.Load("UI/icon_noti_on", typeof(Sprite)) as Sprite;
            CLocalNotification.Instance.NotificationOnOff(true);
        }

        // Resizes the Image to the new sprite's pixel size, so on and off icons of different
        // dimensions are not stretched.
        m_uiImgAlarm.SetNativeSize();
    }

    public void OnClicked_Sound()
    {
        // The new state is computed before anything changes. For example, IsSoundOn true gives
        // isSoundOn false, so the off icon loads and SetSoundOnOff(false) runs.
        bool isSoundOn = !CMusicManager.Instance.IsSoundOn;

        if (isSoundOn)
        {
            m_uiImgSound.sprite = Resources.Load("UI/icon_sound_on", typeof(Sprite)) as Sprite;
            CMusicManager.Instance.SetSoundOnOff(true);
        }
        else
        {
            m_uiImgSound.sprite = Resources.Load("UI/icon_sound_off", typeof(Sprite)) as Sprite;
            CMusicManager.Instance.SetSoundOnOff(false);
        }

        // Called after the toggle, so the click effect goes through the manager with the new
        // setting already applied.
        CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");

        m_uiImgSound.SetNativeSize();
    }
    #endregion
}
