/*
 * Keeps a UI text pinned over a world object by projecting the object's position through m_mainCam
 * to viewport coordinates every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class CWorldSpaceLabel : MonoBehaviour
{
    private GameObject m_objSource;
    public Camera m_mainCam;
    private RectTransform m_rcTransform;

    void Start()
    {
        GetComponent<Text>().font = CLocalizationManager.Instance.GetFont();
        m_rcTransform = GetComponent<RectTransform>();
    }
	
    void Update()
    {
        TraceObject();
    }

    public void SetSource(GameObject objSource)
    {
        m_objSource = objSource;
    }

    void TraceObject()
    {
        if (m_objSource == null)
        {
            return;
        }

        Vector3 vecPos = m_mainCam.WorldToViewportPoint(m_objSource.transform.position);
        // Both anchors are set to the viewport point, placing the label at that fraction of its
        // parent rect. While no source is set, the label stays where it is.
        m_rcTransform.anchorMin = vecPos;
        m_rcTransform.anchorMax = vecPos;
    }
}
