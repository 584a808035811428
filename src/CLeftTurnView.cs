/*
 * Shows the player's remaining turns and the turns left until the next bonus. The real count lives
 * in m_nLeftTurn, while the text shows m_fDisplayLeftTurn. After an optional delay, Update counts
 * the display up toward the real value at ten per second, but snaps straight down when the real
 * value is lower. MinusLeftTurn and AddLeftTurn change the counts and start or stop a LeanTween
 * shake of the turn counter, tracked through m_nTweenId.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CLeftTurnView : MonoBehaviour {

    public Text     m_uiTextLeftTurn;
    public Text     m_uiTextNextBonus;
    public GameObject   m_objNextBonusInfo;
    public GameObject   m_objLeftTurnInfo;
    /// <summary>
    /// Home positions are captured in Start with z dropped to 0; the shake and the bonus slide
    /// return to these.
    /// </summary>
    Vector3 m_vecLeftTurnInfoPos;
    Vector3 m_vecNextBonusInfoPos;

    int     m_nLeftTurn = 0;
    int     m_nNextBonusTurn = 0;
    
    float   m_fDisplayLeftTurn = 0f;
    float   m_fRefreshDelayTime = 0f;

    bool    m_bShakingAction = false;
    bool m_bShowNextBonusInfo = true;
    /// <summary>
    /// -1 means no shake is running; any other value is the id of the current shake tween, which
    /// StopShake cancels.
    /// </summary>
    int m_nTweenId = -1;
	// Use this for initialization
	void Start () {
        m_vecLeftTurnInfoPos = new Vector3(m_objLeftTurnInfo.transform.localPosition.x, m_objLeftTurnInfo.transform.localPosition.y);
        m_vecNextBonusInfoPos = new Vector3(m_objNextBonusInfo.transform.localPosition.x, m_objNextBonusInfo.transform.localPosition.y);
    }

    // Update is called once per frame
    void Update () {
	    if( m_fRefreshDelayTime > 0f)
        {
            m_fRefreshDelayTime -= Time.deltaTime;
            return;
        }

        if (m_nLeftTurn == (int)m_fDisplayLeftTurn)
            return;

        // Counting up, for example: with display 3, target 8 and deltaTime 0.05, each frame adds
        // 0.5, so the integer part changes every two frames and the text is redrawn only then.
        if(m_nLeftTurn > (int)m_fDisplayLeftTurn)
        {
            int nDisplayTurn = (int)m_fDisplayLeftTurn;
            m_fDisplayLeftTurn += Time.deltaTime / 0.1f;
            if (m_fDisplayLeftTurn > m_nLeftTurn)
                m_fDisplayLeftTurn = m_nLeftTurn;

            if (nDisplayTurn != (int)m_fDisplayLeftTurn)
            {
                RefreshTurnInfo(false);
            }
        }   
        else
        {
            m_fDisplayLeftTurn = m_nLeftTurn;
            RefreshTurnInfo(false);
        }
	}

    public void SetLeftTurn(int nTurn)
    {
        m_nLeftTurn = nTurn;
        m_fDisplayLeftTurn = m_nLeftTurn;
        RefreshTurnInfo(false);
    }

    public void SetNextBonusTurn(int nTurn)
    {
        m_nNextBonusTurn = nTurn;
        RefreshTurnInfo(true);
    }

    public void MinusLeftTurn()
    {
        // If the display had caught up, it drops along with the real count. If it is still
        // counting up, only the target moves down and Update keeps counting toward it.
        if (m_nLeftTurn == (int)m_fDisplayLeftTurn)
            m_fDisplayLeftTurn--;

        m_nLeftTurn--;
        
        m_nNextBonusTurn--;
        if (m_nNextBonusTurn < 0)
            m_nNextBonusTurn = 0;

        // Clears any pending AddLeftTurn delay so Update resumes at once.
        m_fRefreshDelayTime = 0f;
        RefreshTurnInfo(true);

        // Zero stops the shake. Any other count of 5 or less keeps it running, since StartShake
        // does nothing while one is active. Counts from 6 to 30 shake for one second, and only on
        // multiples of 10 such as 20.
        if (m_nLeftTurn == 0)
        {
            StartCoroutine(StopShake(0f));
        }
        else if (m_nLeftTurn <= 5)
        {
            StartCoroutine(StartShake());
        }
        else if (m_nLeftTurn <= 30)
        {
            if (m_nLeftTurn % 10 == 0)
            {
                StartCoroutine(StartShake());
                StartCoroutine(StopShake(1f));                
            }            
        }
    }
    
    /// <summary>
    /// Raises only the target; Update counts the display up once fDelay has passed. If the new
    /// count is above 5, the shake is stopped after the same delay.
    /// </summary>
    public void AddLeftTurn(int nAddTurn, float fDelay)
    {
        m_nLeftTurn += nAddTurn;
        m_fRefreshDelayTime = fDelay;
        if (m_nLeftTurn > 5)
        {
            StartCoroutine(StopShake(fDelay));
        }
    }
    public int GetLeftTurn()
    {
        return m_nLeftTurn;
    }

    public int GetNextBonusTurn()
    {
        return m_nNextBonusTurn;
    }

    void RefreshTurnInfo(bool bIncludeNextBonusInfo)
    {
        int nDisplayTurn = (int)m_fDisplayLeftTurn;
        if (nDisplayTurn > 10)
        {
            m_uiTextLeftTurn.text = string.Format("{0:N0}", nDisplayTurn);
        }
        else if (nDisplayTurn > 5)
        {
                m_uiTextLeftTurn.text = string.Format("<color=#FF9900>{0:N0}</color>", nDisplayTurn);
        }
        else
        {
                m_uiTextLeftTurn.text = string.Format("<color=#FF0000>{0:N0}</color>", nDisplayTurn);
        }

        if (bIncludeNextBonusInfo)
        {
            if (m_nNextBonusTurn > 0)
            {
                ShowNextBonusInfo(true);
                m_uiTextNextBonus.text = string.Format("+{0:N0}", m_nNextBonusTurn);
            }
            else
            {
                ShowNextBonusInfo(false);
                m_uiTextNextBonus.text = string.Format("<color=#999999>+{0:N0}</color>", m_nNextBonusTurn);
            }
        }
        
    }
    void ShowNextBonusInfo(bool bShow)
    {
        // Animates only when visibility changes. The flag starts true, so the first hide slides
        // the info off to x -1300, and a later show brings it back to its saved x.
        if (m_bShowNextBonusInfo == bShow)
            return;

        m_bShowNextBonusInfo = bShow;
        if (bShow)
        {
            LeanTween.moveLocalX(m_objNextBonusInfo, m_vecNextBonusInfoPos.x, 0.5f);
        }
        else
        {
            LeanTween.moveLocalX(m_objNextBonusInfo, -1300f, 1f);
        }
    }

    public Vector3 GetLeftTurnInfoPos()
    {
        return m_vecLeftTurnInfoPos;
    }

    public Vector3 GetNextBonusInfoPos()
    {
        return m_vecNextBonusInfoPos;
    }

    /// <summary>
    /// Does nothing if a shake is already running.
    /// </summary>
    IEnumerator StartShake()
    {
        if (m_nTweenId == -1)
        {
            float fShakeWidth = 5f;
            float fShakeCycle = 0.3f;
            
            // Moves 5 left over half a cycle, then ping-pongs between -5 and +5 around the saved
            // x, each swing 0.3 s. The first move's id marks the shake as running, so a stop
            // during it ends this shake before its loop starts.
            int nFirstTweenId = m_nTweenId = LeanTween.moveLocalX(m_objLeftTurnInfo, m_vecLeftTurnInfoPos.x - fShakeWidth, fShakeCycle / 2f).id;
            yield return new WaitForSeconds(fShakeCycle/2f);
            if (m_nTweenId != nFirstTweenId)
                yield break;
            m_nTweenId = LeanTween.moveLocalX(m_objLeftTurnInfo, m_vecLeftTurnInfoPos.x + fShakeWidth, fShakeCycle).id;
            LeanTween.description(m_nTweenId).setLoopPingPong().setEase(LeanTweenType.easeInOutCubic);
            m_bShakingAction = true;
        }
    }

    /// <summary>
    /// After fDelay, cancels the running shake tween if LeanTween still has it, eases the counter
    /// back to its saved x over 0.1 s and clears the id. With no shake running it does nothing.
    /// </summary>
    IEnumerator StopShake(float fDelay = 0f)
    {
        yield return new WaitForSeconds(fDelay);
        if (m_nTweenId != -1)
        {
            LTDescr tempDesc = LeanTween.description(m_nTweenId);
            if(tempDesc != null)
            {
                tempDesc.cancel();
            }
            LeanTween.moveLocalX(m_objLeftTurnInfo, m_vecLeftTurnInfoPos.x, 0.1f);          
            
            m_nTweenId = -1;
            m_bShakingAction = false;
        }
    }
}
