using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Town Level up 다이얼상 관련 함수/변수 관리
/// </summary>
public class CTownLevelupDialog : MonoBehaviour
{
	/** 타운레벨 출력 */
	public Text m_uiTextTownName;

	/** 타운레벨 설명 출력 */
	public Text m_uiTextTownDesc;

	/** 획득 필드 출력 */
	public Text m_uiTextFieldCount;

	/** 획득 셔플 출력 */
	public Text m_uiTextShuffleCount;

	/** 증가 인원 출력 */
	public Text m_uiTextPopulationCount;

	/** 보상 필드 아이콘 */
	public GameObject m_objField;

	/** 보상 셔플 아이콘 */
	public GameObject m_objShuffle;

	/** 증가 인원 아이콘 */
	public GameObject m_objPopulation;

	/** 터치하세요 */
	public GameObject m_objTapToContinue;

	/** 타운레벨별 아이콘 */
	public Image m_uiImageIcon;

	/** 배경 암막(Dim처리) */
	public Image m_uiImageDim;

	/** 팡파레 효과 */
	public ParticleSystem m_ptsCelebrate1;

	/** 팡파레 효과 */
	public ParticleSystem m_ptsCelebrate2;
    
    /** 광고 보상 정보 */
    public GameObject m_objBonusInfo;
    
    /** 광고 보상 타이틀 텍스트 */
    public GameObject m_objBonusTitleText;
    
    /** 광고 보상 정보 텍스트 */
    public Text m_uiTextAdBounsText;
    
    /** 광고 보상 정보 갯수 */
    public Text m_uiTextAdBounsCount;

    /** 광고 보상 아이콘 */
    public GameObject m_uiBounsIcon;

	/** 전체 테두리 다이얼로그 */
	public GameObject m_objDialog;

	public GameObject m_objTextReward1;
	public GameObject m_objTextReward2;

	public GameObject m_objTextPopulation;

	public GameObject m_objTextBonusTitle;

	public GameObject m_objItemCount;

	public Text m_uiTextItemCount;

	public GameObject m_objAdButton;

	/** tap to continue 글씨 알파값 */
	private float m_fTapToContinueAlpha;

	/** 진입 후 지난 시간(닫기를 방지하기 위한 용도 */
	private float m_fShowTime;	
    
    /** 닫기 중 */
    private bool m_bOnClose;

    /** 타운 레벨 */
    private int m_nTownLevel;

	/** 보너스 셔플 수 */
	private int m_nBonusShuffleCount;

	/** 보너스 블럭 수 */
	private int m_nBonusBlockCount;

    /** 광고 보너스 수 */
    private int m_nAdBonusCount;

    /** 광고 보상 종류 */
    private CTypeDef.BonusType m_nAdBonusType = CTypeDef.BonusType.None;

    /** 닫기 방지 */
    private bool m_bEnableClosing = true;
    
    /** 광고 보상 보기 버튼 트윈 */
    private int m_nAdButtonTweenId = -1;

    /** 광고 보상 클릭 중 */
    private bool m_bOnPlusBonus;
    
    /** 진입 직후 터치 무시용 */
	int m_nTouchIgnoreCount;

	void Start ()
	{
		m_objTapToContinue.SetActive (false);
		InitLocalizationText ();
	}

	/// <summary>
	/// Runs once from Start, so these titles keep the language and font active at first start. The
	/// second reward title is set per mode in CalculateBonusLayout instead.
	/// </summary>
	void InitLocalizationText ()
	{
		m_objTextReward1.GetComponent<Text> ().text = CLocalizationManager.Instance.GetLocString ("TEXT_TOWNLEVELUP_FIELD");
		m_objTextReward1.GetComponent<Text> ().font = CLocalizationManager.Instance.GetFont ();

		m_objTextPopulation.GetComponent<Text> ().text = CLocalizationManager.Instance.GetLocString ("TEXT_POPULATION");
		m_objTextPopulation.GetComponent<Text> ().font = CLocalizationManager.Instance.GetFont ();
        
		m_objTextBonusTitle.GetComponent<Text> ().text = CLocalizationManager.Instance.GetLocString ("TEXT_TOWNLEVELUP_BONUS_TITLE");
		m_objTextBonusTitle.GetComponent<Text> ().font = CLocalizationManager.Instance.GetFont ();

		m_objTapToContinue.GetComponent<Text> ().text = CLocalizationManager.Instance.GetLocString ("TEXT_TAPTOCONTINUE");
		m_objTapToContinue.GetComponent<Text> ().font = CLocalizationManager.Instance.GetFont ();
	}

