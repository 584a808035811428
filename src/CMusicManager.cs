using UnityEngine;

/// <summary>
/// Effect sounds. The sound option is kept in PlayerPrefs and is on at first; effects play only
/// while it is on. Kept across scenes.
/// </summary>
public class CMusicManager : CSingletonGameObj<CMusicManager>
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    private AudioSource m_audioEffect;

    public bool IsSoundOn
    {
        get { return PlayerPrefs.GetInt("SoundOn", 1) == 1; }
    }

    public void SetSoundOnOff(bool bOn)
    {
        PlayerPrefs.SetInt("SoundOn", bOn ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void PlayerEffect(string strPath)
    {
        if (!IsSoundOn)
        {
            return;
        }

        if (m_audioEffect == null)
        {
            m_audioEffect = gameObject.AddComponent<AudioSource>();
        }
        m_audioEffect.PlayOneShot(Resources.Load(strPath, typeof(AudioClip)) as AudioClip);
    }
}
