/*
 * Shows a loading spinner that turns in 30-degree steps. Outside the intro, it also fades in a
 * white dim layer behind the spinner. The IntroLoading flag, which the caller sets before
 * activation, chooses between the two looks.
 */
using UnityEngine;
using UnityEngine.UI;

public class CLoadingDialog : MonoBehaviour {

    public Text m_uiTextLoading;
    public Image m_uiImageLoading;
    public Image m_uiImageDim;

    private int m_nStep = 0;
    private float m_fElapsedTime = 0.0f;

    public bool IntroLoading
    {
        get;
        set;
    }

    // Use this for initialization
    void Start () {
        m_uiTextLoading.text = "LOADING ...";

        if (IntroLoading)
        {
            m_uiImageDim.gameObject.SetActive(false);
        }
        else
        {
            m_uiImageDim.gameObject.SetActive(true);
        }
    }

    void OnEnable()
    {
        Debug.Log("OnEnable " + IntroLoading);

        if (IntroLoading)
        {
            m_uiImageLoading.GetComponent<Image>().sprite = Resources.Load("loading_cyan", typeof(Sprite)) as Sprite;
            m_uiImageDim.gameObject.SetActive(false);
        }
        else
        {
            m_uiImageLoading.GetComponent<Image>().sprite = Resources.Load("loading_lightgray", typeof(Sprite)) as Sprite;
            // Starts fully transparent, so the 0.2-second tween fades the layer from alpha 0 to 1.
            m_uiImageDim.color = new Color(1f, 1f, 1f, 0f);
            m_uiImageDim.gameObject.SetActive(true);

            
            LeanTween.value(m_uiImageDim.gameObject, new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 1f), 0.2f).setOnUpdate(
                (Color val) =>
                {
                    m_uiImageDim.GetComponent<Image>().color = val;
                });
        }
    }

    void OnDisable()
    {
    }

    // Update is called once per frame
    void Update () {
        m_fElapsedTime += Time.deltaTime;
        // Rotation advances only every 0.1 seconds, through 0, -30 and on to -330, then wraps to
        // 0, about one full turn every 1.2 seconds.
        if (m_fElapsedTime < 0.1f)
        {
            return;
        }
        m_fElapsedTime = 0f;

        m_uiImageLoading.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, m_nStep));

        m_nStep -= 30;
        if (m_nStep <= -360)
        {
            m_nStep = 0;
        }
    }
}