	/// <summary>
	/// SetTownInfo starts the same 1 s dim fade, so when both run in one frame two tweens write the
	/// dim color.
	/// </summary>
	void OnEnable ()
	{
        // Clearing this lets Update run the prompt blink again after an earlier close.
        m_bOnClose = false;

		m_uiImageDim.color = new Color (1f, 1f, 1f, 0f);
		m_uiImageDim.gameObject.SetActive (true);
		LeanTween.value (gameObject, new Color (1f, 1f, 1f, 0f), new Color (1f, 1f, 1f, 1f), 1f).setOnUpdate ((Color val) => {
			m_uiImageDim.color = val;
		});
	}

	void OnDisable ()
	{
	}

	/// <summary>
	/// Called when the closing dim fade ends, not by Unity, so the dim is hidden only once its
	/// alpha reaches 0.
	/// </summary>
	void OnDisableCompleted ()
	{
		m_uiImageDim.gameObject.SetActive (false);
	}

	void Update ()
	{
		// The timer keeps counting during the exit and is reset only in OnHideComplete and
		// OnPlusBonus.
		m_fShowTime += Time.deltaTime;

		if (m_bOnClose)
			return;

		if (m_objTapToContinue.activeSelf) {
			Text uiTapToContinue = m_objTapToContinue.GetComponent<Text> ();

			// The step flips sign at the bounds, so at 0.02 per frame one fade in or out takes
			// about 50 frames.
			if (uiTapToContinue.color.a >= 1f)
				m_fTapToContinueAlpha = -0.02f;
			else if (uiTapToContinue.color.a <= 0f)
				m_fTapToContinueAlpha = 0.02f;

			uiTapToContinue.color = new Color (uiTapToContinue.color.r
				, uiTapToContinue.color.g
				, uiTapToContinue.color.b
				, uiTapToContinue.color.a + m_fTapToContinueAlpha);
		} else {
			// The prompt stays hidden for 1.5 s after the last timer reset, then appears at alpha
			// 0 and blinks in from there.
			if (m_fShowTime >= 1.5f) {
				m_objTapToContinue.SetActive (true);
				Text uiTapToContinue = m_objTapToContinue.GetComponent<Text> ();
				uiTapToContinue.color = new Color (uiTapToContinue.color.r
					, uiTapToContinue.color.g
					, uiTapToContinue.color.b
					, 0f);
			} else {
				m_objTapToContinue.SetActive (false);
			}

		}
	}

