/*
 * Runs the shop scene: it lays out grids of theme and decoration panels, switches between the
 * theme, decoration and item tabs, and handles selecting, previewing and buying entries. Awake
 * creates the panel collections, and Start then sizes the scroll groups, instantiates panels from
 * prefabs, fills them from CSkinManager and CDecorationManager and hooks their click delegates
 * back to the OnClicked_ handlers. Those handlers update the managers, the panel states and the
 * buildings and decorations built by CBuildingManager. Coin purchases first open a confirmation
 * dialog whose callback spends the coins. Billing results come back through OnPurchaseComplete,
 * which hands non-theme products to the item shop, and m_objLoading is shown while a billing
 * request is pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Shop manager.
/// </summary>
public class CShopManager : MonoBehaviour
{
    public GameObject m_objThemeScrollView;
    public GameObject m_objThemeSkinGroup;

    public GameObject m_objDecorationScrollView;
    public GameObject m_objDecorationSkinGroup;

    public GameObject m_objItemShopView;
    public CItemShopManager m_clsItemShopManager;

    /// <summary>
    /// Theme panels in creation order; a panel's index is also its panel id and its index into
    /// CSkinManager's skin info list.
    /// </summary>
    public List<GameObject> m_listSkinPanel;
    /// <summary>
    /// Decoration panels keyed by decoration id, the same key used in CDecorationManager's
    /// dictionary.
    /// </summary>
    public Dictionary<int, GameObject> m_dicDecorationPanel;
    public CBuildingManager m_clsBuildingManager;

    public GameObject m_objPurchaseDlg;
    public GameObject m_objAlertDlg;
    public GameObject m_objRandomSkinText;
    public CMenuSwichingButton m_clsMenuSwichingButton;

    public GameObject m_objTextHome;
    public GameObject m_objTextRestorePurchases;
    public GameObject m_objTextAlertDlgTitle;
    public GameObject m_objTextAlertDlgDesc;
    public GameObject m_objTextAlertDlgOk;
    public GameObject m_objTextRandomDesc;

    public GameObject m_objLoading;

    private GameObject m_objCoinView;

    public CLayerText m_layerTextTitle;

    public GameObject m_objCanvasParent;

    /// <summary>
    /// Grid columns for decorations and themes; both the height calculation and panel placement
    /// read these, so a change to either keeps the two in step.
    /// </summary>
    private int m_nDecorationColumnCount = 5;
    private int m_nSkinColumncount = 2;

    private float m_fBuildingUpdateInterval;

    /// <summary>
    /// Set while the random-theme coroutine runs, so a second ApplySkin(0) does not start a second
    /// cycling loop.
    /// </summary>
    private bool m_bSwichingRandomSkin;

    /// <summary>
    /// The tab currently shown; ChangeMenu compares against it to skip redundant switches.
    /// </summary>
    private ShopType m_showShopType;

    void Awake()
    {
        // Both collections must exist before Start, because PrepareSkinList fills them and later
        // handlers index into them.
        m_listSkinPanel = new List<GameObject>();
        m_dicDecorationPanel = new Dictionary<int, GameObject>();
    }

	// Use this for initialization
	void Start ()
	{
        m_clsMenuSwichingButton.SetDelegate(Onclicked_menuSwiching);

        CBilling.Instance.RequestForBillingProducts(OnRequestForBillingProductsComplete);

        // Panels must exist before ApplySkin, since the random-theme coroutine reads
        // m_listSkinPanel[0] and its selection state.
        PrepareSkinList();
        InitCoinInfo();
        ApplySkin(CSingletonGameObj<CSkinManager>.Instance.SkinId);

        UpdateDecorations();

        InitLocalizationText();

        // Forced so the theme tab is fully set up even if the default m_showShopType already
        // equals Skin and the equality check would otherwise return early.
        ChangeMenu(ShopType.Skin, true);
        m_clsMenuSwichingButton.SetSelectedMenu(0);
	}

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Billing product-list callback; both outcomes only log here, and purchases are handled
    /// separately through OnPurchaseComplete.
    /// </summary>
    private void OnRequestForBillingProductsComplete(bool bResult)
    {
        Debug.Log("OnRequestForBillingProductsComplete " + bResult);
        if (!bResult)
        {
            return;
        }
    }

    /// <summary>
    /// Inits the localization text.
    /// </summary>
    void InitLocalizationText()
    {
        m_objTextHome.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_HOME"), CLocalizationManager.Instance.GetFont());
        m_objTextRestorePurchases.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_RESTORE_PURCHASES"), CLocalizationManager.Instance.GetFont());
        m_objTextAlertDlgOk.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_END_TUTORIAL_OK"), CLocalizationManager.Instance.GetFont());
        m_objTextRandomDesc.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_RANDOM_THEME_DESC"), CLocalizationManager.Instance.GetFont());

        // Korean text is nudged 8 units down in local space; other languages keep the editor
        // position.
        if( CLocalizationManager.Instance.GetCurrentLanguage() == Language.korean )
        {
            m_objTextRandomDesc.gameObject.transform.localPosition = new Vector3(m_objTextRandomDesc.gameObject.transform.localPosition.x, m_objTextRandomDesc.gameObject.transform.localPosition.y - 8, 0);
        }
    }

	public void Onclicked_menuSwiching(ShopType shopType)
	{
		ChangeMenu (shopType);
	}

	/// <summary>
	/// Change to menu.
	/// </summary>
	private void ChangeMenu( ShopType changeShopType, bool bForce = false )
	{
        // Re-selecting the current tab does nothing unless bForce is set.
        if (!bForce && changeShopType == m_showShopType)
        {
            return;
        }

	    m_showShopType = changeShopType;

	    // All three views are hidden first, so exactly the one matching the new tab is turned back
	    // on below; any other ShopType leaves all three hidden.
	    m_objThemeScrollView.SetActive( false );
		m_objDecorationScrollView.SetActive( false );
		m_objItemShopView.SetActive( false );

		if( m_showShopType == ShopType.Skin )
		{
			if( m_layerTextTitle != null )
			{
				m_layerTextTitle.SetText ( CLocalizationManager.Instance.GetLocString( "TEXT_SELECT_THEME" ), CLocalizationManager.Instance.GetFont() );
			}
			m_objThemeScrollView.SetActive( true );
			// Opening the theme tab stores 1 in this PlayerPrefs key, which SetNewIcons reads to
			// drop the tab's New badge.
			PlayerPrefs.SetInt(CTypeDef.Instance.m_strThemeNewSave, 1);
		}
		else if( m_showShopType == ShopType.Decoration )
		{
			if( m_layerTextTitle != null )
			{
				m_layerTextTitle.SetText( CLocalizationManager.Instance.GetLocString( "TEXT_SELECT_DECORATION" ), CLocalizationManager.Instance.GetFont() );
			}
			m_objDecorationScrollView.SetActive( true );
			PlayerPrefs.SetInt(CTypeDef.Instance.m_strDecoNewSave, 1);
		}
		else if( m_showShopType == ShopType.Item )
		{
			m_objItemShopView.SetActive( true );
		}

        // Runs after the flag write above, so the badge of the tab just opened clears at once.
        SetNewIcons();
    }

    private void SetNewIcons()
    {
        // PlayerPrefs.GetInt returns 0 for a missing key, so a tab shows the New badge until it
        // has been opened at least once.
        if (PlayerPrefs.GetInt(CTypeDef.Instance.m_strThemeNewSave) == 1)
        {
            m_clsMenuSwichingButton.ShowBadge(ShopType.Skin, CMenuButton.BadgeType.None);
        }
        else
        {
            m_clsMenuSwichingButton.ShowBadge(ShopType.Skin, CMenuButton.BadgeType.New); 
        }

        if (PlayerPrefs.GetInt(CTypeDef.Instance.m_strDecoNewSave) == 1)
        {
            m_clsMenuSwichingButton.ShowBadge(ShopType.Decoration, CMenuButton.BadgeType.None);
        }
        else
        {
            m_clsMenuSwichingButton.ShowBadge(ShopType.Decoration, CMenuButton.BadgeType.New); 
        }
    }

    /// <summary>
    /// Prepares the skin list.
    /// </summary>
    private void PrepareSkinList()
    {
        // Group sizes are set before panels are created, and panel creation must precede SetPanel,
        // which reads the instantiated panels.
        SetSkinGroup( ShopType.Skin );
        SetSkinGroup( ShopType.Decoration );
        CreateSkinPanel();
        CreateDecorationPanel();
        SetPanel( ShopType.Skin );
        SetPanel( ShopType.Decoration );
    }

    /// <summary>
    /// Sets the skin group.
    /// </summary>
    private void SetSkinGroup( ShopType shopType )
    {
        // Only Skin and Decoration have scroll groups; any other type gets null and leaves here
        // unchanged.
        GameObject objGroup = GetScrollGroup( shopType );
        if( objGroup == null )
        {
            return;
        }

        // Height before resizing, truncated to a whole number; it is needed to work out how far
        // the group must shift.
        float fPrevGroupHeight = (int)objGroup.GetComponent<RectTransform>().sizeDelta.y;
        RectTransform rt = objGroup.GetComponent<RectTransform> ();
        rt.sizeDelta = new Vector2 ( rt.sizeDelta.x, GetTotalViewHeight ( shopType ));
        // The group moves down by half of its growth; for example, from 600 to 980 high it ends at
        // y -190, and the next line leaves the same x and y with z set to -100.
        rt.position = new Vector3(0, -(GetTotalViewHeight( shopType ) - fPrevGroupHeight ) / 2.0f, 0 );
        objGroup.transform.position = new Vector3( objGroup.transform.position.x, -(GetTotalViewHeight( shopType ) - fPrevGroupHeight ) / 2.0f, -100f );
    }

    private void SetPanel( ShopType shopType )
    {
        if ( shopType == ShopType.Skin )
        {
            // Panel i is filled from skin info entry i, so the skin info list must hold at least
            // as many entries as there are panels.
            for ( int i = 0; i < m_listSkinPanel.Count; i++ )
            {
                CSkinPanel clsSkinPanel = m_listSkinPanel [ i ].GetComponent<CSkinPanel> ();
                clsSkinPanel.SetPanel ( i, CSkinManager.Instance.GetSkinInfo() [ i ].nState,
                                       CSkinManager.Instance.GetSkinInfo() [ i ].strTitle, CSkinManager.Instance.GetSkinInfo() [ i ].strIcon,
                                       CSkinManager.Instance.GetSkinInfo() [ i ].dValue, CSkinManager.Instance.GetSkinInfo() [ i ].strIap );

                // The four callbacks route the panel's buttons back to apply, coin purchase,
                // in-app purchase and preview selection.
                clsSkinPanel.SetDelegate ( OnClicked_SetSkin, OnClicked_PurchaseWithCoin, OnClicked_PurchaseWithIap, OnClicked_Select );
            }

            // Marks the stored theme as applied, and the loop after it leaves only the panel with
            // the stored SkinId selected.
            UpdateAppliedSkinPanel( CSkinManager.Instance.SkinId );

            foreach ( GameObject objPanelGo in m_listSkinPanel )
            {
                CSkinPanel clsSkinPanel = objPanelGo.GetComponent<CSkinPanel> ();
                clsSkinPanel.SetSelected ( clsSkinPanel.GetPanelId () == CSkinManager.Instance.SkinId );
            }
        }
        else if ( shopType == ShopType.Decoration )
        {
            foreach( KeyValuePair<int, GameObject> entry in m_dicDecorationPanel )
            {
                CDecorationPanel clsDecoPanel = entry.Value.GetComponent<CDecorationPanel> ();
                // The dictionary key serves as the panel id, so the panel's callbacks report the
                // decoration id.
                clsDecoPanel.SetPanel( entry.Key, CDecorationManager.Instance.GetDecorationInfo( entry.Key ) );
                clsDecoPanel.SetDelegate( OnClicked_SetDecoration, OnClicked_PurchaseDecorationWithCoin );
            }
        }
    }

    /// <summary>
    /// Gets the total view height.
    /// </summary>
    /// <returns>The total view height.</returns>
    private float GetTotalViewHeight( ShopType shopType )
    {
        switch( shopType )
        {
            default:
                // Types without a grid have zero height.
                return 0;
            case ShopType.Skin:
                {
                    // One panel per theme, as CreateSkinPanel makes them: six in 2 columns give 3
                    // rows; a partial last row is rounded up.
                    int nRowCount = CSkinManager.MAX_SKIN_COUNT / m_nSkinColumncount;
                    if ( CSkinManager.MAX_SKIN_COUNT % m_nSkinColumncount != 0 )
                    {
                        nRowCount++;
                    }

                    // The extra 40 pads the bottom; with 3 rows the height is 130 + 270 * 3 + 40 =
                    // 980.
                    return GetTitleHeight ( ShopType.Skin ) + GetPanalHeight ( ShopType.Skin ) * nRowCount + 40;
                }
            case ShopType.Decoration:
                {
                    Dictionary<int, DecorationInfo> dicDecoInfo = CDecorationManager.Instance.GetDecorationDictionary();
                    int nDecoCount = 0;
                    int line = 0;
                    // Repeats CreateDecorationPanel's placement counting in the dictionary's
                    // enumeration order, so the computed height matches where panels are actually
                    // put.
                    foreach( KeyValuePair<int, DecorationInfo> entry in dicDecoInfo )
                    {
                        // When the entry keyed 101 would land mid-row, counting jumps to the start
                        // of the next row; with 5 columns and 7 entries before it, line is 1 and
                        // nDecoCount becomes 10, so it begins row 2 at column 0.
                        if (entry.Key == 101 && nDecoCount % m_nDecorationColumnCount != 0)
                        { 
                            line = nDecoCount / m_nDecorationColumnCount;
                            nDecoCount = (line + 1) * m_nDecorationColumnCount;
                        }
                        nDecoCount++;
                    }

                    // Rows are rounded up; 12 slots give 3 rows and a height of 130 + 290 * 3 + 40
                    // = 1040.
                    int nRowCount = nDecoCount / m_nDecorationColumnCount;
                    if ( nDecoCount % m_nDecorationColumnCount != 0 )
                    {
                        nRowCount++;
                    }

                    return GetTitleHeight ( ShopType.Decoration ) + GetPanalHeight ( ShopType.Decoration ) * nRowCount + 40;
                }
        }
    }

    /// <summary>
    /// Gets the scroll group.
    /// </summary>
    /// <returns>The scroll group.</returns>
    /// <param name="shopType">Shop type.</param>
    private GameObject GetScrollGroup( ShopType shopType )
    {
        GameObject objGroup = null;
        switch( shopType )
        {
            case ShopType.Skin:
            {
                objGroup = m_objThemeSkinGroup;
                break;
            }
            case ShopType.Decoration:
            {
                objGroup = m_objDecorationSkinGroup;
                break;
            }
        }

        return objGroup;
    }

    /// <summary>
    /// Gets the height of the title.
    /// </summary>
    /// <returns>The title height.</returns>
    /// <param name="type">Type.</param>
    private int GetTitleHeight ( ShopType type )
    {
        // Skin, Decoration and Building all share a 130-unit title; other types get 0.
        switch ( type )
        {
            case ShopType.Skin:
                {
                    return 130;
                }
            case ShopType.Decoration:
                {
                    return 130;
                }
            case ShopType.Building:
                {
                    return 130;
                }
            default:
                {
                    return 0;
                }
        }
    }

    /// <summary>
    /// Gets the height of the panal.
    /// </summary>
    /// <returns>The panal height.</returns>
    /// <param name="type">Type.</param>
    private int GetPanalHeight(ShopType type)
    {
        // Row pitch per grid: 270 for themes, 290 for decorations and 230 for buildings.
        switch (type)
        {
            case ShopType.Skin:
            {
                return 270;
            }
            case ShopType.Decoration:
            {
                return 290;
            }
            case ShopType.Building:
            {
                return 230;
            }
            default:
            {
                return 0;
            }
        }
    }

   /// <summary>
    /// Creates the decoration panel.
    /// </summary>
    private void CreateDecorationPanel()
    {
        // Positions are measured from the group's vertical centre, so the top edge is at half the
        // total height.
        float fStartY = GetTotalViewHeight( ShopType.Decoration ) / 2.0f;
        GameObject prefab = null;

        //Decoration Title
        prefab = Resources.Load("Prefabs/SkinTitle") as GameObject;
        GameObject skin_title = Instantiate(prefab) as GameObject;
        skin_title.transform.SetParent(GetScrollGroup(ShopType.Decoration).transform);
        // The title is centred inside its 130-unit band at the top; integer division gives 130 / 2
        // = 65.
        skin_title.transform.localPosition = new Vector3(0, fStartY - GetTitleHeight(ShopType.Decoration) / 2);
        skin_title.transform.localScale = new Vector3(1, 1, 1);
        skin_title.SetActive(true);
        skin_title.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_SELECT_DECORATION"), CLocalizationManager.Instance.GetFont());

        // Moves to the centre of the first panel row: the title height plus half a panel row, 130
        // + 145, below the top.
        fStartY = fStartY - GetTitleHeight(ShopType.Decoration) - GetPanalHeight(ShopType.Decoration) / 2;

        //Panel group
        prefab = Resources.Load("Prefabs/DecorationPanel") as GameObject;

        Dictionary<int, DecorationInfo> dicDecoInfo = CDecorationManager.Instance.GetDecorationDictionary();
        int nDecoCount = 0;
        int line = 0;
        float row_size = 205;
        // Centres the columns around x 0; with 5 columns and 205 spacing they sit at -410, -205,
        // 0, 205 and 410.
        float row_start = (m_nDecorationColumnCount - 1) * -0.5f * row_size;
        foreach( KeyValuePair<int, DecorationInfo> entry in dicDecoInfo )
        {
            // Same row break as in GetTotalViewHeight; the two loops must stay identical or panels
            // overflow or underfill the sized group.
            if (entry.Key == 101 && nDecoCount % m_nDecorationColumnCount != 0)
            { 
                line = nDecoCount / m_nDecorationColumnCount;
                nDecoCount = (line + 1) * m_nDecorationColumnCount;
            }

            DecorationInfo decoInfo = entry.Value;
            GameObject gPanel = Instantiate( prefab ) as GameObject;

            // Dictionary.Add throws on a repeated key, so this method must run only once per shop
            // instance.
            m_dicDecorationPanel.Add( entry.Key, gPanel );
            line = nDecoCount / m_nDecorationColumnCount;
            gPanel.transform.SetParent( GetScrollGroup( ShopType.Decoration ).transform );
            // Column is the slot modulo the column count and row is the slot divided by it; slot 7
            // with 5 columns is placed at x -205 on row 1.
            gPanel.transform.localPosition = new Vector3( row_start + ( nDecoCount % m_nDecorationColumnCount ) * row_size, fStartY - GetPanalHeight( ShopType.Decoration ) * line );
            gPanel.transform.localScale = new Vector3( 1, 1, 1 );
            gPanel.SetActive( true );
            nDecoCount++;
        }
    }

    /// <summary>
    /// Creates the skin panel.
    /// </summary>
    private void CreateSkinPanel()
    {
        // With 980 total height, fStartY is 490, the title centre sits at 425 and the first row
        // centre at 490 - 130 - 135 = 225.
        float fStartY = GetTotalViewHeight(ShopType.Skin) / 2.0f;
        GameObject prefab = null;

        //Title
        prefab = Resources.Load("Prefabs/SkinTitle") as GameObject;
        GameObject skin_title = Instantiate(prefab) as GameObject;
        skin_title.transform.SetParent( GetScrollGroup(ShopType.Skin).transform);
        skin_title.transform.localPosition = new Vector3(0, fStartY - GetTitleHeight(ShopType.Skin) / 2);
        skin_title.transform.localScale = new Vector3(1, 1, 1);
        skin_title.SetActive(true);
        skin_title.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_SELECT_THEME"), CLocalizationManager.Instance.GetFont());

        fStartY = fStartY - GetTitleHeight(ShopType.Skin) - GetPanalHeight(ShopType.Skin) / 2;

        prefab = Resources.Load("Prefabs/SkinPanel") as GameObject;

        int nPanelCount = 0;
        int line = 0;
        float row_size = 500;
        // Two columns spaced 500 apart sit at x -250 and 250.
        float row_start = (m_nSkinColumncount - 1) * -0.5f * row_size;
        for (int i = 0; i < CSkinManager.MAX_SKIN_COUNT; i++)
        {
            GameObject gPanel = Instantiate(prefab) as GameObject;
            m_listSkinPanel.Add(gPanel);

            // Slot i goes to row i / 2, so panels 0 and 1 share the top row at y 225 and panels 2
            // and 3 sit at -45.
            line = nPanelCount / m_nSkinColumncount;
            gPanel.transform.SetParent( GetScrollGroup(ShopType.Skin).transform);
            gPanel.transform.localPosition = new Vector3(row_start + (nPanelCount % m_nSkinColumncount) * row_size, fStartY - GetPanalHeight(ShopType.Skin) * line);
            gPanel.transform.localScale = new Vector3(1, 1, 1);
            gPanel.SetActive(true);
            nPanelCount++;
        }
    }

    /// <summary>
    /// The panel with the given id becomes APPLYIED and selected; a panel previously APPLYIED drops
    /// back to PURCHASED, and every other panel is deselected without any other state change.
    /// </summary>
    private void UpdateAppliedSkinPanel( int nAppliedPanelId )
    {
        foreach ( GameObject objPanel in m_listSkinPanel )
        {
            CSkinPanel clsSkinPanel = objPanel.GetComponent<CSkinPanel>();
            if ( clsSkinPanel.GetPanelId() == nAppliedPanelId )
            {
                clsSkinPanel.SetPanelState ( PANEL_STATE.APPLYIED );
                clsSkinPanel.SetSelected ( true );
            }
            else
            {
	            if ( clsSkinPanel.GetPanelState () == PANEL_STATE.APPLYIED )
	            {
		            clsSkinPanel.SetPanelState ( PANEL_STATE.PURCHASED );
	            }	

                clsSkinPanel.SetSelected ( false );	
            }
        }
    }

    private void ApplySkin(int nSkinId)
    {
        // Skin id 0 means random mode: a coroutine cycles themes instead of applying one fixed
        // theme.
        if (nSkinId == 0)
        {
            m_objRandomSkinText.SetActive(true);
            StartCoroutine(SwichingRandomSkin());
        }
        else
        {
            m_objRandomSkinText.SetActive(false);
            CSkinManager.Instance.ApplySkin(nSkinId);
            // Each real theme change also rebuilds the buildings with that theme.
            UpdateBuilding(nSkinId);
        }
    }

    private IEnumerator SwichingRandomSkin()
    {
        if (!m_bSwichingRandomSkin)
        {
            // Panel 0 is the random-theme panel, and the loop runs only while it stays selected.
            CSkinPanel clsRandomSkinPanel = m_listSkinPanel[0].GetComponent<CSkinPanel>();

            List<CSkinManager.SKIN_INFO> avaliableSkinInfos = CSkinManager.Instance.AvaliableSkinInfos();
            Debug.Log("SwichingRandomSkin " + clsRandomSkinPanel.IsSelected() + " / " + avaliableSkinInfos.Count);

            m_bSwichingRandomSkin = true;

            // Starts at a random available theme, then walks forward through the list, wrapping to
            // 0 at the end.
            int nIndex = Random.Range(0, avaliableSkinInfos.Count);
            while (clsRandomSkinPanel.IsSelected())
            {
                if (nIndex >= avaliableSkinInfos.Count)
                {
                    nIndex = 0;
                }

                int nSkinId = avaliableSkinInfos[nIndex].nSkinId;
                CSkinManager.Instance.ApplySkin(nSkinId);
                UpdateBuilding(nSkinId);

                nIndex++;

                // Themes change every 5 seconds; selecting another panel ends the loop only at the
                // next check after this wait.
                yield return new WaitForSeconds(5.0f);
            }

            // Cleared when the loop ends, so a later ApplySkin(0) can start cycling again.
            m_bSwichingRandomSkin = false;
        }
    }

    /// <summary>
    /// Raises the clicked set decoration event.
    /// </summary>
    /// <param name="nPanelId">N panel identifier.</param>
    public void OnClicked_SetDecoration( int nPanelId )
    {
        Debug.Log( "OnClicked_SetDecoration " + nPanelId );

        // Clicking toggles: an unselected decoration is turned on and a selected one is turned
        // off.
        bool bUse = !CDecorationManager.Instance.GetDecorationInfo( nPanelId ).bSelected;
        // Only turning a decoration on is limited; when the manager reports the selection is full,
        // the max-decoration alert is shown and nothing changes.
        if( bUse && CDecorationManager.Instance.IsFullSelect() )
        {
            ShowAlertDialog( false );
            return;
        }

        // Manager state, panel highlight and built object are updated in that order so all three
        // agree.
        CDecorationManager.Instance.SelectedDecoration( nPanelId, bUse );
        m_dicDecorationPanel[ nPanelId ].GetComponent<CDecorationPanel>().SetSelected( bUse );
        ConstructDecoration( nPanelId , bUse );
    }

    /// <summary>
    /// Updates the decorations.
    /// </summary>
    private void UpdateDecorations()
    {
        // Every decoration is removed first and the selected ones are then built, so the scene
        // matches the saved selection whatever was built before.
        Dictionary<int, DecorationInfo> dicDecoInfo = CDecorationManager.Instance.GetDecorationDictionary();
        foreach( KeyValuePair<int, DecorationInfo> entry in dicDecoInfo )
        {
            ConstructDecoration( entry.Key, false );
        }

        //Update selected decorations
        foreach( KeyValuePair<int, DecorationInfo> entry in dicDecoInfo )
        {
            DecorationInfo decoInfo = entry.Value;
            if( decoInfo.bSelected )
            {
                ConstructDecoration( entry.Key, true );
            }
        }
    }

    /// <summary>
    /// Raises the clicked set skin event.
    /// </summary>
    /// <param name="nPanelId">N panel identifier.</param>
    public void OnClicked_SetSkin( int nPanelId )
    {
        Debug.Log( "OnClicked_SetSkin " + nPanelId );
        // The panel id is stored directly as the skin id; for 0 the manager is also asked to
        // change its random skin id before saving.
        CSkinManager.Instance.SkinId = nPanelId;

        if (CSkinManager.Instance.SkinId == 0)
        {
            CSkinManager.Instance.ChangeRandomSkinId();
        }

        CSkinManager.Instance.SaveSkin();
        // Panel states are updated before ApplySkin, so a random-mode coroutine started by it
        // already sees panel 0 selected.
        UpdateAppliedSkinPanel( nPanelId );
        ApplySkin( nPanelId );
    }

    private void ConstructDecoration( int nDecoId, bool bConstruct )
    {
        // false removes the decoration and true builds it, both through CBuildingManager.
        if( !bConstruct )
        {
            m_clsBuildingManager.DestructDecoration( nDecoId );
            return;
        }

        m_clsBuildingManager.ConstructDecoration( nDecoId );
    }

    /// <summary>
    /// Raises the decoration purchase event.
    /// </summary>
    /// <param name="nPanelId">N panel identifier.</param>
    public void OnDecorationPurchase( int nPanelId )
    {
        int nPrice = CDecorationManager.Instance.GetDecorationInfo( nPanelId ).nCoinPrice;
        // Spending is done by adding the negated price.
        CCoinManager.Instance.AddCoin( -nPrice );
        CDecorationManager.Instance.PurchasedDecoration( nPanelId );

        m_dicDecorationPanel[ nPanelId ].GetComponent<CDecorationPanel>().SetPurchased( true );
		string strUnitName = "buyDecoration_" + nPanelId;
		// Records the coin spend with a unit name built from the decoration id and the price.
		CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData(CAnalyticsManager.spendCoins, strUnitName, nPrice);
    }

    /// <summary>
    /// Confirmation callback for buying a theme with coins; nPanelId indexes both the skin info
    /// list and m_listSkinPanel.
    /// </summary>
    public void OnPurchase( int nPanelId )
    {
        // dValue is truncated to an int for the deduction and analytics; the dialog shows the
        // untruncated value.
        int nPrice = (int)CSingletonGameObj<CSkinManager>.Instance.GetSkinInfo()[ nPanelId ].dValue;
        CCoinManager.Instance.AddCoin( -nPrice );

        CSkinManager.SKIN_INFO sInfo = CSingletonGameObj<CSkinManager>.Instance.GetSkinInfo()[ nPanelId ];
        sInfo.nState = PANEL_STATE.PURCHASED;
        sInfo.strIcon = "icon_purchased";
        // The edited record is written back at the index of the entry with the same skin id, then
        // saved, so the purchase persists.
        int nIndex = CSingletonGameObj<CSkinManager>.Instance.GetSkinInfo().FindIndex( x => x.nSkinId == sInfo.nSkinId );
        CSingletonGameObj<CSkinManager>.Instance.GetSkinInfo().RemoveAt( nIndex );
        CSingletonGameObj<CSkinManager>.Instance.GetSkinInfo().Insert( nIndex, sInfo );
        CSingletonGameObj<CSkinManager>.Instance.SaveSkin();

        m_listSkinPanel[ nPanelId ].GetComponent<CSkinPanel>().SetPanelState ( PANEL_STATE.PURCHASED );

		string strUnitName = "buySkin_" + nPanelId;
		CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData(CAnalyticsManager.spendCoins, strUnitName, nPrice);
    }

    public void OnClicked_PurchaseDecorationWithCoin( int nPanelId )
    {
        Debug.Log( "OnClicked_PurchaseDecorationWithCoin " + nPanelId );

        // When the test flag is set, the coin check is skipped; a price equal to the coin balance
        // is allowed.
        if ( !CTypeDef.Instance.m_bTestFreeBuyTheme && CDecorationManager.Instance.GetDecorationInfo( nPanelId ).nCoinPrice > CCoinManager.Instance.GetCoin() )
        {
            Debug.Log( "Not Enough Coin" );
            ShowAlertDialog(true);
            return;
        }

        m_objPurchaseDlg.GetComponent<CPurchaseDialog>().SetInfo( CLocalizationManager.Instance.GetLocString( "TEXT_PURCHASE" ), //Popup title
            string.Format( CLocalizationManager.Instance.GetLocString( "TEXT_BUY_DECORATION_DESC" ), "<color=#FED903>" + CDecorationManager.Instance.GetDecorationInfo( nPanelId ).strName + "</color>", CDecorationManager.Instance.GetDecorationInfo( nPanelId ).nCoinPrice ), //popup description text
            string.Format( "{0:N0}", CDecorationManager.Instance.GetDecorationInfo( nPanelId ).nCoinPrice ),
            nPanelId, OnDecorationPurchase );
        // The dialog is only configured and shown here; OnDecorationPurchase runs if the purchase
        // is confirmed.
        m_objPurchaseDlg.SetActive( true );
    }

	public void OnClicked_PurchaseWithCoin(int nPanelId)
	{
		Debug.Log("OnClicked_PurchaseCoin " + nPanelId);

        // Same coin check as for decorations, but against the theme's dValue.
        if (!CTypeDef.Instance.m_bTestFreeBuyTheme)
        {
            if (CSingletonGameObj<CSkinManager>.Instance.GetSkinInfo()[nPanelId].dValue > CCoinManager.Instance.GetCoin())
            {
                Debug.Log("Not Enough Coin");
                ShowAlertDialog(true);
                return;
            }
        }

        m_objPurchaseDlg.GetComponent<CPurchaseDialog>().SetInfo(CLocalizationManager.Instance.GetLocString("TEXT_PURCHASE"), //Popup title
            string.Format(CLocalizationManager.Instance.GetLocString("TEXT_BUY_THEME_DESC"), "<color=#FED903>" + CSingletonGameObj<CSkinManager>.Instance.GetSkinInfo()[nPanelId].strTitle + "</color>", CSingletonGameObj<CSkinManager>.Instance.GetSkinInfo()[nPanelId].dValue), //popup description text
            string.Format("{0:N0}", CSingletonGameObj<CSkinManager>.Instance.GetSkinInfo()[nPanelId].dValue),
            nPanelId, OnPurchase);
        // OnPurchase does the actual deduction once the dialog confirms.
        m_objPurchaseDlg.SetActive(true);
	}

	/// <summary>
	/// true shows the not-enough-coin text; false shows the max-decoration text, filled in with the
	/// manager's max selection count.
	/// </summary>
	public void ShowAlertDialog(bool bNotEnoghCoin)
	{
		if (bNotEnoghCoin)
		{
            m_objTextAlertDlgTitle.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_PURCHASE"), CLocalizationManager.Instance.GetFont());
			m_objTextAlertDlgDesc.GetComponent<Text>().text = CLocalizationManager.Instance.GetLocString("TEXT_NOT_ENOUGH_COIN");
		}
		else
		{
            m_objTextAlertDlgTitle.GetComponent<CLayerText>().SetText(CLocalizationManager.Instance.GetLocString("TEXT_MAX_DECORATION_TITLE"), CLocalizationManager.Instance.GetFont());
            m_objTextAlertDlgDesc.GetComponent<Text>().text = string.Format(CLocalizationManager.Instance.GetLocString("TEXT_MAX_DECORATION_DESC"), CDecorationManager.Instance.GetMaxSelectCount());
		}

        // The description is a plain UI Text, so its font is set here for both messages.
        m_objTextAlertDlgDesc.GetComponent<Text>().font = CLocalizationManager.Instance.GetFont();
		m_objAlertDlg.SetActive(true);
	}

    /// <summary>
    /// Marks a theme bought through billing as purchased, with the same write-back and save as
    /// OnPurchase but without spending coins.
    /// </summary>
    private void SetPanelStateToPurchase(int nPanelId)
    {
        // Ids below 1, including the random-theme panel 0, are ignored.
        if (nPanelId < 1)
        {
            return;
        }

        CSkinManager.SKIN_INFO sInfo = CSingletonGameObj<CSkinManager>.Instance.GetSkinInfo()[nPanelId];
        sInfo.nState = PANEL_STATE.PURCHASED;
        sInfo.strIcon = "icon_purchased";
        int nIndex = CSingletonGameObj<CSkinManager>.Instance.GetSkinInfo().FindIndex(x => x.nSkinId == sInfo.nSkinId);
        CSingletonGameObj<CSkinManager>.Instance.GetSkinInfo().RemoveAt(nIndex);
        CSingletonGameObj<CSkinManager>.Instance.GetSkinInfo().Insert(nIndex, sInfo);
        CSingletonGameObj<CSkinManager>.Instance.SaveSkin();

        m_listSkinPanel[nPanelId].GetComponent<CSkinPanel>().SetPanelState(PANEL_STATE.PURCHASED);

        string strUnitName = "buySkin_" + nPanelId;
        // Logged as a purchase event with count 1 rather than a coin spend.
        CSingletonGameObj<CAnalyticsManager>.Instance.SetSingleEventData(CAnalyticsManager.purchase, strUnitName, 1);
    }

    /// <summary>
    /// Callback for both direct in-app purchases and restores; it hides the loading overlay in
    /// every case.
    /// </summary>
    private void OnPurchaseComplete(string _productIdentifier, bool bResult)
    {
		int nSkinId = CSingletonGameObj<CSkinManager>.Instance.GetSkinIdWithProductId(_productIdentifier);
		m_objLoading.SetActive(false);

		// Product ids that map to no theme return -1 and are handed to the item shop.
		if (nSkinId == -1)		// IAP : REMOVE AD, GEMSHOP 
		{
			m_clsItemShopManager.OnPurchaseComplete(_productIdentifier, bResult);
			return;
		}

		// Theme results are ignored while the theme view is hidden.
		if (!m_objThemeScrollView.activeSelf)		// IAP : THEME 
		{
			return;
		} 

        Debug.Log("OnPurchaseComplete(Theme) : " + _productIdentifier + " " + bResult);

        if (!bResult || nSkinId == -1)
        {
            return;
        }

        SetPanelStateToPurchase(nSkinId);
    }

    public void OnClicked_PurchaseWithIap(int nPanelId)
    {      
		Debug.Log("OnClicked_PurchaseIap " + nPanelId);

		m_objLoading.SetActive(true);
		// The panel id is turned into a billing product id; the loading overlay stays up until
		// OnPurchaseComplete runs.
		CBilling.Instance.Purchase ( CSingletonGameObj<CSkinManager>.Instance.GetProductId ( nPanelId ), OnPurchaseComplete );
    }

    /// <summary>
    /// Preview selection: highlights only the clicked panel and applies its theme, but unlike
    /// OnClicked_SetSkin it neither stores SkinId nor saves.
    /// </summary>
    public void OnClicked_Select(int nPanelId)
    {
        Debug.Log("OnClicked_Select : " + nPanelId);
        foreach (GameObject objPanel in m_listSkinPanel)
        {
            CSkinPanel clsSkinPanel = objPanel.GetComponent<CSkinPanel>();
            if (clsSkinPanel.GetPanelId() == nPanelId)
            {
                clsSkinPanel.SetSelected(true);
            }
            else
            {
                clsSkinPanel.SetSelected(false);
            }
        }

        ApplySkin(nPanelId);
    }

	private IEnumerator TimeOutRestorePurchase()
	{
		// Hides the loading overlay after 10 seconds whether or not any restore result has
		// arrived.
		yield return new WaitForSeconds(10.0f);
		m_objLoading.SetActive(false);
	}

    public void OnClicked_RestorePurchase()
    {
        CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");
        m_objLoading.SetActive(true);

		CBilling.Instance.RestorePurchase ( OnPurchaseComplete );

		StartCoroutine ( TimeOutRestorePurchase () );
    }

    /// <summary>
    /// Updates the building.
    /// </summary>
    /// <param name="nSkinId">N skin identifier.</param>
    void UpdateBuilding(int nSkinId)
    {
        // All buildings are removed and 6 are rebuilt with the given skin.
        m_clsBuildingManager.DestructBuildingAll();
        List<int> lstRandBuildingId = new List<int>();
        for (int i = 0; i < 15; i++)
        {
            // Pool of building ids 0 to 14; each pick is removed, so the 6 ids chosen never
            // repeat.
            lstRandBuildingId.Add(i);
        }

        for (int i = 0; i < 6; i++)
        {
            int nBuildingType = 0,nRand = Random.Range(0, lstRandBuildingId.Count);
            // Building type is always 0; the position is built from slot index i and that type.
            m_clsBuildingManager.ConstructBuilding(nBuildingType, lstRandBuildingId[nRand], new AXIS(i, nBuildingType), nSkinId);
            lstRandBuildingId.RemoveAt(nRand);
        }
    }

	void OnEnable()
	{
		// Pending local notifications are cleared whenever the shop becomes active.
		CLocalNotification.Instance.ClearNotificationOnly();
	}

	void OnApplicationPause(bool pauseStatus)
	{
        Debug.Log("OnApplicationPause " + pauseStatus);

		// Going away schedules the come-back reminder; coming back, like OnEnable, clears it.
		if (pauseStatus)
		{
			CLocalNotification.Instance.CreateNotification();
		}
		else
		{
			CLocalNotification.Instance.ClearNotificationOnly();
		}
	}

    public void OnClicked_Back()
    {
        CMusicManager.Instance.PlayerEffect("Sounds/ButtonClicked");

		// Leaves the shop by loading the main scene named by CSceneManager.
		Application.LoadLevel(CSceneManager.Instance.GetSceneName(CSceneManager.SceneType.Main));
    }
    /// <summary>
    /// Inits the coin info.
    /// </summary>
    private void InitCoinInfo()
    {
        // Nothing is shown when coins are disabled.
        if (!CTypeDef.Instance.m_bUseCoin)
        {
            return;
        }

        // The coin view is created only once and then reused; it sits at (380, 880) under the
        // canvas parent.
        if (m_objCoinView == null)
        {
            GameObject prefabCoin = Resources.Load("Prefabs/CoinView") as GameObject;
            m_objCoinView = Instantiate(prefabCoin) as GameObject;
            m_objCoinView.transform.SetParent(m_objCanvasParent.transform);
            m_objCoinView.transform.localPosition = new Vector3(380, 880, 0);
            m_objCoinView.transform.localScale = new Vector3(1, 1, 1);
        }

        m_objCoinView.SetActive(true);
        // Registers the view with the coin manager, which can then refresh it as coins change.
        CCoinManager.Instance.SetCoinView(m_objCoinView);
    }
}
