/*
 * Plays a two-part timed tutorial: blocks slide, merge and change level while localized text is
 * typed above them and a scrollbar shows progress. Start records each block's starting position
 * and begins part one; after that each step schedules the next through DelayedCall coroutines,
 * LeanTween completion callbacks or the typewriter's callback, so the order lives in those delays.
 * m_nTutorialStep and m_fTimer are shared state: Update turns the timer into scrollbar progress,
 * and the two button handlers read the step to replay or advance. At the end of each part the
 * button panel is shown, which also pauses the progress bar.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class CEasyTutorial : MonoBehaviour
{
	public GameObject m_objTutorialText;
	public GameObject m_objNextButtons;
	public CLayerText m_layerTextNext;
	public CLayerText m_layerTextOnesmore;
	public Scrollbar m_uiScrollbarProgress;
	/// <summary>
	/// Part one's share of the progress bar; the sum with m_fStep2Timer is the full bar length, and
	/// part two starts its timer at this value.
	/// </summary>
	public float m_fStep1Timer;
	public float m_fStep2Timer;

	/// <summary>
	/// Taken from m_objTutorialText in Start; every caption goes through it.
	/// </summary>
	private CTextTypeWriter m_clsTypeWriter;
	/// <summary>
	/// Indexed in step with m_listBlock and m_listStart by InitBlocks, so it needs at least as many
	/// entries as m_listBlock; Step_Seven also reads four of them.
	/// </summary>
	public List<GameObject> m_listBase;
	public List<GameObject> m_listBlock;
	/// <summary>
	/// Snapshot of block local positions from Start, used as the reset position for both bases and
	/// blocks.
	/// </summary>
	private List<Vector3> m_listStart;
	private List<Vector3> m_listDest;
	/// <summary>
	/// 0 until Type_One runs, 1 during part one, 2 during part two; Update and the buttons branch
	/// on it.
	/// </summary>
	private int m_nTutorialStep = 0;
	private float m_fTimer = 0;


	// Use this for initialization
	void Start ()
	{
		CSingletonGameObj<CAnalyticsManager>.Instance.
			SetSingleEventData ( CAnalyticsManager.playStep, "showMain", 1 );

		// The once-more label is set only here, while the next label changes per part.
		m_layerTextOnesmore.SetText (
			CLocalizationManager.Instance.GetLocString ( "TEXT_ONCEMORE" ),
				CLocalizationManager.Instance.GetFont () );
		m_objNextButtons.SetActive ( false );

		m_listStart = new List<Vector3 >();
		// Captured before any tween moves a block, so resets return to the scene's layout.
		for( int nIndex = 0; nIndex < m_listBlock.Count; ++nIndex )
		{
			GameObject objBlock = m_listBlock[nIndex];
			m_listStart.Add( objBlock.transform.localPosition );
		}

		m_listDest = new List<Vector3>();
		m_listDest.Add( new Vector3(  0f, 1.4f, 0f ) );
		m_listDest.Add( new Vector3( -1.7f, -0.4f, 0f ) );
		m_listDest.Add( new Vector3(  0f, -0.4f, 0f ) );
		m_listDest.Add( new Vector3(  1.7f, -0.4f, 0f ) );
		m_listDest.Add( new Vector3(  0f, -2.2f, 0f ) );

		m_clsTypeWriter = m_objTutorialText.GetComponent<CTextTypeWriter>();
		m_clsTypeWriter.ResetText();

		Type_One();
	}

	/// <summary>
	/// Waits scaled game time, then runs the action if it is not null.
	/// </summary>
	IEnumerator DelayedExecute(System.Action func,float fDelay)
	{
		yield return new WaitForSeconds (fDelay);

		if (func!=null)
			func ();
	}

	void InitBlocks()
	{

		for( int nIndex = 0; nIndex < m_listBlock.Count; ++nIndex )
		{
			// Bases are reset to the matching block's start, not to their own recorded position.
			m_listBase[nIndex].transform.localPosition = m_listStart[nIndex];
			m_listBlock[nIndex].transform.localPosition = m_listStart[nIndex];
			// Restores full alpha, undoing any fade from the previous run.
			LeanTween.color ( m_listBlock[nIndex], new Color(1,1,1,1), 0.1f);
			SetBlockLevel ( m_listBlock[nIndex], 0 );
		}
	}

	void DelayedCall(System.Action func,float fDelay)
	{
		StartCoroutine ( DelayedExecute ( func, fDelay ) );
	}

	void SetBlockLevel( GameObject objBlock, int nLevel)
	{
		// Also forces the Green property and non-base state; the sorting order puts higher levels
		// on top, e.g. level 3 draws at 38 above a level-0 block at 35.
		CBlock clsBlock = objBlock.GetComponent<CBlock> ();
		clsBlock.SetProperty (CBlock.Property.Green);
		clsBlock.IsBaseBlock = false;

		clsBlock.SetLevelLabel(nLevel);
		clsBlock.SetLevel ( nLevel,false );
		objBlock.GetComponent<SpriteRenderer>().sortingOrder = 35 + nLevel;
	}

	// Update is called once per frame
	void Update ()
	{
		if (m_nTutorialStep == 0)
			return;

		// While the buttons are shown the timer stops, so the bar holds its value.
		if (m_objNextButtons.activeSelf)
			return;

		m_fTimer += Time.deltaTime;

		float fTotalTimer = ( m_fStep1Timer + m_fStep2Timer);
		// With step timers 10 and 20, part two starts at 10/30, so the bar jumps to one third; the
		// clamp keeps it at 1 after 30 seconds.
		float fRatio = ( m_fTimer / fTotalTimer );

		if (fRatio > 1.0f)
			fRatio = 1.0f;

		m_uiScrollbarProgress.size = fRatio;
	}

	void Type_One()
	{
		m_nTutorialStep = 1;
		// Resetting here makes a replay of part one restart the bar from zero.
		m_fTimer = 0;
		m_clsTypeWriter.SetText ( CLocalizationManager.Instance.
		             GetLocString ( "TEXT_START_TUTORIAL_1_1" ),0.5f,null,0.5f );

		DelayedCall ( Type_Two, 1.5f );
	}

	void Type_Two()
	{
		// Type_Three is passed to the typewriter as its callback; no other code path reaches it.
		m_clsTypeWriter.SetText ( CLocalizationManager.Instance.
			GetLocString ( "TEXT_START_TUTORIAL_1_2" ),1.0f,Type_Three,1.5f );

		// Bases open at 1.5 s, then block 0 slides in at 3.0 s.
		DelayedCall ( Step_One, 1.5f );
		DelayedCall ( Step_Two, 3.0f );
	}

	void Step_One()
	{
		GameObject objBase1 = m_listBase[0];
		GameObject objBase2 = m_listBase[1];
		LeanTween.moveLocalX ( objBase1, -0.8f, 0.4f ).setEase ( LeanTweenType.easeInCubic );
		LeanTween.moveLocalX ( objBase2, +0.8f, 0.4f ).setEase ( LeanTweenType.easeInCubic );
	}

	void Step_Two()
	{
		GameObject objBlock1 = m_listBlock[0];
		LeanTween.moveLocalX ( objBlock1, -0.8f, 1f ).setEase ( LeanTweenType.easeInCubic );
	}

	void Type_Three()
	{
		m_clsTypeWriter.SetText ( CLocalizationManager.Instance.
			GetLocString ( "TEXT_START_TUTORIAL_1_3" ),1.0f,null,3.5f );

		DelayedCall ( Step_Three, 5.0f );
	}

	void Step_Three()
	{
		GameObject objBlock2 = m_listBlock[1];
		// Step_Four is chained to the end of this move rather than to a fixed delay.
		LeanTween.moveLocalX ( objBlock2, +0.8f, 1f ).setEase ( LeanTweenType.easeInCubic ).setOnComplete( Step_Four );
	}

	void Step_Four()
	{
		GameObject objBlock1 = m_listBlock[0];
		GameObject objBlock2 = m_listBlock[1];

		// Block 0 reaches block 1 at 1.3 s, fades out then, and block 1 pulses 1.2, 0.9, 1.0 from
		// 1.3 to 1.9 s; Step_Five raises its level at 1.6 s, mid-pulse.
		LeanTween.moveLocalX ( objBlock1, +0.8f, 0.3f ).setEase ( LeanTweenType.easeInOutCubic ).setDelay ( 1f );
		LeanTween.color ( objBlock1, new Color(1,1,1,0),0.1f).setDelay ( 1.3f );
		LeanTween.scale( objBlock2,new Vector3( 1.2f, 1.2f, 1.2f),0.2f).setDelay ( 1.3f );
		LeanTween.scale( objBlock2,new Vector3( 0.9f, 0.9f, 0.9f),0.2f).setDelay ( 1.5f );
		LeanTween.scale( objBlock2,new Vector3( 1.0f, 1.0f, 1.0f),0.2f).setDelay ( 1.7f );

		DelayedCall ( Step_Five, 1.6f );
	}

	void Step_Five()
	{
		SetBlockLevel ( m_listBlock[1], 1 );

		DelayedCall ( Type_Four, 2.0f );
	}

	void Type_Four()
	{
		m_clsTypeWriter.SetText ( CLocalizationManager.Instance.
			GetLocString ( "TEXT_START_TUTORIAL_1_4" ),1.0f,null,0.0f );

		GameObject objBlock2 = m_listBlock[1];
		GameObject objBlock3 = m_listBlock[2];

		SetBlockLevel ( objBlock3,1 );
		// The third block is placed at block 0's start so it enters from the same side.
		objBlock3.transform.localPosition = m_listStart[0];
		LeanTween.moveLocalX ( objBlock3, -0.8f, 1f ).setEase ( LeanTweenType.easeInOutCubic ).setDelay ( 2.0f );

		// Block 1 slides at 3.5 s and fades at 3.8 s while block 2 pulses until 4.5 s; Step_Six
		// runs at 4.1 s.
		float fTimer = 3.5f;
		LeanTween.moveLocalX ( objBlock2, -0.8f, 0.3f ).setEase ( LeanTweenType.easeInOutCubic ).setDelay( fTimer );
		LeanTween.color ( objBlock2, new Color(1,1,1,0),0.1f).setDelay ( fTimer + 0.3f );

		LeanTween.scale( objBlock3,new Vector3( 1.2f, 1.2f, 1.2f),0.2f).setDelay ( fTimer + 0.3f );
		LeanTween.scale( objBlock3,new Vector3( 0.9f, 0.9f, 0.9f),0.2f).setDelay ( fTimer + 0.5f );
		LeanTween.scale( objBlock3,new Vector3( 1.0f, 1.0f, 1.0f),0.2f).setDelay ( fTimer + 0.7f );

		DelayedCall ( Step_Six, fTimer + 0.6f );
	}

	void Step_Six()
	{
		GameObject objBlock2 = m_listBlock[1];
		GameObject objBlock3 = m_listBlock[2];

		SetBlockLevel ( objBlock3,2 );
		SetBlockLevel ( objBlock2,2 );
		// Block 1 is brought back, made visible and set to level 2 so it can merge with block 2.
		objBlock2.transform.localPosition = m_listStart[1];
		LeanTween.color ( objBlock2, new Color(1,1,1,1),0.01f);
		LeanTween.moveLocalX ( objBlock2, +0.8f, 1f ).setEase ( LeanTweenType.easeInOutCubic ).setDelay ( 1.0f );

		float fTimer = 3.2f;
		LeanTween.moveLocalX ( objBlock3, +0.8f, 0.3f ).setEase ( LeanTweenType.easeInOutCubic ).setDelay( fTimer );
		LeanTween.color ( objBlock3, new Color(1,1,1,0),0.1f).setDelay ( fTimer + 0.3f );
		LeanTween.scale( objBlock2,new Vector3( 1.2f, 1.2f, 1.2f),0.2f).setDelay ( fTimer + 0.3f );
		LeanTween.scale( objBlock2,new Vector3( 0.9f, 0.9f, 0.9f),0.2f).setDelay ( fTimer + 0.5f );
		LeanTween.scale( objBlock2,new Vector3( 1.0f, 1.0f, 1.0f),0.2f).setDelay ( fTimer + 0.6f );

		DelayedCall ( Step_Six_2, fTimer + 0.6f );
	}

	void Step_Six_2()
	{
		GameObject objBlock2 = m_listBlock[1];

		SetBlockLevel ( objBlock2,3 );

		m_layerTextNext.SetText ( 
			CLocalizationManager.Instance.GetLocString ( "TEXT_NEXT" ),
				CLocalizationManager.Instance.GetFont () );
		// Showing the buttons ends part one and pauses Update's progress.
		m_objNextButtons.SetActive( true );
	}

	void Type_Five()
	{
		m_nTutorialStep = 2;
		// Starting at part one's share makes the bar continue rather than restart.
		m_fTimer = m_fStep1Timer;
		m_clsTypeWriter.SetText ( CLocalizationManager.Instance.
			GetLocString ( "TEXT_START_TUTORIAL_2_1" ),1.0f,null,0.0f );

		// Blocks fade from 0.5 s and are hidden by 1.0 s, when the 0.01 s moves snap them back to
		// their starts out of sight.
		FadeBlock ( true,0.5f );
		for( int nIndex = 0; nIndex < m_listBlock.Count; ++nIndex )
		{
			GameObject objBlock = m_listBlock[nIndex];
			LeanTween.moveLocal( objBlock, m_listStart[nIndex],0.01f).setDelay(1.0f );
		}
		// Step_Seven fades blocks back in at 1.0 s, once they are hidden and back at their starts.
		DelayedCall ( Step_Seven, 1.0f );

	}

	void FadeBlock( bool bFade,float fDelay)
	{
		foreach ( GameObject objBlock in m_listBlock )
		{
			// Fades to alpha 0 when bFade is true, otherwise back to 1, over 0.5 s after the
			// delay.
			LeanTween.color ( objBlock, new Color(1,1,1,bFade?0:1 ),0.5f).setDelay(fDelay );
		}
	}

	void Step_Seven()
	{
		GameObject objBase1 = m_listBase[0];
		GameObject objBase2 = m_listBase[1];
		GameObject objBase3 = m_listBase[2];
		GameObject objBase4 = m_listBase[3];
		LeanTween.moveLocalX ( objBase1, -0.8f, 0.4f ).setEase ( LeanTweenType.easeInOutCubic );
		LeanTween.moveLocalX ( objBase2, +0.8f, 0.4f ).setEase ( LeanTweenType.easeInOutCubic );
		LeanTween.moveLocalX ( objBase3, -0.8f, 0.4f ).setEase ( LeanTweenType.easeInOutCubic );
		LeanTween.moveLocalX ( objBase4, +0.8f, 0.4f ).setEase ( LeanTweenType.easeInOutCubic );

		// Block 2 keeps the level 0 set by InitBlocks; the other three become level 1.
		SetBlockLevel ( m_listBlock[0], 1 );
		SetBlockLevel ( m_listBlock[1], 1 );
		SetBlockLevel ( m_listBlock[3], 1 );

		FadeBlock( false, 0f );
		LeanTween.moveLocalX ( m_listBlock[0], -0.8f, 0.4f ).setEase ( LeanTweenType.easeInOutCubic ).setDelay( 2f );
		LeanTween.moveLocalX ( m_listBlock[3], +0.8f, 0.4f ).setEase ( LeanTweenType.easeInOutCubic ).setDelay( 2f );


		DelayedCall ( Type_Seven, 2.5f );
	}

	void Type_Seven()
	{
		m_clsTypeWriter.SetText ( CLocalizationManager.Instance.
			GetLocString ( "TEXT_START_TUTORIAL_2_2" ),1.0f,null,0.0f );


		LeanTween.moveLocalX ( m_listBlock[1], +0.8f, 1f ).setEase ( LeanTweenType.easeInOutCubic).setDelay ( 3.0f );

		DelayedCall ( Step_Eight, 4.0f );
	}

	void Step_Eight()
	{
		float fTimer = 0.4f;
		LeanTween.moveLocalX ( m_listBlock[0], +0.8f, 0.2f ).setEase ( LeanTweenType.easeInOutCubic ).setDelay ( fTimer );
		LeanTween.color ( m_listBlock[0], new Color(1,1,1,0),0.1f).setDelay ( fTimer + 0.2f );
		// Block 3 moves along Y, not X, toward block 1.
		LeanTween.moveLocalY ( m_listBlock[3], +0.8f, 0.2f ).setEase ( LeanTweenType.easeInOutCubic ).setDelay ( fTimer );
		LeanTween.color ( m_listBlock[3], new Color(1,1,1,0),0.1f).setDelay ( fTimer + 0.2f );
		// The level changes when the first pulse finishes, 0.6 s after Step_Eight starts.
		LeanTween.scale( m_listBlock[1],new Vector3( 1.2f, 1.2f, 1.2f),0.2f).setDelay ( fTimer + 0.2f ).setOnComplete(
			()=> 
			{ 
				SetBlockLevel ( m_listBlock[1],3 );
			});
		LeanTween.scale( m_listBlock[1],new Vector3( 0.9f, 0.9f, 0.9f),0.2f).setDelay ( fTimer + 0.4f );
		LeanTween.scale( m_listBlock[1],new Vector3( 1.0f, 1.0f, 1.0f),0.2f).setDelay ( fTimer + 0.6f );


		DelayedCall ( Type_Eight, fTimer + 0.8f );
	}

	void Type_Eight()
	{
		m_clsTypeWriter.SetText ( CLocalizationManager.Instance.
		                         GetLocString ( "TEXT_START_TUTORIAL_2_3" ),0.1f,null,0.0f );
		// Buttons appear 1 s after the final caption starts.
		DelayedCall ( Type_Eight_End, 1f );
	}

	void Type_Eight_End()
	{
		m_layerTextNext.SetText ( 
			CLocalizationManager.Instance.GetLocString ( "TEXT_END_TUTORIAL_OK" ),
			CLocalizationManager.Instance.GetFont () );
		m_objNextButtons.SetActive( true );
	}

	public void Onclicked_OncemoreButton()
	{
		// Replays the current part from reset blocks and empty text; step 0 replays nothing.
		m_objNextButtons.SetActive ( false );
		m_clsTypeWriter.ResetText();
		InitBlocks();
		if ( m_nTutorialStep == 1 )
			Type_One();
		else if ( m_nTutorialStep == 2 )
			Type_Five();
	}

	public void Onclicked_NextButton()
	{
		// Unlike the once-more path, the typewriter is not reset here; part one leads to part two,
		// and part two loads the "Game" scene.
		m_objNextButtons.SetActive ( false );
		InitBlocks();
		if ( m_nTutorialStep == 1 )
			Type_Five();
		else if ( m_nTutorialStep == 2 )
			Application.LoadLevel ( "Game" );
	}
}