    /// <summary>
    /// 광고 보상 설정
    /// </summary>
    /// <param name="bonusType"></param>
    /// <param name="nCount"></param>
    public void SetAdBonusInfo(GameMode gameMode, CTypeDef.BonusType bonusType, int nCount = 0)
    {
        // Type and count are stored before the zero check, so the getters reflect every call. A
        // count of 0 hides the whole ad bonus block and never starts the button pulse, whatever
        // the type.
        m_nAdBonusType = bonusType;
        m_nAdBonusCount = nCount;

        if (nCount == 0)
        {
            m_objBonusInfo.SetActive(false);
            return;
        }
            

        // The icon is put back at its start spot each time because HideAdButton shifts it to the
        // right.
        m_uiBounsIcon.transform.localPosition = new Vector3(-176f, -21f, 0.0f);

        // BonusType.None or any unlisted type leaves the previous sprite and label in place while
        // the count is still shown.
        switch (bonusType)
        {
            case CTypeDef.BonusType.Field:
                m_uiBounsIcon.GetComponent<Image>().sprite = Resources.Load("UI/bonus_field", typeof(Sprite)) as Sprite;
                m_uiTextAdBounsText.text = CLocalizationManager.Instance.GetLocString("TEXT_TOWNLEVELUP_FIELD");
                break;

            case CTypeDef.BonusType.Shuffle:
			    // In TurnLimit mode the shuffle reward uses the turn icon and a fixed label, as in
			    // CalculateBonusLayout.
			    if (gameMode == GameMode.TurnLimit) {
					m_uiBounsIcon.GetComponent<Image>().sprite = Resources.Load("UI/TurnIcon", typeof(Sprite)) as Sprite;
					m_uiTextAdBounsText.text = "CRAIN";
				} else {
					m_uiBounsIcon.GetComponent<Image>().sprite = Resources.Load("UI/bonus_shuffle", typeof(Sprite)) as Sprite;
					m_uiTextAdBounsText.text = CLocalizationManager.Instance.GetLocString("TEXT_TOWNLEVELUP_SHUFFLE");
				}
                break;

            case CTypeDef.BonusType.Coin:
                m_uiBounsIcon.GetComponent<Image>().sprite = Resources.Load("UI/img_coin_large", typeof(Sprite)) as Sprite;
                m_uiTextAdBounsText.text = CLocalizationManager.Instance.GetLocString("TEXT_TOWNLEVELUP_COIN");
                break;
        }
		m_uiTextAdBounsText.font = CLocalizationManager.Instance.GetFont ();
		m_uiTextAdBounsCount.text = string.Format("+{0}", nCount);

        m_objBonusInfo.SetActive(true);

		m_objAdButton.SetActive (true);

        StartAdButtonAlert ();
    }

    /// <summary>
    /// 셔플 보너스 갯수 리턴
    /// </summary>
    /// <returns></returns>
    public int GetBonusSuffleCount()
    {
        return m_nBonusShuffleCount;
    }

    /// <summary>
    /// 블럭 보너스 갯수 리턴
    /// </summary>
    /// <returns></returns>
    public int GetBonusFieldCount()
    {
        return m_nBonusBlockCount;
    }

    /// <summary>
    /// 광고 보상 종류
    /// </summary>
    /// <returns></returns>
    public CTypeDef.BonusType GetAdBonusType()
    {
        return m_nAdBonusType;
    }

    /// <summary>
    /// 광고 보상 갯수
    /// </summary>
    /// <returns></returns>
    public int GetAdBonusCount()
    {
        return m_nAdBonusCount;
    }

    /// <summary>
    /// 타운 레벨 정보 리턴
    /// </summary>
    /// <returns></returns>
    public int GetTownLevel()
    {
        return m_nTownLevel;
    }
    
