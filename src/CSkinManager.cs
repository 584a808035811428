/*
 * Keeps the catalog of six background skins and shows the one in use. Awake builds the catalog
 * from purchase-store JSON before Start applies the chosen skin, so the list is filled first.
 * GetGameSkinId returns either the fixed SkinId or a persisted random pick among purchased skins.
 * ApplySkin swaps scene sprites loaded from Resources and enables the matching skin object.
 * SaveSkin writes the selection to PlayerPrefs and sends the catalog back through CPurchase in the
 * key layout LoadSkin reads.
 */
using UnityEngine;
using System.Collections.Generic;
using JSON;

public class CSkinManager : CSingletonGameObj<CSkinManager> {
    public const string strP2 = "<secret-p2>";
	public const int MAX_SKIN_COUNT = 6;
	public enum SKIN_ID
	{
		RandomSkin 		= 0,
		DefaultSkin 	= 1,
		Xmas			= 2,
		Egypt			= 3,
		Paris			= 4,
		China			= 5,

	};

	/// <summary>
	/// One catalog entry. dValue, nState, strIcon and strTitle come from the JSON keys "pr", "st",
	/// "ic" and "ti", and strIap holds a store price string only for skins that have a product id.
	/// </summary>
	public struct SKIN_INFO
	{
		public int nSkinId;
		public double dValue;
		public string strIcon;
		public string strTitle;
		public string strIap;
		public PANEL_STATE nState;

		public string ToString()
		{
			return "Skin Info : ID[ " + nSkinId + " ] TITLE [ "
				+ strTitle + " ] VALUE[ " + dValue + " ] STATE[ " + nState + "] IAP[ " + strIap + " ]";
		}
	}
	[SerializeField] public GameObject m_objMainUpper;
	[SerializeField] public GameObject		m_objLandPattern;
	[SerializeField] public GameObject		m_objSkyPattern;
	[SerializeField] public GameObject		m_objMountain;
	[SerializeField] public List<GameObject> m_listSkinObject;

	// local member.
	List<SKIN_INFO> m_listSkinInfo;

	/// <summary>
	/// Zero means the player wants a random skin; any other value is a fixed skin id persisted
	/// under "SkinId".
	/// </summary>
	public int SkinId 		{ get; set; }
	public int RandomSkinId { get; set; }

    void Awake()
    {
        m_listSkinInfo = new List<SKIN_INFO>();

        LoadSkin();
    }

    void Start()
    {
        ApplySkin(GetGameSkinId());
    }

    /// <summary>
    /// Returns SkinId when it is fixed. Otherwise it returns the stored random id, drawing a new
    /// one when none is stored yet or when a new game asks for one. Example: SkinId 0, stored
    /// random 4 and bNewGame false give 4; with bNewGame true a fresh purchased skin is picked and
    /// stored.
    /// </summary>
    public int GetGameSkinId(bool bNewGame = false)
    {
        if (SkinId != 0)
            return SkinId;

        // random skin..
        RandomSkinId = PlayerPrefs.GetInt("SkinRandomId");
        if (RandomSkinId == 0 || bNewGame == true)
        {
            ChangeRandomSkinId();
        }
        return RandomSkinId;
    }

	/// <summary>
	/// Picks uniformly among purchased skins, since Range with int bounds excludes count. It falls
	/// back to 1, DefaultSkin, when none are purchased, then persists the pick.
	/// </summary>
	public void ChangeRandomSkinId()
	{
		List<SKIN_INFO> list = AvaliableSkinInfos();

		int count = list.Count;
		if (count == 0)
		{
			RandomSkinId = 1;
		}
		else
		{
			RandomSkinId = list[UnityEngine.Random.Range(0, count)].nSkinId;
		}

		PlayerPrefs.SetInt("SkinRandomId", RandomSkinId);
	}

	public List<SKIN_INFO> AvaliableSkinInfos()
	{
		List<SKIN_INFO> list= new List<SKIN_INFO>();
		foreach( SKIN_INFO info in m_listSkinInfo)
		{
			// Id 0 is the random choice itself, so it is never a candidate.
			if ( info.nSkinId == 0 ) continue;

			if ( info.nState == PANEL_STATE.PURCHASED )
				list.Add(info);
		}
		return list;
	}

    /// <summary>
    /// CPurchase is initialised before its info strings are read.
    /// </summary>
    public void LoadSkin()
    {
		// initizlie iAP
		CPurchase.Initialize();

		// read base information.
		JSONObject  baseInfo		= JSONObject.Parse( CPurchase.GetBaseInfo() );
		JSONObject  baseInfoTemp	= JSONObject.Parse( CPurchase.GetPurchaseInfo() );

		// With no saved purchase info, the base info serves for every skin.
		if ( baseInfoTemp == null )
		{
			baseInfoTemp = baseInfo;
		}

		Debug.Log( baseInfoTemp.ToString() );

        // temporary skin information initialize..
        for( int i = 0 ; i < MAX_SKIN_COUNT ; ++i )
        {
			
			SKIN_INFO skinInfo = new SKIN_INFO();

            skinInfo.nSkinId    = i;
            JSONObject jsonObject;
			// For each skin the saved entry wins. A skin missing from the saved data falls back to
			// its base entry, looked up by the id as a decimal string.
			if ( baseInfoTemp.GetObject(skinInfo.nSkinId.ToString()) == null)
            {
                jsonObject = baseInfo;
            }              
			else           
				jsonObject = baseInfoTemp;             

		    skinInfo.dValue     = jsonObject.GetObject( skinInfo.nSkinId.ToString()).GetNumber( "pr");
		    skinInfo.nState     = (PANEL_STATE)(int)jsonObject.GetObject( skinInfo.nSkinId.ToString()).GetNumber( "st");
		    skinInfo.strIcon    = jsonObject.GetObject( skinInfo.nSkinId.ToString()).GetString( "ic");
			skinInfo.strTitle	= jsonObject.GetObject( skinInfo.nSkinId.ToString()).GetString("ti");

            // Ids 3 to 5 are the ones GetProductId maps to store products, so only they get a
            // price string.
            if ( i > 2 )
            {
				skinInfo.strIap = CBilling.Instance.GetPriceString(GetProductId(i));
            }
            else
                skinInfo.strIap = string.Empty;

            Debug.Log(skinInfo.ToString());
            m_listSkinInfo.Add(skinInfo);
        }

        // Defaults to 1, DefaultSkin, when nothing was saved.
        SkinId = PlayerPrefs.GetInt("SkinId", 1);
    }

