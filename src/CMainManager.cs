/*
 * Runs the main menu scene. Start fills in localized labels and tries to show the saved town
 * screenshot for the current skin, with placeholder art if there is none. It then sets up the coin
 * display, the review prompt, the bonus-coin plane, the option button row, the first-plays touch
 * guide and the "new"/"free" badge. Update pulses the play button every three seconds and maps
 * Escape to closing the review dialog or quitting. The button handlers play a click sound, then
 * open dialogs, URLs or scenes. The PlayerPrefs keys PlayCount, RequestReviewCount,
 * PlayCountAtPrevRequestReview and ForceLoadBackup carry state between this scene and the rest of
 * the game.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

/// <summary>
/// The public object and UI fields are never assigned in this class, so they must all be set on the
/// component in the scene before Start runs.
/// </summary>
public class CMainManager : MonoBehaviour 
{
	public 	Image		m_uiImgLocalTitle;
	/// <summary>
	/// ShowHighScore uses this renderer's existing sprite height as the reference size when it
	/// swaps in the screenshot, so a sprite must already be set.
	/// </summary>
	public 	SpriteRenderer	m_sprHighScore;

	public 	Image 		m_uiIconShare;

	public	GameObject	m_objLoading;
	public	GameObject	m_objPadImage;
	public 	GameObject	m_objReviewDialog;
	public 	GameObject	m_objOptionDialog;

	public 	GameObject	m_objCanvasParent;
	
	public 	GameObject	m_objPlayButton;	
	public 	GameObject	m_objPlaySubButtons;	
	public 	GameObject	m_objPremiumVersion;
	public	GameObject	m_objPremiumVersionDialog;

	public	GameObject	m_objOptionPanel;
	/// <summary>
	/// AlignOptionButtons lays these out left to right in array order, centred on the panel and 200
	/// units apart.
	/// </summary>
	public	GameObject[]	m_objOptionButtons;

	public 	GameObject	m_objMountain;

	public 	GameObject	m_objButtonGroup;

	public 	GameObject	m_objNewImage;

	//Temp Object
	public 	GameObject	m_objCityTempImg;
	public 	GameObject	m_objCityTempText;

	/// <summary>
	/// Built from a prefab on the first InitCoinInfo call, then reused and handed to the coin
	/// manager.
	/// </summary>
	private GameObject	m_objCoinView = null;
	/// <summary>
	/// Built on demand in CheckShowCoinBonus; while it is null, OnClickedBonusCoinButton does
	/// nothing.
	/// </summary>
	private GameObject	m_objCoinBonus = null;

	public GameObject	m_objTextBuild;
	public GameObject	m_objTextYourTown;
	public GameObject 	m_objTextHighscore;
	public GameObject	m_objTextItemShop;
	public GameObject	m_objTextReview;	
	public GameObject	m_objTextShare;	
	public GameObject	m_objTextOption;
	public GameObject	m_objTextMoreGames;
	public GameObject	m_objTextReviewTitle;
	public GameObject	m_objTextReviewDesc;
	public GameObject	m_objTextNotNow;
	public GameObject	m_objTextOk;
	public GameObject	m_objTextNewGame;
	public GameObject	m_objTextContinue;

	/// <summary>
	/// Created by ShowTouchGuide and released by HideTouchGuide, so at most one guide is tracked at
	/// a time.
	/// </summary>
	private	CTouchGuide	m_clsTouchGuide = null;
	private	VoxelBusters.NativePlugins.WebView	m_clsWebView = null;
	
	/// <summary>
	/// Accumulates frame time for the play-button pulse in Update.
	/// </summary>
	private float 	m_fEventTime;
	/// <summary>
	/// Id of the looping ping-pong tween on the premium button, kept so HidePremiumButton can
	/// cancel it.
	/// </summary>
	private int 	m_nPremiumBtnTweenId;

	void Start () 
	{
		m_uiIconShare.sprite = Resources.Load("UI/icon_share_aos", typeof(Sprite)) as Sprite;
		 
		CAdManager.Instance.Initialize();
		InitLocalizationText();

		// With no screenshot to show, the placeholder art appears; PlayCount 0, which is also what
		// GetInt returns when the key is missing, picks the first-time message.
		if( !ShowHighScore() )
		{
			m_objCityTempImg.SetActive(true);
			m_objCityTempText.SetActive(true);	
			
			if( PlayerPrefs.GetInt("PlayCount") == 0 )
			{
				m_objCityTempText.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_MAIN_EMPTY_BUILDING_TEXT_2"), CLocalizationManager.Instance.GetFont());
			}
			else
			{
				m_objCityTempText.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_MAIN_EMPTY_BUILDING_TEXT_1"), CLocalizationManager.Instance.GetFont());
			}
		}
		
		InitCoinInfo();
		
		CheckShowReview();
		// The bonus-coin plane is only considered when coins are enabled, which matches
		// InitCoinInfo returning early in the same case.
		if( CTypeDef.Instance.m_bUseCoin == true )
		{
			CheckShowCoinBonus();
		}
				
		AlignOptionButtons();
		
		// The touch guide appears on the first three plays: after 2 seconds when PlayCount is 0,
		// and after 10 seconds when it is 1 or 2.
		if( PlayerPrefs.GetInt("PlayCount") < 3 )
		{	
			float	fDelay = 2f;
			if( PlayerPrefs.GetInt("PlayCount") > 0 )
				fDelay = 10f;
			
			ShowTouchGuide( fDelay );
		}

		ShowNewImage();
	}

	/// <summary>
	/// Returns whether a backup loads; the out values are discarded. OnClicked_Play uses a true
	/// result to offer the continue/new-game buttons instead of starting straight away.
	/// </summary>
	private bool CheckBackup()
	{
		List<BlockInfo> list;	
		int		nShuffleCount;
		bool	bAdWatch;
		int		nTownLevel;		
		if( CPlayBackup.Instance.LoadBackup( true, out list, out nTownLevel, out nShuffleCount, out bAdWatch ) == false )
			return false;

		return true;
	}
		
	void Update () 
	{	
		m_fEventTime += Time.deltaTime;
		if( m_fEventTime > 3f )
		{
			ActionPlayButton();
			// Subtracting keeps the leftover time so pulses stay 3 seconds apart; for example,
			// 3.02 accumulated fires once and leaves 0.02.
			m_fEventTime -= 3f;
		}
		
		if (Input.GetKeyDown(KeyCode.Escape)) 
		{
			// Escape closes the review dialog through the same handler as "not now", so the "no"
			// analytics event is also sent; any other time it quits, whatever other dialog is
			// open.
			if( m_objReviewDialog.activeSelf == true )
			{
				OnClicked_ReviewNo();
			}				
			else
			{	
				Application.Quit();
			}
		}
	}
	
	private void InitLocalizationText()
	{
		// An empty localized filename hides the title image; otherwise that string is used as the
		// Resources path of the title sprite.
		if( CLocalizationManager.Instance.GetLocString("FILENAME_GAMETITLE").Equals(string.Empty) == true )
		{
			m_uiImgLocalTitle.gameObject.SetActive( false );
		}
		else
		{
			m_uiImgLocalTitle.sprite = Resources.Load(CLocalizationManager.Instance.GetLocString("FILENAME_GAMETITLE"), typeof(Sprite)) as Sprite;
		}
		
		m_objTextBuild.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_BUILD"), CLocalizationManager.Instance.GetFont());
		m_objTextYourTown.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_YOUR_TOWN"), CLocalizationManager.Instance.GetFont());
		m_objTextHighscore.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_HIGHSCORE"), CLocalizationManager.Instance.GetFont());
		m_objTextItemShop.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_SHOP"), CLocalizationManager.Instance.GetFont());
		m_objTextReview.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_REVIEW"), CLocalizationManager.Instance.GetFont());
		m_objTextShare.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_SHARE"), CLocalizationManager.Instance.GetFont());
		m_objTextMoreGames.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_MORE_GAMES"), CLocalizationManager.Instance.GetFont());
		m_objTextOption.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_OPTIONS"), CLocalizationManager.Instance.GetFont());
		m_objTextReviewTitle.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_REVIEW_TITLE"), CLocalizationManager.Instance.GetFont());
		// These labels use a plain Text component rather than CLayerText, so text and font are set
		// in two steps.
		m_objTextReviewDesc.GetComponent<Text>().text = CLocalizationManager.Instance.GetLocString("TEXT_REVIEW_DESC");
		m_objTextReviewDesc.GetComponent<Text>().font = CLocalizationManager.Instance.GetFont();
		m_objTextNotNow.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_NOT_NOW"), CLocalizationManager.Instance.GetFont());
		m_objTextOk.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_OK"), CLocalizationManager.Instance.GetFont());

		m_objTextNewGame.GetComponent<Text>().text = CLocalizationManager.Instance.GetLocString("TEXT_NEW_GAME");
		m_objTextNewGame.GetComponent<Text>().font = CLocalizationManager.Instance.GetFont();
		m_objTextContinue.GetComponent<Text>().text = CLocalizationManager.Instance.GetLocString("TEXT_CONTINUE");
		m_objTextContinue.GetComponent<Text>().font = CLocalizationManager.Instance.GetFont();
	}
	
	void OnEnable() 
	{
		// Pending notifications are cleared whenever this menu becomes active, matching the resume
		// branch of OnApplicationPause.
		CLocalNotification.Instance.ClearNotificationOnly();
    }

    void OnApplicationPause(bool pauseStatus) 
	{
        // Going away schedules the come-back reminder; coming back clears it.
        if ( pauseStatus ) 
		{
			CLocalNotification.Instance.CreateNotification();
        } 
		else
		{
			CLocalNotification.Instance.ClearNotificationOnly();
		}
    }
	
	private void InitCoinInfo()
	{
		if( CTypeDef.Instance.m_bUseCoin == false )
			return;
		
		// The coin view is instantiated only once; later calls just reactivate it and register it
		// again with the coin manager.
		if( m_objCoinView == null )
		{
			var original = Resources.Load("Prefabs/CoinView") as GameObject;
			m_objCoinView = Instantiate(original) as GameObject;
			
			m_objCoinView.transform.SetParent( m_objCanvasParent.transform );
			// The position is in the canvas parent's local units, set after parenting so it is
			// relative to that canvas.
			m_objCoinView.transform.localPosition = new Vector3(380f, 880f, 0f);
			m_objCoinView.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		
		m_objCoinView.SetActive( true );
		
		CCoinManager.Instance.SetCoinView( m_objCoinView );
	}
	
	private void AlignOptionButtons()
	{		
		// With this flag false, the else branch below shrinks the panel and spreads the buttons
		// over the space the premium button would take.
		bool	bHasPremiumVersion = false;
		
		m_objOptionPanel.transform.localPosition = GetOptionPanelPosition(false);
		
		// 프리미엄 버전 구매 버튼은 제거함.
		m_objPremiumVersion.SetActive( false );
		
		if( bHasPremiumVersion )
		{
			StartCoroutine( ShowPremiumButton(0.1f) );		
		}
		else
		{
			RectTransform	rectPanelView = m_objOptionPanel.GetComponent<Image>().rectTransform;
			rectPanelView.sizeDelta = new Vector2(860f, 212f);		// Premium 버튼 사이즈 만큼 줄임.
			
			int nBtnCount = m_objOptionButtons.Length;
			int nBtnSize = 200;
			// The first button's offset is in button widths, for example 4 buttons give -1.5 and x
			// positions of -300, -100, 100 and 300; 5 buttons give -400 to 400 in steps of 200.
			float fXPos = -(nBtnCount * 0.5f - 0.5f);
			for( int i = 0; i < nBtnCount; i++ )
			{
				m_objOptionButtons[i].transform.localPosition = new Vector3( (fXPos + i) * nBtnSize, 19f, 0f );
			}
		}
	}
	
	/// <summary>
	/// Showing the premium button shifts the option panel 170 units left to make room beside it.
	/// </summary>
	private Vector3 GetOptionPanelPosition( bool bShowPremiumButton )
	{	
		if( bShowPremiumButton == true )
		{
			return new Vector3(-170f, -782f, 0f);
		}
		else
		{
			return new Vector3(0, -782f, 0f);
		}
	}

	/// <summary>
	/// The hidden x of 900 keeps the button to the right of the panel; 355 is its shown spot.
	/// </summary>
	private Vector3 GetPremiumButtonPosition( bool bShowPremiumButton )
	{	
		if( bShowPremiumButton == true )
		{
			return new Vector3(355f, -782f, 0f);
		}		
		return new Vector3(900f, -782f, 0f);
	}

	/// <summary>
	/// Waits, slides the panel left, then starts the premium button at its hidden x and slides it
	/// to 4 units short of its target. Half a second later it starts an endless ease-in-out
	/// ping-pong between about 351 and 359, whose id is saved so it can be cancelled.
	/// </summary>
	private IEnumerator ShowPremiumButton(float fDelay)
	{		
		yield return new WaitForSeconds(fDelay);
					
		m_objPremiumVersion.SetActive( true );
		LeanTween.moveLocalX(m_objOptionPanel, GetOptionPanelPosition(true).x, 0.5f);				
				
		m_objPremiumVersion.transform.localPosition = GetPremiumButtonPosition(false);
		LeanTween.moveLocalX(m_objPremiumVersion, GetPremiumButtonPosition(true).x - 4f, 0.5f);
		
		yield return new WaitForSeconds(0.5f);		
		LTDescr descr = LeanTween.moveLocalX(m_objPremiumVersion, GetPremiumButtonPosition(true).x + 4f, 0.75f);
		m_nPremiumBtnTweenId = descr.id;
		LeanTween.description(m_nPremiumBtnTweenId).setLoopPingPong().setEase(LeanTweenType.easeInOutCubic);
	}

	/// <summary>
	/// Reverses ShowPremiumButton. The looping tween is cancelled only if LeanTween still has a
	/// description for the saved id.
	/// </summary>
	private void HidePremiumButton()
	{		
		LeanTween.moveLocalX(m_objOptionPanel, GetOptionPanelPosition(false).x, 0.3f);
		
		LTDescr	descr = LeanTween.description(m_nPremiumBtnTweenId);
		if( descr != null)
		{		
			descr.cancel();
		}
		
		LeanTween.moveLocalX(m_objPremiumVersion, GetPremiumButtonPosition(false).x, 0.3f);
	}
	
	/// <summary>
	/// A pending regular bonus is checked first; the ad bonus is offered only when no regular one
	/// is due, and nothing is shown when neither is due.
	/// </summary>
	private void CheckShowCoinBonus()
	{
		bool	bNeedShowBonusCoin = false;
		bool	bAdCoin = false;
		
		if( CCoinManager.Instance.IsNeedShowBonusCoin(false) == true )
		{							
			bNeedShowBonusCoin = true;
			bAdCoin = false;
		}		
		else if( CCoinManager.Instance.IsNeedShowBonusCoin(true) == true )
		{			
			bNeedShowBonusCoin = true;
			bAdCoin = true;
		}

		if( bNeedShowBonusCoin == false )
			return;
		
		if( m_objCoinBonus == null )
		{			
			var original = Resources.Load("Prefabs/AirPlainCoinBonus") as GameObject;
			m_objCoinBonus = Instantiate(original) as GameObject;
			
			m_objCoinBonus.transform.SetParent( m_objCanvasParent.transform );
			m_objCoinBonus.transform.localScale = new Vector3(1f, 1f, 1f);

			m_objCoinBonus.SetActive( true );
		}
		
		// Sets the ad flag again each time, so a reused plane reflects the current bonus type
		// before its move animation starts.
		m_objCoinBonus.GetComponent<CAirPlainCoinBonus>().SetCoinBonus( bAdCoin, this );
		m_objCoinBonus.GetComponent<CAirPlainCoinBonus>().ActionMoveCoinBonus(0f, true, true);
	}
	
	public void OnClickedBonusCoinButton()
	{
		if( m_objCoinBonus == null )
			return;
		
		StartCoroutine(ProcessBonusCoin());
	}
	
	/// <summary>
	/// Hides the tail button while the bonus is handled. For an ad coin it runs the video ad, shows
	/// the loading overlay, polls every 0.1 s until the ad ends, then waits 2 more seconds. The
	/// reward is given when no ad was needed or the ad was not skipped; a skipped ad brings the
	/// tail button back so the player can try again.
	/// </summary>
	public IEnumerator ProcessBonusCoin()
	{
		bool bAdCoin = m_objCoinBonus.GetComponent<CAirPlainCoinBonus>().IsAdCoin();				
		bool bPaidVersion = false;
		// bPaidVersion is fixed false, so an ad is needed exactly when the bonus is an ad coin.
		bool bNeedShowAd = ( bPaidVersion == false ) && bAdCoin;
		
		m_objCoinBonus.GetComponent<CAirPlainCoinBonus>().ShowTailButton( false );
		
		if( bNeedShowAd == true )
		{
			StartCoroutine( CAdManager.Instance.ProcessAd( CAdManager.AD_TYPE.VIDEO_AD ) );

			m_objLoading.SetActive( true );
			while( CAdManager.Instance.IsEndShowAd() == false )
			{
				yield return new WaitForSeconds(0.1f);
			} 	
			yield return new WaitForSeconds(2f);
			m_objLoading.SetActive( false );
		}

		if( bNeedShowAd == false || CAdManager.Instance.IsSkipAd() == false )
		{
			m_objCoinBonus.GetComponent<CAirPlainCoinBonus>().StopRepeatMoveCoinBonus();
			CCoinManager.Instance.CollectedBonusCoin( bAdCoin );
			
			CMusicManager.Instance.PlayerEffect("Sounds/AddCoin");
			
			// The same bonus value feeds the coin total, the earn animation at the plane's
			// position and the analytics event.
			CCoinManager.Instance.AddCoin( CCoinManager.Instance.GetBonusCoinValue( bAdCoin ), false, true, 1.5f );
			CCoinManager.Instance.ActionEarnCoin(m_objCoinBonus.transform.localPosition, CCoinManager.Instance.GetBonusCoinValue(bAdCoin));
			
			CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData(CAnalyticsManager.adImpressions, "mainBonusCoin", 1);
			CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData(CAnalyticsManager.receiveCoins, "mainAdCoin", CCoinManager.Instance.GetBonusCoinValue(bAdCoin));
		}
		else
		{
			m_objCoinBonus.GetComponent<CAirPlainCoinBonus>().ShowTailButton( true );
		}
	}
	
	/// <summary>
	/// A count of -1 means the player already accepted, and 3 is the cap on prompts. Otherwise a
	/// prompt appears 10 plays after the last one; for example, a previous count of 10 and
	/// PlayCount 20 shows it.
	/// </summary>
	public void CheckShowReview()
	{
		int nRequestReviewCount = PlayerPrefs.GetInt("RequestReviewCount");
		if( nRequestReviewCount >= 3 || nRequestReviewCount == -1 )
			return;
		
		int nPlayCountAtPrevRequestReview	= PlayerPrefs.GetInt("PlayCountAtPrevRequestReview");
		int nPlayCount 						= PlayerPrefs.GetInt("PlayCount");

		if( nPlayCount >= nPlayCountAtPrevRequestReview + 10 )
		{
			ShowReviewDialog();
		}
	}
	
	/// <summary>
	/// Every opening, including the manual review button, stores the current play count and adds
	/// one to the prompt count, so it restarts the 10-play spacing and counts toward the cap.
	/// </summary>
	public void ShowReviewDialog()
	{
		m_objReviewDialog.SetActive(true);
		PlayerPrefs.SetInt("PlayCountAtPrevRequestReview", PlayerPrefs.GetInt("PlayCount"));
		PlayerPrefs.SetInt("RequestReviewCount", PlayerPrefs.GetInt("RequestReviewCount") + 1);
	}	
	public void OnClicked_ReviewButton()
	{
		CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
		
		ShowReviewDialog();
	}
	/// <summary>
	/// Storing -1 stops CheckShowReview from showing any further automatic prompt.
	/// </summary>
	public void OnClicked_ReviewYes()
	{
		CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
		
		m_objReviewDialog.SetActive(false);

		bool	bShowPremiumVersion = false;
		Application.OpenURL( CCommon.Instance.GetAppDownloadUrl(bShowPremiumVersion) );
		
		PlayerPrefs.SetInt("RequestReviewCount", -1);
		
		CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData(CAnalyticsManager.review, "yes", 1);
	}
	public void OnClicked_ReviewNo()
	{
		CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
		
		m_objReviewDialog.SetActive(false);
		
		CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData(CAnalyticsManager.review, "no", 1);
	}
	
	public void OnClicked_OpenOptionDialog()
	{
		CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
		
		m_objOptionDialog.SetActive(true);
	}

	public void OnClicked_CloseOptionDialog()
	{
		CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
		
		m_objOptionDialog.SetActive(false);
	}
	
	/// <summary>
	/// The premium button slides away before the dialog opens, and closing the dialog slides it
	/// back with no delay.
	/// </summary>
	public void OnClicked_OpenPremiumVersionDialog()
	{
		CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
		
		HidePremiumButton();
		
		m_objPremiumVersionDialog.SetActive(true);
	}

	public void OnClicked_ClosePremiumVersionDialog()
	{
		CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
		
		StartCoroutine( ShowPremiumButton(0f) );
		
		m_objPremiumVersionDialog.SetActive(false);
	}
	
	public void OnClicked_DownloadPremiumVersion()
	{
		CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
		
		bool	bShowPremiumVersion = true;
		Application.OpenURL( CCommon.Instance.GetAppDownloadUrl(bShowPremiumVersion) );

		CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData(CAnalyticsManager.etc, "getPremium", 1);
	}
	
	public void OnClicked_Share()
	{
		CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");

		// The share sheet opens only when the messaging service reports it is available, but the
		// share analytics event is sent either way.
		if (NPBinding.Sharing.IsMessagingServiceAvailable())
		{
			//Building Custom Share Sheet
			VoxelBusters.NativePlugins.SocialShareSheet _shareSheet	= new VoxelBusters.NativePlugins.SocialShareSheet();

			//Adding share data
			_shareSheet.Text						= string.Format("My Little Town!! Download NOW for FREE and experience a whole new kind of puzzle game!");
			_shareSheet.URL = "http://social.example/MLT/FB/MLT_fb.html";
			
			
			// Share Sheet as Popover for iPad apps
			NPBinding.UI.SetPopoverPointAtLastTouchPosition();
			
			//Show share sheet
			NPBinding.Sharing.ShowView(_shareSheet, FinishedSharing);
		}

		CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData(CAnalyticsManager.share, "shareGame", 1);
	}
	
	/// <summary>
	/// The badge needs at least 5 plays and one of three conditions: the theme flag is not 1, the
	/// decoration flag is not 1, or a free item is ready. The free sprite wins over the "new"
	/// sprite whenever a free item is ready, and the badge then pulses to 1.1x in an endless
	/// ping-pong.
	/// </summary>
	private void ShowNewImage()
	{
		bool	bShow = false;	
		if( PlayerPrefs.GetInt("PlayCount") >= 5 && PlayerPrefs.GetInt(CTypeDef.Instance.m_strThemeNewSave) != 1 )
		{
			bShow = true;			
		}
		else if( PlayerPrefs.GetInt("PlayCount") >= 5 && PlayerPrefs.GetInt(CTypeDef.Instance.m_strDecoNewSave) != 1 )
		{			
			bShow = true;
		}
		else if( PlayerPrefs.GetInt("PlayCount") >= 5 && CItemManager.Instance.IsReadyFreeItem() )
		{			
			bShow = true;
		}
		
		if( bShow == false )
		{
			m_objNewImage.gameObject.SetActive(false);
		}
		else
		{
			if( CItemManager.Instance.IsReadyFreeItem() )
			{	
				m_objNewImage.GetComponent<Image>().sprite = Resources.Load("UI/img_free", typeof(Sprite)) as Sprite;
			}
			else
			{
				m_objNewImage.GetComponent<Image>().sprite = Resources.Load("UI/img_new", typeof(Sprite)) as Sprite;
			}

			m_objNewImage.gameObject.SetActive(true);
			
			LeanTween.scale(m_objNewImage, new Vector3(1.1f, 1.1f, 1), 1).setLoopPingPong().setEase(LeanTweenType.easeInElastic);
		}
	}
	
	/// <summary>
	/// The guide component is reused if it already exists, and its touch callback is
	/// OnClicked_Play, so tapping the guide acts like pressing play.
	/// </summary>
	private void ShowTouchGuide(float fDelay)
	{
		if( m_clsTouchGuide == null )
		{
			GameObject	objTouchGuide = new GameObject();
			objTouchGuide.name = "Touch Guide";
			
			m_clsTouchGuide = objTouchGuide.AddComponent<CTouchGuide>();
		}
		
		m_clsTouchGuide.ShowTouchGuide(m_objPlayButton.transform.localPosition, m_objCanvasParent, fDelay);
		m_clsTouchGuide.SetTouchCallback(OnClicked_Play);
	}
	
	/// <summary>
	/// Clears the reference after destroying the component, so a later ShowTouchGuide builds a new
	/// one.
	/// </summary>
	private void HideTouchGuide()	
	{
		if( m_clsTouchGuide == null )
			return;
		
		m_clsTouchGuide.HideTouchGuide();
		Destroy(m_clsTouchGuide);
		m_clsTouchGuide = null;
	}
	
	/// <summary>
	/// Skipped while the sub-buttons are showing. Each step alternates above and below 1.0 with a
	/// shrinking amplitude: with 3 repeats over 0.75 s, each step takes 0.25 s and the scale goes
	/// 1.05, then about 0.967, then about 1.017, before settling at 1.0 by 1.0 s.
	/// </summary>
	private void ActionPlayButton()
	{
		if( m_objPlaySubButtons.activeSelf == true )
			return;
			
		int nRepeat 		= 3;
		float fDuration 	= 0.75f;
		float fMaxSize 		= 1.05f;
		float fMinSize 		= 1.0f;
		float fAnimDelay 	= 0;
		float fAnimTime 	= fDuration / nRepeat;
		float fMinMax = fMaxSize - fMinSize;
		float fDivider = fMinMax / nRepeat;
		
		bool bAction = true;
		for( int i = 0; i < nRepeat; ++i )
		{
			float fChange = fDivider * (nRepeat - i);
			float fAnimValue = fMinSize;
			
			if( bAction == true )
			{
				fAnimValue += fChange;
			}
			else
			{
				fAnimValue -= fChange;
			}
			
			iTween.ScaleTo( 
				m_objPlayButton,
				iTween.Hash(
							"scale", new Vector3(fAnimValue, fAnimValue, 1f), 
							"delay", fAnimDelay, 
							"time", fAnimTime
				));
					
			fAnimDelay += fAnimTime;
			bAction = !bAction;
		}
		
		iTween.ScaleTo( 
			m_objPlayButton,
			iTween.Hash(
						"scale", new Vector3(fMinSize, fMinSize, 1f),
						"delay", fAnimDelay, 
						"time", fAnimTime
			));
	}
	
	
	private void FinishedSharing (VoxelBusters.NativePlugins.eShareResult _result)
	{

	}
	

	/// <summary>
	/// Uses the first history record whose skin id matches the current game skin. Returns false if
	/// the list is empty or null, if no record matches, if the matching skin id is -1, or if the
	/// screenshot file is missing.
	/// </summary>
	public bool ShowHighScore()
	{
		List<CHistoryManager.History>	objHistoryList = CHistoryManager.Instance.GetHistoryList();		
		if( objHistoryList == null || objHistoryList.Count == 0 )
		{
			return false;
		}
				
		CHistoryManager.History 	objHistory = null;
		foreach( var objRecord in objHistoryList )
		{
			if( objRecord.nSkinId != CSingletonGameObj<CSkinManager>.Instance.GetGameSkinId(false))
			{				
				continue;
			}
					
			objHistory = objRecord;
			break;
		}
		
		if( objHistory == null || objHistory.nSkinId == -1 )
		{			
			return false;
		}
		
		// The texture size scales with the screen height against 1920; a 1080-pixel-high screen
		// gives 0.5625, or 265 by 607. LoadImage then resizes the texture to the decoded image.
		float thisScreenScale 	= Screen.height / 1920f;
		int nHighTexWidth 		= (int)(472f * thisScreenScale);
		int nHighTexHeight 		= (int)(1080f * thisScreenScale);
		
		Texture2D texture 		= new Texture2D( nHighTexHeight, nHighTexWidth, TextureFormat.ARGB32, false);
		
		string strScreenShotPath 	= objHistory.GetMainFilename();
		// Only the last path segment is kept, so "a/b/c.png" becomes "c.png", and the file is
		// looked for directly under persistentDataPath.
		if( strScreenShotPath.Contains("/") )
		{
			string[] strScreenShotToken 	= strScreenShotPath.Split('/');
			strScreenShotPath 				= strScreenShotToken[strScreenShotToken.Length - 1];
		}

		
		string filePath = Application.persistentDataPath + "/" + strScreenShotPath;
		
		if( File.Exists(filePath) == false )
		{
			return false;
		}
		
		byte[] bytes = File.ReadAllBytes(filePath);
    	texture.LoadImage( bytes );
		
		Sprite objSprite =  Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
		
		Sprite objPrevSprite = m_sprHighScore.sprite;		
		m_sprHighScore.sprite = objSprite;
						
		// The new sprite is scaled to the old sprite's height; for example, an old height of 4 and
		// a new height of 2 give a scale of 2.
		float	scale = objPrevSprite.bounds.size.y / objSprite.bounds.size.y;		
		m_sprHighScore.transform.localScale = new Vector3(scale, scale, 1);
			
		m_objMountain.SetActive(false);	

		return true;
	}
	
	public void OnClicked_Ranking()
	{
		CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
		
		Application.LoadLevel( CSceneManager.Instance.GetSceneName(CSceneManager.SceneType.Ranking) );
	}

	
	public void OnClicked_Continue()
	{
		CMusicManager.Instance.PlayerEffect("Sounds/button_down");
		
		// Setting this flag before loading lets the game scene read it and restore the saved game
		// rather than start fresh.
		PlayerPrefs.SetInt("ForceLoadBackup", 1);
		
		StartCoroutine(LoadGame());
	}
	
	public void OnClicked_Play()
	{
		CMusicManager.Instance.PlayerEffect("Sounds/button_down");
		
		HideTouchGuide();

		// When a backup exists, the first press grows the continue/new-game sub-buttons and
		// disables, stops and shrinks the play button to zero. Once the sub-buttons are active,
		// Update's pulse is skipped as well.
		if( CheckBackup() == true && m_objPlaySubButtons.activeSelf == false ) 
		{
			m_objPlaySubButtons.SetActive(true);
			m_objPlaySubButtons.transform.localScale = new Vector3(0f, 0f, 0f);
			iTween.ScaleTo(m_objPlaySubButtons, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "delay", 0.15f, "time", 0.3f));				
			m_objPlayButton.GetComponent<Button>().enabled = false;
			
			iTween.Stop(m_objPlayButton);
			iTween.ScaleTo(m_objPlayButton, iTween.Hash("scale", new Vector3(0f, 0f, 1f), "time", 0.3f));
		}
		else
		{
			StartCoroutine(LoadGame());
		}
	}
		
	/// <summary>
	/// Shows the loading overlay and waits a frame so it is drawn before the scene load starts. It
	/// picks the tutorial scene only when the new tutorial is enabled and PlayCount is 0.
	/// </summary>
	private IEnumerator LoadGame()
	{
		m_objLoading.SetActive(true);
		
		yield return new WaitForEndOfFrame();
		
		AsyncOperation async = null;
		if( CTypeDef.Instance.m_bUseNewTutorial == true && PlayerPrefs.GetInt("PlayCount") == 0 )
		{
			async = Application.LoadLevelAsync( CSceneManager.Instance.GetSceneName(CSceneManager.SceneType.Tutorial) );
		}
		else
		{
			async = Application.LoadLevelAsync( CSceneManager.Instance.GetSceneName(CSceneManager.SceneType.Game) );
		}

		yield return new WaitForEndOfFrame();
		yield return async;
	}
	
	public void OnClicked_Theme()
	{
		CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
		
		Application.LoadLevel( CSceneManager.Instance.GetSceneName(CSceneManager.SceneType.Shop) );
	}
	
	/// <summary>
	/// Reuses one web view for every call. It shows a full-screen view with a black background and
	/// a close button, loading a page that is given the system language and a game id.
	/// </summary>
	public void ShowOtherGame()
	{
		// One web view object serves every call.
		if ( m_clsWebView == null )
			m_clsWebView = new GameObject().AddComponent< VoxelBusters.NativePlugins.WebView >(); // create webview object
		GameObject 	objWebViewHandler = m_clsWebView.gameObject;
		VoxelBusters.NativePlugins.WebView	webview = m_clsWebView;
		objWebViewHandler.SetActive( true );
        webview.BackgroundColor = new Color(0f, 0f, 0f, 1f);       
        webview.SetFullScreenFrame();                                       // set webview frame
		Debug.Log("WebView Size" + Screen.width + " " + Screen.height);
		
		// The language is passed as the enum's name, for example "English".
		string	strRequest = string.Format("http://cdn.example/MLT/CGP/cgp.html?lang={0}&game={1}", Application.systemLanguage.ToString(), "mylittletown");

		Debug.Log( "URL : " + strRequest );
		
		webview.LoadRequest( strRequest );
            webview.ControlType = VoxelBusters.NativePlugins.eWebviewControlType.CLOSE_BUTTON;
		webview.Show();      

		CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData(CAnalyticsManager.etc, "showCgp", 1);
	}
}