    /// <summary>
    /// 타운 레벨업시 정보설정
    /// </summary>
	/// <param name="gameMode">Game mode.</param>
    /// <param name="nTownLevel">타운레벨</param>
    /// <param name="nPopulation">증가인구수</param>
    /// <param name="nBonusBlock">보너스 블럭수</param>
    /// <param name="nBonusShuffle">보너스 셔플수</param>
	/// <param name="bonusType">보너스 타입</param>
	/// <param name="nBonusCount">보너스 갯수</param>
	public void SetTownInfo(GameMode gameMode, int nTownLevel, int nPopulation, int nBonusBlock, int nBonusShuffle, CTypeDef.BonusType bonusType = CTypeDef.BonusType.None, int nBonusCount = 0)
	{
        // A town level of -1 marks a clear done with an item. The population icon and planned-city
        // text replace the badge, and the item count animation runs.
        bool bisItem = false;

		m_nBonusShuffleCount = nBonusShuffle;
		m_nBonusBlockCount = nBonusBlock;
        m_nTownLevel = nTownLevel;

        if (nTownLevel == -1)
            bisItem = true;

        if (bisItem)
        {
            // 아이템으로 클리어 한 경우 입니다.
            m_uiImageIcon.sprite = Resources.Load("itemShop/img_people", typeof(Sprite)) as Sprite;
            m_uiTextTownName.text = CLocalizationManager.Instance.GetLocString("TEXT_PLANNED_CITY");
            // N0 adds group separators from the current culture, e.g. 12345 becomes "12,345" under
            // an English culture, and the number is then tinted white.
            m_uiTextTownDesc.text = string.Format(CLocalizationManager.Instance.GetLocString("TEXT_PLANNED_CITY_INGAME"), string.Format("<color=#FFFFFF>{0:N0}</color>", nPopulation));
        }
        else
        {
            // Badge files are numbered from 1 and padded to three digits, while town levels start
            // at 0: level 0 loads "Badge/badge_001" and level 11 loads "Badge/badge_012".
            m_uiImageIcon.sprite = Resources.Load(string.Format("Badge/badge_{0:D3}", nTownLevel + 1), typeof(Sprite)) as Sprite;
		    // The name key uses the level unchanged, e.g. level 2 reads "TEXT_TOWN_NAME_LV2".
		    m_uiTextTownName.text = string.Format (CLocalizationManager.Instance.GetLocString(string.Format("TEXT_TOWN_NAME_LV{0}", nTownLevel)));
            m_uiTextTownDesc.text = string.Format(CLocalizationManager.Instance.GetLocString("TEXT_TOWNLEVELUP_DESC"), nPopulation);            
        }

		m_uiTextTownName.font = CLocalizationManager.Instance.GetFont ();
        m_uiTextTownDesc.font = CLocalizationManager.Instance.GetFont ();

        m_uiTextFieldCount.text = string.Format ("+{0}", nBonusBlock);
        m_uiTextShuffleCount.text = string.Format ("+{0}", nBonusShuffle);

		CalculateBonusLayout (gameMode, bisItem, nPopulation, nBonusBlock, nBonusShuffle);

		SetAdBonusInfo(gameMode, bonusType, nBonusCount);
        
        // Starts 1300 units to the left and springs to centre over 1.5 s. CloseDialog sends it out
        // to +1300.
        m_objDialog.transform.localPosition = new Vector3(-1300f, 0f, 0f);
        LeanTween.moveLocalX (m_objDialog, 0f, 1.5f).setEase(LeanTweenType.easeOutElastic);

        m_uiImageDim.color = new Color (1f, 1f, 1f, 0f);
        m_uiImageDim.gameObject.SetActive (true);
        LeanTween.value (gameObject, new Color (1f, 1f, 1f, 0f), new Color (1f, 1f, 1f, 1f), 1f).setOnUpdate ((Color val) => {
            m_uiImageDim.color = val;
        });

        // 파리채로 잡았을 경우 파리채 개수 마이너스 재생
		if (bisItem)
			StartCoroutine (ActionMinusItemCount(1.5f));
	}

	/// <summary>
	/// Only the label shows the decrement; nItemCount - 1 is never written back. With 5 items it
	/// shows "x5", pops to 1.25 after the delay, and switches to "x4" at the peak. It springs back
	/// 0.1 s later. Unlimited items skip the animation and show the localized unlimited text in
	/// yellow.
	/// </summary>
	IEnumerator ActionMinusItemCount(float fDelay)
	{
		if (!CItemManager.Instance.IsUnlimitedItem ()) {
			int nItemCount = CItemManager.Instance.GetItemCount ();
			m_uiTextItemCount.text = string.Format ("x{0}", nItemCount);
			// A close during the pop stops this before the label shrinks back.
			m_objItemCount.transform.localScale = new Vector3 (1f, 1f, 1f);
            
			// 1.5초 딜레이
			yield return new WaitForSeconds (fDelay);

			// 커짐
			LeanTween.scale (m_objItemCount, new Vector3 (1.25f, 1.25f, 1f), 0.2f);

			yield return new WaitForSeconds (0.2f);
            
			// The text swap happens while the label is at full pop size.
			m_uiTextItemCount.text = string.Format ("x{0}", nItemCount - 1);
            
			yield return new WaitForSeconds (0.1f);

			// 줄어듦
			LeanTween.scale (m_objItemCount, new Vector3 (1f, 1f, 1f), 0.3f).setEase (LeanTweenType.easeSpring);
            
		} else {
			m_uiTextItemCount.text = string.Format ("<color=#FED903>{0}</color>", CLocalizationManager.Instance.GetLocString ("TEXT_UNLIMITED"));
			m_uiTextItemCount.font = CLocalizationManager.Instance.GetFont ();
		}
	}

