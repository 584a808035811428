/*
 * Reveals a string on a UI Text one character at a time. SetText starts over with new text, while
 * AddText keeps the old goal and types only the appended part. Update waits out the delay, then
 * adds one character each time the per-character interval elapses, and calls the finish callback
 * once the shown text equals the goal.
 */
using UnityEngine;
using UnityEngine.UI;

public class CTextTypeWriter : MonoBehaviour {
    public Text m_text;
    private string m_strGoal = string.Empty;
    private string m_strCurrent = string.Empty;
    private float m_fInterval = 0f;
    private float m_fElapsedTime = 0f;
    private float m_fDelay = 0f;
    private bool m_bTypeFinished = false;
    private System.Action m_OnFinished = null;

	// Use this for initialization
	void Awake () {
        m_strGoal = string.Empty;
        m_strCurrent = string.Empty;
        // m_text must already be assigned before Awake, because its font is set here.
        m_text.font = CLocalizationManager.Instance.GetFont();
	}
	
	// Update is called once per frame
	void Update () {
        if (m_bTypeFinished)
            return;

        // The frame in which the delay runs out still returns, so typing starts on the next frame.
        if (m_fDelay > 0)
        {
            m_fDelay -= Time.deltaTime;
            return;
        }

        m_fElapsedTime += Time.deltaTime;
        if (m_fElapsedTime < m_fInterval)
            return;
        else
            m_fElapsedTime -= m_fInterval;

        // This check runs one interval after the last character appears. Without a callback the
        // finished flag is never set, so Update keeps running but the text stops changing.
        if (m_strCurrent == m_strGoal && m_OnFinished != null)
        {
            m_bTypeFinished = true;
            m_OnFinished();
            return;
        }

        SetNextCharacter();
	}

    public void ResetText()
    {
        // Clears only the label; the typed and goal strings are kept.
        m_text.text = string.Empty;
    }

    public void SetText(string strText, float fInterval, System.Action onFinished, float fDelay = 0)
    {
        m_strCurrent = string.Empty;
        m_strGoal = strText;
        // fInterval is the total typing time, spread per character: 2 seconds over 10 characters
        // gives 0.2 seconds each. Empty text counts as one character, so it still finishes.
        m_fInterval = fInterval / Mathf.Max(1, strText.Length);
        m_fDelay = fDelay;
        m_OnFinished = onFinished;
        m_bTypeFinished = false;
    }

    public void AddText(string strText, float fInterval, System.Action onFinished, float fDelay = 0)
    {
        // Starting from the previous goal skips retyping it. The interval is spread over the new
        // characters only, so 1.2 s over " there" gives 0.2 s each.
        m_strCurrent = m_strGoal;
        m_strGoal = m_strGoal + strText;
        m_fInterval = fInterval / Mathf.Max(1, strText.Length);
        m_fDelay = fDelay;
        m_OnFinished = onFinished;
        m_bTypeFinished = false;
    }

    void SetNextCharacter()
    {
        int nLength = m_strCurrent.Length;
        if (nLength >= m_strGoal.Length)
            return;

        // Takes a prefix one character longer each step: goal "Hello" and current "He" becomes
        // "Hel".
        m_strCurrent = m_strGoal.Substring(0, nLength + 1);
        m_text.text = m_strCurrent;
    }
}
