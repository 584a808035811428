using UnityEngine;

/// <summary>
/// Effect sounds. The sound option is kept in PlayerPrefs and is on at first; effects play only
/// while it is on. Kept across scenes.
/// </summary>
public class CMusicManager : MonoBehaviour
{
    private static CMusicManager g_Instance = null;
    public static CMusicManager Instance
    {
        get
        {
            if (g_Instance == null)
            {
                g_Instance = FindObjectOfType(typeof(CMusicManager)) as CMusicManager;

                if (g_Instance == null)
                {
                    g_Instance = new GameObject("Music Manager").AddComponent<CMusicManager>();
                    DontDestroyOnLoad(g_Instance.gameObject);
                }
            }
            return g_Instance;
        }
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