	void CalculateBonusLayout(GameMode gameMode, bool bisItem, int nPopulation, int nBonusBlock, int nBonusShuffle)
	{
		if (gameMode == GameMode.TurnLimit) {
			m_objTextReward2.GetComponent<Text> ().text = "CRAIN";

			m_objTextReward2.GetComponent<Text> ().font = CLocalizationManager.Instance.GetFont ();

			m_objShuffle.GetComponent<Image>().sprite = Resources.Load("UI/TurnIcon", typeof(Sprite)) as Sprite;
		} else {
			m_objTextReward2.GetComponent<Text> ().text = CLocalizationManager.Instance.GetLocString ("TEXT_TOWNLEVELUP_SHUFFLE");
			m_objTextReward2.GetComponent<Text> ().font = CLocalizationManager.Instance.GetFont ();

			m_objShuffle.GetComponent<Image>().sprite = Resources.Load("UI/bonus_shuffle", typeof(Sprite)) as Sprite;
		}

        // Item clears show only the population reward; shuffle and field are hidden whatever their
        // counts.
        if (bisItem)
        {
			m_objItemCount.SetActive (true);
            m_objPopulation.SetActive(true);
            m_objShuffle.SetActive(false);
            m_objField.SetActive(false);

            m_uiTextPopulationCount.text = string.Format("+{0:N0}", nPopulation);
        }
        else
        {
			m_objItemCount.SetActive (false);
            m_objShuffle.SetActive(true);
            m_objField.SetActive(true);
            m_objPopulation.SetActive(false);

            // With one reward at zero, the other takes the single centred slot at x -82. With both
            // nonzero they sit at -292.8 and 92.4. When both are zero the first branch wins: the
            // field stays centred showing "+0" and the shuffle is hidden.
            if (nBonusShuffle == 0)
            {
                m_objShuffle.SetActive(false);

                m_objField.transform.localPosition = new Vector3(-82f, -148f, 0f);
            }
            else if (nBonusBlock == 0)
            {
                m_objShuffle.transform.localPosition = new Vector3(-82f, -148f, 0f);
                m_objField.SetActive(false);
            }
			else
			{
				m_objShuffle.transform.localPosition = new Vector3(92.4f, -148f, 0f);
				m_objField.transform.localPosition = new Vector3(-292.8f, -148f, 0f);
			}
        }
    }

    /// <summary>
    /// 팝업 쩜쩜쩜 호출 여부 (팝업 건너 뛰기 호출시 호출)
    /// </summary>
    ///<param name="bEnable 쩜쩜쩜 호출 여부"></param>
    public void SetEnableClosing(bool bEnable)
    {
        // While false, CloseDialog refuses every close; it starts as true.
        m_bEnableClosing = bEnable;
    }

    /// <summary>
    /// 광고보상 보기 버튼 숨김
    /// </summary>
    public void HideAdButton()
    {
        m_objAdButton.SetActive(false);
        // Moves in world space (transform.position), unlike the local position SetAdBonusInfo
        // restores. The icon shifts 1.6 units right after a 0.2 s delay.
        iTween.MoveTo(m_uiBounsIcon, iTween.Hash("position", new Vector3(m_uiBounsIcon.transform.position.x + 1.6f, m_uiBounsIcon.transform.position.y, 0f), "delay", 0.2f, "time", 0.5f, "easeType", iTween.Defaults.easeType));
    }

