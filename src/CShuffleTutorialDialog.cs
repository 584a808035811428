using UnityEngine;
using UnityEngine.UI;

// Tutorial on shuffle available to player
public class CShuffleTutorialDialog : MonoBehaviour
{
    private CGameManager m_clsGameManager;

    public Button m_uiButtonClose;
    public Image m_uiImgTutorialImage;

    // Use this for initialization
    void Start ()
    {
        // The resource path is itself a localized string, so each language can name its own
        // tutorial picture.
        m_uiImgTutorialImage.sprite = Resources.Load(CLocalizationManager.Instance.GetLocString("FILENAME_SHUFFLE_TUTO"), typeof(Sprite)) as Sprite;        
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    /// <summary>
    /// Must run before the close button is clicked, since closing goes through this manager.
    /// </summary>
    public void Initialize(CGameManager clsGameManager)
    {
        m_clsGameManager = clsGameManager;
    }
    
    public void ClickedCloseButton()
    {
        CMusicManager.Instance.PlayerEffect("Sounds/button_down");
        m_clsGameManager.CloseShuffleTutorial();
    }
}
