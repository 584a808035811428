/*
 * Runs the two scripted tutorial levels by driving a hand sprite and a world-space label over the
 * board while gating which block group accepts touches. Initialize must run before
 * SetTutorialLevel, because it stores the game manager and creates the finger that both tutorial
 * coroutines use. Each tutorial step starts a finger loop from one group toward a board point,
 * sets that group's tutorial target, and polls a block's Level until it reaches the expected
 * value. The finger loop chains LeanTween callbacks (scale down, move, scale up) that restart
 * through MakeFingerLoopAction using the shared source and destination fields, so a new step only
 * has to overwrite them.
 */
using UnityEngine;
using System.Collections;

public class CTutorialAnimator : MonoBehaviour
{
	public GameObject m_objTutorialInfo;

	CGameManager m_clsGameManager;

	GameObject m_objFinger;
	/// <summary>
	/// Single handle for whichever finger tween is running, so each step resets it before replacing
	/// it.
	/// </summary>
	LTDescr m_ltFinger;

	GameObject m_objTutorialLabel;

	/// <summary>
	/// Shared between MakeFingerLoopAction and the tween callbacks so the loop can restart and move
	/// without parameters.
	/// </summary>
	Vector3 m_vecMoveSource;
	Vector3 m_vecMoveDest;

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	public void Initialize(CGameManager clsGameManager)
	{
		m_clsGameManager = clsGameManager;

		m_objTutorialLabel = clsGameManager.m_objTutorialLabel;

		// The finger is created only once; later calls reuse it and only reposition it.
		if (m_objFinger == null) {
			m_objFinger = new GameObject ();
			SpriteRenderer srImg = m_objFinger.AddComponent<SpriteRenderer> ();
			srImg.sprite = Resources.Load ("img_hand", typeof(Sprite)) as Sprite;
			// Sorting order 200 draws the hand above other sprites that use lower orders.
			srImg.sortingOrder = 200;
		}

		// The Vector2 result becomes a Vector3 with z = 0.
		m_objFinger.transform.position = GetGroupPosition (true);

		m_objTutorialLabel.SetActive (true);

		// The label follows the finger object through CWorldSpaceLabel.SetSource.
		m_objTutorialLabel.GetComponent<CWorldSpaceLabel>().SetSource (m_objFinger);
	}

	public void SetTutorialLevel(int nLevel)
	{
		// 튜토리얼 시작,,
		m_objTutorialInfo.SetActive(true);

		// Only levels 0 and 1 start a coroutine; any other level shows the tutorial info and does
		// nothing else.
		if (nLevel == 0) {
			// 1번 튜토리얼, 초보 마을 service
			StartCoroutine (TutorialZero ());
			CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData (CAnalyticsManager.playStep, "tutorial_1", 1);
		}
		else if (nLevel == 1) {
			StartCoroutine (TutorialOne ());
			CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData (CAnalyticsManager.playStep, "tutorial_2", 1);
		}
	}
		
	// LeanTween 델리게이트__  튜토리얼 들어갑시다!
	void OnScaleUpFinished()
	{
		// Unity cannot start a coroutine on an inactive object, so the loop ends here if the
		// animator or a parent was deactivated mid-tween.
		if(gameObject.activeInHierarchy)
			StartCoroutine (MakeFingerLoopAction (m_vecMoveSource, m_vecMoveDest));
	}

	/// <summary>
	/// Third phase of the loop: after the move, shows the drop text and grows the hand from 1 to
	/// 1.2 over 0.6 s, then hands off to OnScaleUpFinished.
	/// </summary>
	void OnMoveFinished()
	{
		if(m_ltFinger != null)
			m_ltFinger.reset ();

		m_objTutorialLabel.GetComponent<UnityEngine.UI.Text> ().text = CLocalizationManager.Instance.GetLocString ("TEXT_TUTORIAL_DROP");

		m_objFinger.transform.localScale = new Vector3 (1f, 1f, 1f);
		m_ltFinger = LeanTween.scale (m_objFinger, new Vector3(1.2f, 1.2f, 1.2f), 0.6f);
		m_ltFinger.setOnComplete (OnScaleUpFinished);
	}