	/// <summary>
	/// 광고 보너스 버튼 온오프
	/// </summary>
	/// <param name="bOn"></param>
    public void OnPlusBonus(bool bOn)
    {          
        // While on, CloseDialog rejects every tap. Resetting m_fShowTime restarts both the 1 s
        // close guard and the 1.5 s prompt delay. Turning it off also swallows the next two close
        // attempts.
        m_bOnPlusBonus = bOn;

        m_fShowTime = 0f;

        if (!bOn)
            m_nTouchIgnoreCount = 2;
    }

    /// <summary>
    /// 닫기
    /// </summary>
    /// <returns>Dialog를 닫으면 true, 닫지 않으면 false</returns>
    public bool CloseDialog()
    {
        // 광고 확인 창 체크
        if (m_bOnPlusBonus) // Timer on 상태 -> 닫히면 안됨
            return false;

		// Post-decrement: with a count of 2 the first two calls return false and the third gets
		// through. The counter keeps falling below zero afterwards, which still fails the test.
		// The check sits after the ad check, so taps during the ad do not use it up, but before
		// the timer and enable checks, so ignored taps are spent even when the dialog would refuse
		// anyway.
		if (m_nTouchIgnoreCount-- >= 1)
			return false;
        
        // 화면에서 제거(애니메이션 적용)
        if (m_fShowTime < 1.0f)
            return false;

        if (!m_bEnableClosing)
            return false;
        
        // Set before the tweens so Update stops blinking the prompt during the exit.
        m_bOnClose = true;

		if (m_objTapToContinue.activeSelf) {
			Text uiTapToContinue = m_objTapToContinue.GetComponent<Text> ();
			uiTapToContinue.color = new Color (uiTapToContinue.color.r
				, uiTapToContinue.color.g
				, uiTapToContinue.color.b
				, 0f);

			m_objTapToContinue.SetActive (false);
		}
        
        // The slide-out deactivates the object when done, while the 0.6 s dim fade hides the dim
        // in OnDisableCompleted.
        LeanTween.moveLocalX(m_objDialog, 1300f, 0.6f).setEase (LeanTweenType.easeInCubic).setOnComplete (OnHideComplete);

        LeanTween.value (gameObject, new Color (1f, 1f, 1f, 1f), new Color (1f, 1f, 1f, 0f), 0.6f).setOnUpdate ((Color val) => {
            m_uiImageDim.color = val;
        }).setOnComplete (OnDisableCompleted);

        // 광고 알림 종료
        StopAdButtonAlert ();

        return true;
    }

	void OnHideComplete()
	{
		// Update does not run while inactive, so the next showing starts the close guard and
		// prompt delay from zero.
		gameObject.SetActive (false);
        
		// 팝업 data 초기화
		m_fShowTime = 0.0f;
	}

    /// <summary>
    /// 보상 보기 버튼 감소 시작
    /// </summary>
    void StartAdButtonAlert()
    {
        m_objAdButton.transform.localScale = new Vector3(1f, 1f, 1f);
        // Shrinks to 90% and back in a 0.5 s ping-pong loop. The id is kept so StopAdButtonAlert
        // can cancel it.
        m_nAdButtonTweenId = LeanTween.scale(m_objAdButton, new Vector3(0.9f, 0.9f, 1f), 0.5f).id;
        LeanTween.description(m_nAdButtonTweenId).setLoopPingPong().setEase(LeanTweenType.easeInOutCubic);
    }

    /// <summary>
    /// 보상 보기 버튼 감소 멈춤 (배율 원상복구)
    /// </summary>
    void StopAdButtonAlert()
    {
        if (m_nAdButtonTweenId == -1) return;

        LTDescr ltDescr = LeanTween.description(m_nAdButtonTweenId);
        if (ltDescr != null)
            ltDescr.cancel();

        // The loop can stop mid-shrink, so scale is set back to 1.
        m_objAdButton.transform.localScale = new Vector3(1f, 1f, 1f);
    }
}
