/*
 * Shows a progress bar that eases toward a target. The setters change m_nDest, and Update nudges
 * the shown value toward it at most once per frame, writing the value as a fraction of m_nMax to
 * the scrollbar.
 */
using UnityEngine;
using UnityEngine.UI;

public class CTurnItemProgress : MonoBehaviour {

    public Scrollbar m_uiScrollbarProgress;

    int     m_nDest = 0;
    float    m_fCurrent = 0;

    int     m_nMax = 100;

    float m_fDelayCheck = 0f;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        m_fDelayCheck += Time.deltaTime;

        if(m_fDelayCheck >= 0.016f)
        {
            if (m_nDest != (int)m_fCurrent)
            {
                RefreshProgressStatus();
            }
            m_fDelayCheck -= 0.016f;
        }	
	}

    public void SetMaxProgress(int nMax)
    {
        m_nMax = nMax;
    }
    public void SetProgress(int nProgress, bool bInstant)
    {
        m_nDest = nProgress;
        if (bInstant)
        {
            m_fCurrent = m_nDest;
            RefreshProgressStatus();
        }
        Debug.Log("Turn Item Progress : " + m_nDest);
    }

    public bool IsProgressFull()
    {
        if (m_nDest >= m_nMax)
            return true;

        return false;
    }

    public void AddProgress(int nAdd, bool bInstant=false)
    {
        SetProgress(m_nDest + nAdd, bInstant);
    }

    public void ResetConsumption()
    {
        // Keeps any progress beyond the maximum; the shown value then eases back down.
        m_nDest -= m_nMax;
    }

    public void RefreshProgressStatus()
    {
        // Each step closes 10% of the gap: from 0 toward 50 it shows 5, then 9.5, then 13.55. The
        // bar size is clamped at 1.
        m_fCurrent += (m_nDest - m_fCurrent) * 0.1f;

        float f = m_fCurrent / m_nMax;
        if (f > 1f)
            f = 1f;

        m_uiScrollbarProgress.size = f;
    }
}