	/// <summary>
	/// Second phase: shows the move text and moves the hand to m_vecMoveDest over 1 s with cubic
	/// easing.
	/// </summary>
	void OnScaleDownFinished()
	{
		if(m_ltFinger != null)
			m_ltFinger.reset ();

		m_objTutorialLabel.GetComponent<UnityEngine.UI.Text> ().text = CLocalizationManager.Instance.GetLocString ("TEXT_TUTORIAL_MOVE");

		m_ltFinger = LeanTween.move (m_objFinger, m_vecMoveDest, 1f);
		m_ltFinger.setEase (LeanTweenType.easeInOutCubic);
		m_ltFinger.setOnComplete (OnMoveFinished);
	}

	/// <summary>
	/// First phase: places the hand at the source, waits one fixed update, then shows the touch
	/// text and shrinks the hand from 1.2 to 1 over 1 s. A full cycle therefore lasts about 2.6 s
	/// plus that wait.
	/// </summary>
	IEnumerator MakeFingerLoopAction(Vector3 vecSrc, Vector3 vecDst)
	{
		if(m_ltFinger != null)
			m_ltFinger.reset ();

		m_objFinger.transform.position = m_vecMoveSource = vecSrc;
		m_vecMoveDest = vecDst;

		yield return new WaitForFixedUpdate ();

		m_objTutorialLabel.GetComponent<UnityEngine.UI.Text> ().text = CLocalizationManager.Instance.GetLocString ("TEXT_TUTORIAL_TOUCH");
		m_objTutorialLabel.GetComponent<UnityEngine.UI.Text> ().font = CLocalizationManager.Instance.GetFont ();

		m_objFinger.transform.localScale = new Vector3 (1.2f, 1.2f, 1.2f);
		m_ltFinger = LeanTween.scale (m_objFinger, new Vector3(1f, 1f, 1f), 1f);
		m_ltFinger.setOnComplete (OnScaleDownFinished);
	}

	/// <summary>
	/// Returns a point 0.7 units below the group's centre; a group at (1, -5) gives (1, -5.7).
	/// </summary>
	Vector2 GetGroupPosition(bool bFirstGroup)
	{
		CBlockGroup clsGroup;

		if (bFirstGroup)
			clsGroup = m_clsGameManager.m_clsBlockGroupFirst;
		else
			clsGroup = m_clsGameManager.m_clsBlockGroupSecond;

		return new Vector2 (clsGroup.transform.position.x, clsGroup.transform.position.y - 0.7f);
	}

