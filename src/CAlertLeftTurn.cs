/*
 * Slides a remaining-turn banner in from the left, holds it while a two-second countdown runs,
 * then slides it out to the right. ShowLeftTurn updates the text and resets the countdown. It
 * starts the slide-in and the watching coroutine only when the countdown was already zero, so
 * calls made while the banner is up just extend its time. Update counts down and clamps at zero,
 * which is the value HideLeftTurn polls for.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CAlertLeftTurn : MonoBehaviour {
    public Text m_textLeftTurn;

    float m_fShowRemainTime;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    if (m_fShowRemainTime > 0f)
        {
            m_fShowRemainTime -= Time.deltaTime;
            if (m_fShowRemainTime < 0f)
                m_fShowRemainTime = 0f;

        }	
	}
    
    public void ShowLeftTurn(int nTurnCount)
    {
        SetLeftTurn(nTurnCount);
        if (m_fShowRemainTime == 0f)
        {
            this.transform.localPosition = new Vector3(-1300f, this.transform.localPosition.y, 0f);
            LeanTween.moveLocalX(this.gameObject, 0f, 0.5f).setEase(LeanTweenType.easeOutQuart);
            StartCoroutine(HideLeftTurn());
            
        }
        m_fShowRemainTime = 2f;
    }
    public void SetLeftTurn(int nTurnCount)
    {
        
        // Counts above 10 are plain, 6 to 10 are orange, and 5 or less are red.
        if (nTurnCount > 10)
        {
            m_textLeftTurn.text = string.Format("{0:N0}", nTurnCount);
        }
        else if (nTurnCount > 5)
        {
                m_textLeftTurn.text = string.Format("<color=#FF9900>{0:N0}</color>", nTurnCount);
        }
        else
        {
                m_textLeftTurn.text = string.Format("<color=#FF0000>{0:N0}</color>", nTurnCount);
          
        }
    }

    public bool IsShow()
    {
        if (m_fShowRemainTime > 0f)
            return true;
        return false;
    }



    IEnumerator HideLeftTurn()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            if (m_fShowRemainTime == 0f)
                break;
        }
        LeanTween.moveLocalX(this.gameObject, 1300f, 0.5f).setEase(LeanTweenType.easeInCubic);
    }
}
