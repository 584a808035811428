using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A pulsing hand that points at a button after a delay; tapping the hand calls the callback.
/// </summary>
public class CTouchGuide : MonoBehaviour
{
    public delegate void TouchCallback();

    private TouchCallback m_callback;
    private GameObject m_objHand;
    private Button m_uiBtnHand;

    public void ShowTouchGuide(Vector3 vecPos, GameObject objParent, float fDelay)
    {
        HideTouchGuide();
        StartCoroutine(DelayedShow(vecPos, objParent, fDelay));
    }

    IEnumerator DelayedShow(Vector3 vecPos, GameObject objParent, float fDelay)
    {
        yield return new WaitForSeconds(fDelay);

        m_objHand = new GameObject("Touch Guide Hand");
        m_objHand.transform.SetParent(objParent.transform, false);
        // The fingertip sits on the target, so the hand is drawn a little below and right of it.
        m_objHand.transform.localPosition = vecPos + new Vector3(60f, -80f, 0f);
        m_objHand.AddComponent<Image>().sprite = Resources.Load("img_hand", typeof(Sprite)) as Sprite;
        m_uiBtnHand = m_objHand.AddComponent<Button>();
        m_uiBtnHand.onClick.AddListener(OnTouched);

        LeanTween.scale(m_objHand, new Vector3(0.85f, 0.85f, 1f), 0.5f).setLoopPingPong().setEase(LeanTweenType.easeInOutCubic);
    }

    public void SetTouchCallback(TouchCallback callback)
    {
        m_callback = callback;
    }

    public void HideTouchGuide()
    {
        if (m_objHand != null)
        {
            Destroy(m_objHand);
        }
        m_objHand = null;
        m_uiBtnHand = null;
    }

    void OnTouched()
    {
        if (m_callback != null)
            m_callback();
    }
}