	/// <summary>
	/// 튜토리얼 초급
	/// </summary>
	IEnumerator TutorialZero()
	{
		// 준비0. 튜토리얼 도우미 대사 
		m_objTutorialInfo.GetComponent<CTutorialInfo> ().ShowTutorialInfo (4);
		yield return new WaitForSeconds (0.0f);

		// 준비1. 손가락 표시하기
		m_objFinger.SetActive(true);
		// Step pattern: the finger points from the group that must be dragged, that group gets the
		// target block, and only that group accepts touches.
		StartCoroutine (MakeFingerLoopAction (GetGroupPosition(true), new Vector2 (-0.45f, -2.92f)));

		m_clsGameManager.m_clsBlockGroupFirst.SetTutorialTarget (m_clsGameManager.GetBlock (2, 3));
		m_clsGameManager.m_clsBlockGroupFirst.SetTouchEnable (true);
		m_clsGameManager.m_clsBlockGroupSecond.SetTouchEnable (false);

		// Polls every 0.1 s; the step ends only when block (2,3) has Level 0, with no timeout.
		while (m_clsGameManager.GetBlock (2, 3).Level != 0) {
			yield return new WaitForSeconds (0.1f);
		}

		StartCoroutine (MakeFingerLoopAction (GetGroupPosition(false), new Vector2 (1.02f, -2.92f)));
		m_clsGameManager.m_clsBlockGroupSecond.SetTutorialTarget (m_clsGameManager.GetBlock (3, 3));
		m_clsGameManager.m_clsBlockGroupSecond.SetTouchEnable (true);
		m_clsGameManager.m_clsBlockGroupFirst.SetTouchEnable (false);

		// Polling for this step starts only after 2 s have passed.
		yield return new WaitForSeconds (2.0f);

		while (m_clsGameManager.GetBlock (3, 3).Level != 1) {
			yield return new WaitForSeconds(0.1f);
		}

		StartCoroutine (MakeFingerLoopAction (GetGroupPosition(true), new Vector2 (1.02f, -4.65f)));
		m_clsGameManager.m_clsBlockGroupFirst.SetTutorialTarget (m_clsGameManager.GetBlock (3, 4));
		m_clsGameManager.m_clsBlockGroupFirst.SetTouchEnable (true);
		m_clsGameManager.m_clsBlockGroupSecond.SetTouchEnable (false);

		yield return new WaitForSeconds (2.0f);

		while (m_clsGameManager.GetBlock (3, 4).Level != 2) {
			yield return new WaitForSeconds(0.1f);
		}

		StartCoroutine (MakeFingerLoopAction (GetGroupPosition(false),  new Vector2 (-0.45f, -2.92f)));
		m_clsGameManager.m_clsBlockGroupSecond.SetTutorialTarget (m_clsGameManager.GetBlock (2, 3));
		m_clsGameManager.m_clsBlockGroupSecond.SetTouchEnable (true);
		m_clsGameManager.m_clsBlockGroupFirst.SetTouchEnable (false);

		yield return new WaitForSeconds (2.0f);

		while (m_clsGameManager.GetBlock (2, 3).Level != 1) {
			yield return new WaitForSeconds(0.1f);
		}
				
		StartCoroutine (MakeFingerLoopAction (GetGroupPosition(true), new Vector2 (1.02f, -2.92f)));
		m_clsGameManager.m_clsBlockGroupFirst.SetTutorialTarget (m_clsGameManager.GetBlock (3, 3));
		m_clsGameManager.m_clsBlockGroupFirst.SetTouchEnable (true);
		m_clsGameManager.m_clsBlockGroupSecond.SetTouchEnable (false);

		yield return new WaitForSeconds (2.0f);

		while (m_clsGameManager.GetBlock (3, 3).Level != 3) {
			yield return new WaitForSeconds(0.1f);
		}

		// 마무리. 튜토리얼끝
		Debug.Log ("Zero Finished!!");

		// Cleanup resets the finger tween, hides the hand and label, clears both targets and makes
		// both groups touchable again.
		m_ltFinger.reset ();
		m_objFinger.SetActive (false);
		m_objTutorialLabel.SetActive (false);

		m_clsGameManager.m_clsBlockGroupFirst.SetTutorialTarget (null);
		m_clsGameManager.m_clsBlockGroupSecond.SetTutorialTarget (null);
		m_clsGameManager.m_clsBlockGroupFirst.SetTouchEnable (true);
		m_clsGameManager.m_clsBlockGroupSecond.SetTouchEnable (true);
	}