    public List<SKIN_INFO> GetSkinInfo()
    {
        return m_listSkinInfo;
    }
    
    public void SaveSkin()
    {
        PlayerPrefs.SetInt("SkinId", SkinId);

        // save changed skin information..
        int nNum = 0;
        JSONObject jsonObject = new JSONObject();

        // Entries are keyed by a running index starting at "0", the same string keys LoadSkin
        // looks up. nSkinId and strIap are not stored.
        jsonObject.Add("Len", m_listSkinInfo.Count);
        foreach (SKIN_INFO skinInfo in m_listSkinInfo)
        {
            JSONObject jsonData = new JSONObject();

            jsonData.Add( "st", (int)skinInfo.nState);
            jsonData.Add( "ti", skinInfo.strTitle);
            jsonData.Add( "ic", skinInfo.strIcon);
            jsonData.Add( "pr", skinInfo.dValue);
            
            jsonObject.Add(string.Format("{0}", nNum++), jsonData);

        }

		CPurchase.UpdatePurchaseInfo(jsonObject.ToString());

    }

    Sprite GetSkinImage( int nSkin, string strImage)
    {
        // Looks under Resources at "Skin/<id>/<name>"; the as-cast yields null when the asset is
        // missing or is not a Sprite.
        return Resources.Load(string.Format("Skin/{0}/{1}", nSkin, strImage), typeof(Sprite) ) as Sprite;
    }

    public void ApplySkin(int nSkin)
    {
        Debug.Log("ApplySkin : " + nSkin);
        // Values below 1, including RandomSkin 0, change nothing.
        if (nSkin < 1)
            return;
        if (m_objMainUpper != null)
            m_objMainUpper.GetComponent<SpriteRenderer>().sprite = GetSkinImage(nSkin, "bg_ptn_main_upper");
        if (m_objMountain != null)
        {
            m_objMountain.GetComponent<SpriteRenderer>().sprite = GetSkinImage(nSkin, "img_mountain");
            // Shifts the mountain by half of how much its sprite height exceeds 2.01 units. A
            // height of 3.01 gives an offset of 0.5, and a height of 2.01 gives 0.
            float fOffset = (m_objMountain.GetComponent<SpriteRenderer>().sprite.bounds.size.y - 2.01f) / 2;
            m_objMountain.transform.localPosition = new Vector3(0, fOffset, 0);
        }
        if (m_objLandPattern != null)
            m_objLandPattern.GetComponent<SpriteRenderer>().sprite = GetSkinImage(nSkin, "bg_ptn_play_land");
        if (m_objSkyPattern != null)
            m_objSkyPattern.GetComponent<SpriteRenderer>().sprite = GetSkinImage(nSkin, "bg_ptn_play_sky");

        // clear skin object.
        foreach (GameObject obj in m_listSkinObject)
        {
            // Every object is turned off first so that only the new skin's object ends up active.
            // The next step indexes by nSkin - 1, so skin 1 enables element 0.
            obj.SetActive(false);
        }

        // activate new skin.
        m_listSkinObject[nSkin - 1].SetActive(true);

    }

    /// <summary>
    /// An nSkinId of -1 means the current game skin. Returns the skin-specific Resources path when
    /// an asset exists there, else the generic strFolder + strImagePath. For example, ("UI/",
    /// "btn", 3) checks "Skin/3/btn" and otherwise returns "UI/btn".
    /// </summary>
    public string GetSkinImagePath(string strFolder, string strImagePath, int nSkinId = -1)
    {
        if (nSkinId == -1)
            nSkinId = GetGameSkinId();
        string strPath = string.Format("Skin/{0}/" + strImagePath, nSkinId);
        if (Resources.Load(strPath) != null)
            return strPath;
        return strFolder + strImagePath;
    }

    // product id maps to the skin id
    public int GetSkinIdWithProductId(string strProductId)
    {
        // Searches ids in order through GetProductId and returns -1 when no skin has this product
        // id.
        for( int i = 0 ; i < MAX_SKIN_COUNT ; ++i )
        {
            if( strProductId.Equals( GetProductId (i) ))
                return i;
        }
        return -1;
    }

    public string GetProductId( int nSkin)
    {
        string strProductID = string.Empty;

        // Only ids 3, 4 and 5 are sold; every other id gets an empty product id.
        if (nSkin == 3)
        {
            strProductID = "theme_egypt";
        }
        else if (nSkin == 4)
        {
            strProductID = "theme_paris";
        }
        else if (nSkin == 5)
        {
            strProductID = "theme_china";
        }

        return strProductID;
    }


}
