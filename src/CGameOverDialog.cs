/*
 * Runs the end-of-round dialog. On start it sets the share icon, fills the localized button labels
 * and decides whether to show a pulsing "free" or "new" badge. A caller first invokes ShowResult,
 * which picks the game-over or tutorial-clear title and button art, stores the ranking and whether
 * the score reached the best, sends both scores to the score board, and hides the picture, board,
 * rank and best marker. ShowResult also shows or hides a bobbing bonus-coin icon animated with
 * LeanTween. CapturePasted then shows the screenshot and the hidden parts, using the state
 * ShowResult stored.
 */
using UnityEngine;
using UnityEngine.UI;

public class CGameOverDialog : MonoBehaviour  {

	public	Image		m_uiImageResult;

	public	GameObject	m_objScoreBoard;

	public	GameObject	m_objTitleText;
	public	GameObject	m_objBestImage;
	public	GameObject	m_objRankText;
	public	GameObject	m_objReconstructText;

	public	GameObject	m_objShare;


	public	Image		m_uiBtnReconstruct;

	public	Image		m_uiImageShare;

	public	Image		m_uiImageBonusCoin;
	public	Image		m_uiImageBonusCoinChildren;

	public	GameObject	m_objNewImage;

	// 다국어
	public	GameObject	m_objTextPopulation;
	public	GameObject	m_objTextBtnHighscore;
	public	GameObject	m_objTextBtnShare;
	public	GameObject	m_objTextBtnHome;
	public	GameObject	m_objTextBtnItemShop;


	/// <summary>
	/// Set by ShowResult and read by CapturePasted; -1 means no rank text is shown.
	/// </summary>
	private int			m_nRanking;

	/// <summary>
	/// True when the new score equals or beats the stored best, for example best 100 and score 100.
	/// </summary>
	private bool		m_bBestScore;

	/// <summary>
	/// LeanTween id of the bonus-coin bob, so that StopBonusCoinAlert can cancel it.
	/// </summary>
	private int			m_nBonusCoinTweenId;

	void Start()
	{
		// 공통
		m_uiImageShare.sprite = Resources.Load("UI/icon_share_aos", typeof(Sprite)) as Sprite;

		InitLocalizationText();
		ShowEventImage();
	}
	
	void Update() {
	}

	// 글씨 가져오기
	void InitLocalizationText()
	{
		m_objTextPopulation.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_POPULATION"), CLocalizationManager.Instance.GetFont() );
		m_objTextBtnHighscore.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_HIGHSCORE"), CLocalizationManager.Instance.GetFont() );
		m_objTextBtnShare.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_SHARE"), CLocalizationManager.Instance.GetFont() );
		m_objTextBtnHome.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_HOME"), CLocalizationManager.Instance.GetFont() );
		m_objTextBtnItemShop.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_SHOP"), CLocalizationManager.Instance.GetFont() );

	}


     // 이벤트 이미지
     void ShowEventImage()
     {
         // The badge is hidden for the first five plays, or when both the theme and deco flags
         // equal 1 and no free item is ready. For example, PlayCount 7 with the deco flag at 0
         // goes to the else branch.
         if (PlayerPrefs.GetInt("PlayCount") < 5 || ( PlayerPrefs.GetInt(CTypeDef.Instance.m_strThemeNewSave) == 1 && PlayerPrefs.GetInt(CTypeDef.Instance.m_strDecoNewSave) == 1 && !CItemManager.Instance.IsReadyFreeItem() ) )
		{
			m_objNewImage.gameObject.SetActive(false);
		}
		else
		{
			if( CItemManager.Instance.IsReadyFreeItem())
			{
				m_objNewImage.GetComponent<Image>().sprite = Resources.Load("UI/img_free", typeof(Sprite)) as Sprite;
			}
			else
			{
				m_objNewImage.GetComponent<Image>().sprite = Resources.Load("UI/img_new", typeof(Sprite)) as Sprite;
			}
			m_objNewImage.gameObject.SetActive(true);
			// N텍스트 박박이기.
			 LeanTween.scale(m_objNewImage,new Vector3(1.1f,1.1f,1),1.0f).setLoopPingPong().setEase(LeanTweenType.easeInElastic);
		}
     }

	//---[ Show ]-------------------------------------------------------
	void SmashGameObject(GameObject obj, Vector2 vecSrc, Vector2 vecDst, float fTime)
	{
	}