	/// <summary>
	/// 튜토리얼_중급
	/// </summary>
	IEnumerator TutorialOne()
	{
		// 준비0. 튜토리얼 도우미 대사 
		m_objTutorialInfo.GetComponent<CTutorialInfo> ().ShowTutorialInfo (6);
		yield return new WaitForSeconds (0.0f);

		// 준비1. 손가락 표시하기
		m_objTutorialLabel.SetActive (true);
		m_objFinger.SetActive(true);

		// 타운1 블럭 튜토리얼

		StartCoroutine (MakeFingerLoopAction (GetGroupPosition(true), new Vector2 (-2.4f, -6.32f)));

		m_clsGameManager.m_clsBlockGroupFirst.SetTutorialTarget (m_clsGameManager.GetBlock (1, 5));
		m_clsGameManager.m_clsBlockGroupFirst.SetTouchEnable (true);
		m_clsGameManager.m_clsBlockGroupSecond.SetTouchEnable (false);

		// The polled block is not always the one set as the target: here the target is (1,5) but
		// the wait is on (1,3) reaching Level 1.
		while (m_clsGameManager.GetBlock (1, 3).Level != 1) {
			yield return new WaitForSeconds (0.1f);
		}

		StartCoroutine (MakeFingerLoopAction (GetGroupPosition(false), new Vector2 (4.2f, -2.74f)));
		m_clsGameManager.m_clsBlockGroupSecond.SetTutorialTarget (m_clsGameManager.GetBlock (5, 3));
		m_clsGameManager.m_clsBlockGroupFirst.SetTouchEnable (false);
		m_clsGameManager.m_clsBlockGroupSecond.SetTouchEnable (true);

		yield return new WaitForSeconds (2.0f);

		// The target is (5,3), but the step waits for block (2,3) to reach Level 2.
		while (m_clsGameManager.GetBlock (2, 3).Level != 2) {
			yield return new WaitForSeconds(0.1f);
		}

		StartCoroutine (MakeFingerLoopAction (GetGroupPosition(true), new Vector2 (-0.65f, -0.6f)));
		m_clsGameManager.m_clsBlockGroupFirst.SetTutorialTarget (m_clsGameManager.GetBlock (2, 2));
		m_clsGameManager.m_clsBlockGroupFirst.SetTouchEnable (true);
		m_clsGameManager.m_clsBlockGroupSecond.SetTouchEnable (false);

		yield return new WaitForSeconds (2.0f);

		// The target is (2,2), but the step waits for block (2,5) to reach Level 3.
		while (m_clsGameManager.GetBlock (2, 5).Level != 3) {
			yield return new WaitForSeconds(0.1f);
		}

		StartCoroutine (MakeFingerLoopAction (GetGroupPosition(false), new Vector2 (-2.15f, -6.25f)));
		m_clsGameManager.m_clsBlockGroupSecond.SetTutorialTarget (m_clsGameManager.GetBlock (1, 5));
		m_clsGameManager.m_clsBlockGroupFirst.SetTouchEnable (false);
		m_clsGameManager.m_clsBlockGroupSecond.SetTouchEnable (true);

		yield return new WaitForSeconds (2.0f);

		while (m_clsGameManager.GetBlock (1, 5).Level != 4) {
			yield return new WaitForSeconds(0.1f);
		}

		StartCoroutine (MakeFingerLoopAction (GetGroupPosition(true), new Vector2 (-3.82f, -6.25f)));
		m_clsGameManager.m_clsBlockGroupFirst.SetTutorialTarget (m_clsGameManager.GetBlock (0, 5));
		m_clsGameManager.m_clsBlockGroupFirst.SetTouchEnable (true);
		m_clsGameManager.m_clsBlockGroupSecond.SetTouchEnable (false);

		yield return new WaitForSeconds (2.0f);

		// The target is (0,5), but the final step waits for block (4,5) to reach Level 5.
		while (m_clsGameManager.GetBlock (4, 5).Level != 5) {
			yield return new WaitForSeconds(0.1f);
		}

		// 마무리. 튜토리얼끝
		m_ltFinger.reset ();
		m_objFinger.SetActive (false);
		m_objTutorialLabel.SetActive (false);

		m_clsGameManager.m_clsBlockGroupFirst.SetTutorialTarget (null);
		m_clsGameManager.m_clsBlockGroupSecond.SetTutorialTarget (null);
		m_clsGameManager.m_clsBlockGroupFirst.SetTouchEnable (true);
		m_clsGameManager.m_clsBlockGroupSecond.SetTouchEnable (true);

	}
}
