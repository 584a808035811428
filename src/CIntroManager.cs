/*
 * Runs the intro scene. It uses the 1080x1920 splash sprite on full-HD-ratio screens, initialises
 * notifications, localization and achievements, and starts game-services sign-in. It then loads
 * the tutorial on first play or the main scene otherwise. The backup dialog's buttons lead either
 * to the game scene with a forced backup load or to the main scene.
 */
using System.Collections;
using System.Collections.Generic;
using VoxelBusters.NativePlugins;
using UnityEngine;
using UnityEngine.UI;

public class CIntroManager : MonoBehaviour {

    public Image m_uiImageSplash;
    public GameObject m_objLoadingDialog;
    public GameObject m_objBackupExistDialog;

    // Use this for initialization
    void Start()
    {
        if (CScreen.Instance.IsFullHdRatio)
        {
            m_uiImageSplash.sprite = Resources.Load("splash_1080x1920", typeof(Sprite)) as Sprite;
            m_uiImageSplash.SetNativeSize();
        }

        CLocalNotification.Instance.CreateNotification();

        CLocalizationManager.Instance.LoadLocalizationInfos();

        CAchievementManager.Instance.InitListAchievementInfos();

        StartCoroutine(AuthToGPGS());

        // A missing PlayCount key reads as 0, so a fresh install reaches the tutorial after 0.5
        // seconds and later runs reach the main scene after 1 second.
        int nPlayCount = PlayerPrefs.GetInt("PlayCount");

        if (nPlayCount == 0)
        {
            StartCoroutine(ChangeScene(CSceneManager.Instance.GetSceneName(CSceneManager.SceneType.Tutorial), 0.5f));
        }
        else
        {
            StartCoroutine(ChangeScene(CSceneManager.Instance.GetSceneName(CSceneManager.SceneType.Main), 1f));
        }
    }

    public void OnClicked_Continue(bool bContinue)
    {
        if (bContinue)
        {
            // IntroLoading is set before activation because OnEnable reads it during
            // SetActive(true) to choose the cyan, undimmed style.
            m_objLoadingDialog.GetComponent<CLoadingDialog>().IntroLoading = true;
            m_objLoadingDialog.SetActive(true);

            // The flag stays in PlayerPrefs for the game scene to read, and that scene loads with
            // no delay.
            PlayerPrefs.SetInt("ForceLoadBackup", 1);
            StartCoroutine(ChangeScene(CSceneManager.Instance.GetSceneName(CSceneManager.SceneType.Game), 0f));
        }
        else
        {
            StartCoroutine(ChangeScene(CSceneManager.Instance.GetSceneName(CSceneManager.SceneType.Main), 1f));
        }
        m_objBackupExistDialog.SetActive(false);
    }

    IEnumerator AuthToGPGS()
    {    
        // Yielding first moves the sign-in check out of the frame that runs Start.
        yield return new WaitForSeconds(0.0f);

        if (!NPBinding.GameServices.LocalUser.IsAuthenticated)
        {
            Debug.Log("Not Authenticated yet");

            NPBinding.GameServices.LocalUser.Authenticate((bool _success, string _error) => {
                if (_success) {
                    Debug.Log("Sign-In Successfully");
                    Debug.Log("Local User Details : " + NPBinding.GameServices.LocalUser.ToString());

                    //Analytics 연동
                    CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData(CAnalyticsManager.gameService, "playStoreLogin", 1);
                } else {
                    Debug.Log("Sign-In Failed with error " + _error);
                }
            });
        }
    }


    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator ChangeScene(string strScene, float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        AsyncOperation asyncLoadLevel = Application.LoadLevelAsync(strScene);
        yield return asyncLoadLevel;
    }

    private bool CheckBackup()
    {
        List<BlockInfo> listBlockInfo;
        int nShuffleCount;
        bool bAdWatch;
        int nTownLevel;

        // Only whether the backup loads matters; the out values are discarded.
        if (!CPlayBackup.Instance.LoadBackup(true, out listBlockInfo, out nTownLevel, out nShuffleCount, out bAdWatch))
        {
            return false;
        }
        return true;
    }

}
