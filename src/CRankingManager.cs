/*
 * Drives the high-score screen. On Start it builds one score panel per saved history entry,
 * localizes the title and both button labels, and shifts the title down for Korean. The
 * leaderboard and achievement buttons go through CheckAuthenticated, so the game-services UI opens
 * only once the user is signed in, and each click also logs an analytics event. Escape or the back
 * button loads the main scene. Enabling the screen or returning from pause clears local
 * notifications, and pausing schedules one.
 */
using UnityEngine;
using System.Collections.Generic;
using VoxelBusters.NativePlugins;

public class CRankingManager : MonoBehaviour {

	public GameObject m_objScrollView;
    public GameObject m_objHistoryGroup;
	public List<GameObject> m_objHistoryPanel;

    public GameObject m_objBtnLeaderBoard;
    public GameObject m_objBtnAchievement;

    public GameObject m_objBtnLeaderBoardText;
    public GameObject m_objBtnAchievementText;

    public GameObject m_objTextTitle;
    public GameObject m_objPadImage;

    public CRankingManager()
    {

    }

	// Use this for initialization
	void Start () 
    {
        UpdateHistory();

        InitButtons();

        m_objTextTitle.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_HIGHSCORE"), CLocalizationManager.Instance.GetFont());

        if (CLocalizationManager.Instance.GetCurrentLanguage() == Language.korean)
        {
            // Moves the title 14 units down, keeping its x and setting z to 0.
            m_objTextTitle.transform.localPosition = new Vector3(m_objTextTitle.transform.localPosition.x, m_objTextTitle.transform.localPosition.y - 14, 0);
        }
	}

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClicked_Back();
        }
    }

    void InitButtons()
    {
        m_objBtnLeaderBoardText.GetComponent<UnityEngine.UI.Text>().text = CLocalizationManager.Instance.GetLocString("TEXT_GLOBAL_RANKING");
        m_objBtnLeaderBoardText.GetComponent<UnityEngine.UI.Text>().font = CLocalizationManager.Instance.GetFont();

        m_objBtnAchievementText.GetComponent<UnityEngine.UI.Text>().text = CLocalizationManager.Instance.GetLocString("TEXT_ACHIEVEMENT");
        m_objBtnAchievementText.GetComponent<UnityEngine.UI.Text>().font = CLocalizationManager.Instance.GetFont();
    }

    void OnEnable()
    {
        CLocalNotification.Instance.ClearNotificationOnly();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log("OnApplicationPause " + pauseStatus);

        // Going away schedules the come-back reminder; coming back clears it.
        if (pauseStatus)
        {
            CLocalNotification.Instance.CreateNotification();
        }
        else
        {
            CLocalNotification.Instance.ClearNotificationOnly();
        }
    }

    void SocialInit()
    {
    }

    // Runs onSignedIn at once when signed in, else once the asynchronous sign-in succeeds.
    void CheckAuthenticated(System.Action onSignedIn)
    {
        if (NPBinding.GameServices.LocalUser.IsAuthenticated == false)
        {
            Debug.Log("Not Authenticated yet");
            // A failed sign-in only logs the error; onSignedIn does not run and the caller is not
            // told.
            NPBinding.GameServices.LocalUser.Authenticate((bool _success, string _error) => { 
                if (_success)
                {
                    Debug.Log("Sign-In Successfully");
                    Debug.Log("Local User Details : " + NPBinding.GameServices.LocalUser.ToString());
                    onSignedIn();
                }
                else
                {
                    Debug.Log("Sign-In Failed with error " + _error);
                }
            });
        }
        else
        {
            onSignedIn();
        }
    }

	public void OnClicked_Achievement()
	{
        CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
        CheckAuthenticated(() => NPBinding.GameServices.ShowAchievementsUI((string _error) => { Debug.Log("Closed achievement UI." + _error); }));
        // This is logged straight after the request, whether or not sign-in later succeeds.
        CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData(CAnalyticsManager.gameService, "AchievementShow", 1);
	}

	public void OnClicked_GlobalRanking()
	{
        CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
        // Opens one fixed leaderboard with the all-time scope.
        CheckAuthenticated(() => NPBinding.GameServices.ShowLeaderboardUIWithID("<leaderboard-id>", eLeaderboardTimeScope.ALL_TIME,
            (string _error) => { Debug.Log("Closed leaderboard UI." + _error); }));
        CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData(CAnalyticsManager.gameService, "gameCenterShow", 1);
	}

	public void OnClicked_Back()
	{
        CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
		Application.LoadLevel(CSceneManager.Instance.GetSceneName (CSceneManager.SceneType.Main));
	}

	/// <summary>
	/// Lays out nCount panels 364 units apart, sizes the group to fit, and offsets it against a
	/// 1200-unit view. For 5 panels the height is 1820, the group y is -310, and the panels sit at
	/// 730, 366, 2, -362 and -726. For 2 panels the height is 728, the group y is 236, and the
	/// panels sit at 420 and 56.
	/// </summary>
	private void CreateScorePanel(int nCount)
	{
        int nOneObjHeight = 364;
        int nObjHeight = nOneObjHeight * nCount;

        m_objHistoryPanel.Clear();

        RectTransform _transform = m_objHistoryGroup.GetComponent<RectTransform>();
        _transform.sizeDelta = new Vector2(_transform.sizeDelta.x, nObjHeight);
        // Sets the world position with x at 0; the z is replaced by -100 at the end.
        _transform.position = new Vector3(0, - (nObjHeight - 1200) / 2 , 0);

        float fY = 420;
        // With three or fewer panels (at most 1092 units), the first panel stays at 420.
        if (nObjHeight > 1200)
        {
            fY += (nObjHeight - 1200) / 2;
        }

		GameObject obj = Resources.Load ("Score Panel") as GameObject;
		for(int i=0; i<nCount; i++)
		{
			GameObject clone = (GameObject)GameObject.Instantiate(obj);
			clone.transform.SetParent(m_objHistoryGroup.transform);
			clone.transform.localPosition = new Vector3(0, fY - nOneObjHeight * i);
			// SetParent keeps the world scale by default, so the local scale is reset to 1 to
			// match the group.
			clone.transform.localScale = new Vector3 (1,1,1);
            clone.SetActive(true);
			m_objHistoryPanel.Add(clone);
		}

		m_objHistoryGroup.transform.position = new Vector3(m_objHistoryGroup.transform.position.x, m_objHistoryGroup.transform.position.y, -100);
	}

    public void UpdateHistory()
    {
        CHistoryManager.Instance.LoadHistory();
        List<CHistoryManager.History> listHistory = CHistoryManager.Instance.GetHistoryList();

        Debug.Log("UpdateHistory " + listHistory.Count);

        CreateScorePanel(listHistory.Count);
        for(int i=0; i<listHistory.Count; i++)
        {
            // The panels were built from the same count, so index i always exists; each rank is i
            // + 1 in list order.
            m_objHistoryPanel[i].GetComponent<CScorePanel>().SetScoreInfo(i + 1, listHistory[i].nScore, listHistory[i].nTownLevel, listHistory[i].strFilename);
        }
    }
}