	public void ShowResult(int nBestScore, int nScore, int nTownLevel, int nRanking, Sprite sprCapture, bool bTutorialStage = false) {

		CMusicManager.Instance.PlayerEffect("Sounds/camera-shutter-click-01");
		// 단순 Tutorial 스테이지 장애물만 부수고 넘어갈시에,
		if (bTutorialStage)
		{
			m_objTitleText.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_CLEAR"), CLocalizationManager.Instance.GetFont());
			m_objReconstructText.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_NEXT"), CLocalizationManager.Instance.GetFont());
			m_uiBtnReconstruct.GetComponent<Image>().sprite = Resources.Load("UI/icon_play", typeof(Sprite)) as Sprite;
			m_uiBtnReconstruct.GetComponent<Image>().SetNativeSize();
		}
		else
		{
			Debug.Log("ShowResult : "+CLocalizationManager.Instance.GetLocString("TEXT_GAMEOVER"));
			m_objTitleText.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_GAMEOVER"), CLocalizationManager.Instance.GetFont() );
			m_objReconstructText.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_RETRY"), CLocalizationManager.Instance.GetFont() );
			m_uiBtnReconstruct.GetComponent<Image>().sprite = Resources.Load("UI/icon_retry", typeof(Sprite)) as Sprite;
			m_uiBtnReconstruct.GetComponent<Image>().SetNativeSize();
		}


		// Both values are kept because CapturePasted runs later and needs them to show the rank
		// and pick the sound.
		m_nRanking = nRanking;

		m_bBestScore = (nBestScore <= nScore);

      	m_objScoreBoard.GetComponent<CScoreBoard>().UpdateScore(nBestScore, nScore);

		// These stay hidden until CapturePasted supplies the screenshot.
		m_uiImageResult.gameObject.SetActive(false);

		m_objScoreBoard.SetActive(false);
		m_objRankText.SetActive(false);
		m_objBestImage.SetActive(false);

		if(CTypeDef.Instance.m_bUseCoin)
		{
			// The icon shows if either coin check passes. If the false check passes, airplane_01
			// is used, even when both pass. If only the true check passes, airplane_02 is used.
			if(CCoinManager.Instance.IsNeedShowBonusCoin(true) || CCoinManager.Instance.IsNeedShowBonusCoin(false))
			{
				m_uiImageBonusCoin.gameObject.SetActive(true);
				if(CCoinManager.Instance.IsNeedShowBonusCoin(false))
				{
					m_uiImageBonusCoinChildren.sprite = Resources.Load("UI/AD_airplane_01_stroke", typeof(Sprite)) as Sprite;
				}
				else
				{
					m_uiImageBonusCoinChildren.sprite = Resources.Load("UI/AD_airplane_02_stroke", typeof(Sprite)) as Sprite;
				}

				StartBonusCoinAlert();
			}
			else
			{
				StopBonusCoinAlert();
				m_uiImageBonusCoin.gameObject.SetActive(false);
			}

		}
		else
		{
			StopBonusCoinAlert();
			m_uiImageBonusCoin.gameObject.SetActive(false);
		}
	}

	void StartBonusCoinAlert()
	{
		// The icon starts at local y 125 and ping-pongs to 140, a 15-unit bob taking 0.75 seconds
		// each way.
		m_uiImageBonusCoin.gameObject.transform.localPosition = new Vector3(0f, 125f, 0f); // 50 + 75(130) / 2
		m_nBonusCoinTweenId = LeanTween.moveLocalY(m_uiImageBonusCoin.gameObject, 140f, 0.75f ).id; // 50 + 75(130) / 2 + 5
		LeanTween.description(m_nBonusCoinTweenId).setLoopPingPong().setEase(LeanTweenType.easeInOutCubic);
	}

	void StopBonusCoinAlert()
	{
		// Does nothing when the stored id is -1. Otherwise it cancels the tween only if LeanTween
		// still returns a description for that id.
		if(m_nBonusCoinTweenId == -1) return;
		LTDescr descr = LeanTween.description(m_nBonusCoinTweenId);
		if(descr != null) descr.cancel();

		// Puts the scale back to 1, in case it was changed while the tween ran.
		m_uiImageBonusCoin.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);

	}
	
	/// <summary>
	/// Needs ShowResult to run first, because it reads m_nRanking and m_bBestScore.
	/// </summary>
	public void CapturePasted(Sprite sprCapture)
	{
		m_uiImageResult.sprite = sprCapture;
		m_uiImageResult.gameObject.SetActive(true);

		m_objBestImage.SetActive(true);

		m_objScoreBoard.SetActive(true);

		if(m_nRanking != -1)
		{
			// The text is the localized rank label, a space and the number; ranking 3 gives the
			// label followed by " 3".
			m_objRankText.GetComponent<CLayerText>().SetText(string.Format("{0} {1}", CLocalizationManager.Instance.GetLocString("TEXT_RANK"), m_nRanking), CLocalizationManager.Instance.GetFont() );
			m_objRankText.SetActive(true);
		}
		// The best marker and the sound both depend on m_bBestScore. This overrides the
		// unconditional activation above.
		if(m_bBestScore)
		{
			CMusicManager.Instance.PlayerEffect("Sounds/GameOverPopupBest");
			m_objBestImage.SetActive(true);
		}
		else
		{
			CMusicManager.Instance.PlayerEffect("Sounds/GameOverPopup");
			m_objBestImage.SetActive(false);
		}
	}
}
