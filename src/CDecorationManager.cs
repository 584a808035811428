/*
 * Keeps the catalogue of purchasable decorations and the player's purchased and selected state for
 * each one, and stores that state in PlayerPrefs as JSON. DecorationArrangementInfo and
 * DecorationInfo only hold data. CDecorationManager is a singleton created on first use: its
 * constructor fills a dictionary keyed by integer id, then calls LoadData to apply the saved
 * flags. Callers change state through PurchasedDecoration and SelectedDecoration, and each of
 * these writes the whole purchased set back through SaveData. The catalogue entries are fixed in
 * code, and only the two flags per entry are stored.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Describes how one decoration is placed: a layout kind plus a count and an interval, with the
/// interval set to 0 when it is left out.
/// </summary>
public class DecorationArrangementInfo
{
    public enum ArrangementType
    {
        RegularInterval, RandomArrangement
    }

    /// <summary>
    /// In the catalogue, RandomArrangement entries have a count of 3 or 4 and an interval of 0,
    /// while RegularInterval entries have a count of -1 and an interval of 1.7.
    /// </summary>
    public ArrangementType type;
    public float fInterval;
    public int nCount;

    public DecorationArrangementInfo(ArrangementType type, int nCount, float fInterval = 0.0f)
    {
        this.type = type;
        this.fInterval = fInterval;
        this.nCount = nCount;
    }    
}

/// <summary>
/// One catalogue entry: coin price, localized name, two image paths, placement data, and the two
/// flags that SaveData and LoadData store.
/// </summary>
public class DecorationInfo
{
    public int nCoinPrice;
    public string strName;
    public string strImgPath;
    public string strPrevImgPath;
    public DecorationArrangementInfo arrangementInfo;
    /// <summary>
    /// These two flags are the only fields changed at runtime, and SaveData writes an entry only
    /// when bPurchased is set.
    /// </summary>
    public bool bPurchased;
    public bool bSelected;

    public DecorationInfo(int nCoinPrice, string strName, string strImgPath, string strPrevImgPath, DecorationArrangementInfo clsArrangementInfo, bool bPurchased = false, bool bSelected = false)
    {
        this.nCoinPrice = nCoinPrice;
        this.strName = strName;
        this.strImgPath = strImgPath;
        this.strPrevImgPath = strPrevImgPath;
        this.bPurchased = bPurchased;
        this.bSelected = bSelected;
        arrangementInfo = clsArrangementInfo;
    }
}

public class CDecorationManager
{    
    /// <summary>
    /// Keyed by decoration id (1 to 10 and 101 to 106 in the table below); in the saved JSON the
    /// keys appear as their decimal strings.
    /// </summary>
    private Dictionary<int, DecorationInfo> m_decorationInfos;

    public CDecorationManager()
    {
        // Every entry is built with both flags false, so LoadData must run after every Add to
        // restore the saved state. Dictionary.Add throws ArgumentException on a repeated id, so
        // each new entry needs a fresh key.
        m_decorationInfos = new Dictionary<int, DecorationInfo>();

        m_decorationInfos.Add(10,  new DecorationInfo(5000,  CLocalizationManager.Instance.GetLocString("TEXT_DECORATION"), "Decoration/img_deco_flag_10_small", "Decoration/thumb/img_deco_flag_10", new DecorationArrangementInfo(DecorationArrangementInfo.ArrangementType.RandomArrangement, 3, 0.0f), false, false));
        m_decorationInfos.Add(3,   new DecorationInfo(5000,  CLocalizationManager.Instance.GetLocString("TEXT_DECORATION"), "Decoration/img_deco_flag_03_small", "Decoration/thumb/img_deco_flag_03", new DecorationArrangementInfo(DecorationArrangementInfo.ArrangementType.RandomArrangement, 3, 0.0f), false, false));
        m_decorationInfos.Add(1,   new DecorationInfo(5000,  CLocalizationManager.Instance.GetLocString("TEXT_DECORATION"), "Decoration/img_deco_flag_01_small", "Decoration/thumb/img_deco_flag_01", new DecorationArrangementInfo(DecorationArrangementInfo.ArrangementType.RandomArrangement, 3, 0.0f), false, false));
        m_decorationInfos.Add(2,   new DecorationInfo(5000,  CLocalizationManager.Instance.GetLocString("TEXT_DECORATION"), "Decoration/img_deco_flag_02_small", "Decoration/thumb/img_deco_flag_02", new DecorationArrangementInfo(DecorationArrangementInfo.ArrangementType.RandomArrangement, 3, 0.0f), false, false));
        m_decorationInfos.Add(9,   new DecorationInfo(5000,  CLocalizationManager.Instance.GetLocString("TEXT_DECORATION"), "Decoration/img_deco_flag_09_small", "Decoration/thumb/img_deco_flag_09", new DecorationArrangementInfo(DecorationArrangementInfo.ArrangementType.RandomArrangement, 3, 0.0f), false, false));
        m_decorationInfos.Add(5,   new DecorationInfo(5000,  CLocalizationManager.Instance.GetLocString("TEXT_DECORATION"), "Decoration/img_deco_flag_05_small", "Decoration/thumb/img_deco_flag_05", new DecorationArrangementInfo(DecorationArrangementInfo.ArrangementType.RandomArrangement, 3, 0.0f), false, false));
        m_decorationInfos.Add(6,   new DecorationInfo(5000,  CLocalizationManager.Instance.GetLocString("TEXT_DECORATION"), "Decoration/img_deco_flag_06_small", "Decoration/thumb/img_deco_flag_06", new DecorationArrangementInfo(DecorationArrangementInfo.ArrangementType.RandomArrangement, 3, 0.0f), false, false));
        m_decorationInfos.Add(4,   new DecorationInfo(5000,  CLocalizationManager.Instance.GetLocString("TEXT_DECORATION"), "Decoration/img_deco_flag_04_small", "Decoration/thumb/img_deco_flag_04", new DecorationArrangementInfo(DecorationArrangementInfo.ArrangementType.RandomArrangement, 3, 0.0f), false, false));
        m_decorationInfos.Add(8,   new DecorationInfo(5000,  CLocalizationManager.Instance.GetLocString("TEXT_DECORATION"), "Decoration/img_deco_flag_08_small", "Decoration/thumb/img_deco_flag_08", new DecorationArrangementInfo(DecorationArrangementInfo.ArrangementType.RandomArrangement, 3, 0.0f), false, false));
        m_decorationInfos.Add(7,   new DecorationInfo(5000,  CLocalizationManager.Instance.GetLocString("TEXT_DECORATION"), "Decoration/img_deco_flag_07_small", "Decoration/thumb/img_deco_flag_07", new DecorationArrangementInfo(DecorationArrangementInfo.ArrangementType.RandomArrangement, 3, 0.0f), false, false));
        m_decorationInfos.Add(101, new DecorationInfo(4500,  CLocalizationManager.Instance.GetLocString("TEXT_DECORATION"), "Decoration/img_deco_item_01_small",    "Decoration/thumb/img_deco_item_01",    new DecorationArrangementInfo(DecorationArrangementInfo.ArrangementType.RandomArrangement, 4, 0.0f), false, false));
        m_decorationInfos.Add(102, new DecorationInfo(7000,  CLocalizationManager.Instance.GetLocString("TEXT_DECORATION"), "Decoration/img_deco_item_02_small",    "Decoration/thumb/img_deco_item_02",    new DecorationArrangementInfo(DecorationArrangementInfo.ArrangementType.RandomArrangement, 3, 0.0f), false, false));
        m_decorationInfos.Add(103, new DecorationInfo(3500,  CLocalizationManager.Instance.GetLocString("TEXT_DECORATION"), "Decoration/img_deco_item_03_small",    "Decoration/thumb/img_deco_item_03",    new DecorationArrangementInfo(DecorationArrangementInfo.ArrangementType.RandomArrangement, 3, 0.0f), false, false));
        m_decorationInfos.Add(104, new DecorationInfo(14000, CLocalizationManager.Instance.GetLocString("TEXT_DECORATION"), "Decoration/img_deco_item_04_small",    "Decoration/thumb/img_deco_item_04",    new DecorationArrangementInfo(DecorationArrangementInfo.ArrangementType.RegularInterval, -1, 1.7f), false, false));
        m_decorationInfos.Add(105, new DecorationInfo(12000, CLocalizationManager.Instance.GetLocString("TEXT_DECORATION"), "Decoration/img_deco_item_05_small",    "Decoration/thumb/img_deco_item_05",    new DecorationArrangementInfo(DecorationArrangementInfo.ArrangementType.RegularInterval, -1, 1.7f), false, false));
        m_decorationInfos.Add(106, new DecorationInfo(9000,  CLocalizationManager.Instance.GetLocString("TEXT_DECORATION"), "Decoration/img_deco_item_06_small",    "Decoration/thumb/img_deco_item_06",    new DecorationArrangementInfo(DecorationArrangementInfo.ArrangementType.RandomArrangement, 4, 0.0f), false, false));
        LoadData();
    }

    /// <summary>
    /// Created on first access to Instance, so that first access also reads PlayerPrefs through the
    /// constructor.
    /// </summary>
    static CDecorationManager g_Instance = null;
    public static CDecorationManager Instance
    {
        get
        {
            if (g_Instance == null)
                g_Instance = new CDecorationManager();

            return g_Instance;
        }
    }

    public int GetDecorationCount()
    {
        return m_decorationInfos.Count;
    }

    /// <summary>
    /// Returns the manager's own dictionary rather than a copy, so flag changes made through it are
    /// not stored until something calls SaveData.
    /// </summary>
    public Dictionary<int, DecorationInfo> GetDecorationDictionary()
    {
        return m_decorationInfos;
    }

    /// <summary>
    /// Uses the indexer, so an id missing from the catalogue throws KeyNotFoundException instead of
    /// returning null.
    /// </summary>
    public DecorationInfo GetDecorationInfo(int nKey)
    {        
        return m_decorationInfos[nKey];
    }

    /// <summary>
    /// Marks the entry purchased and saves at once; selection is left unchanged, so a newly bought
    /// decoration starts unselected.
    /// </summary>
    public void PurchasedDecoration(int nKey)
    {
        m_decorationInfos[nKey].bPurchased = true;

        SaveData();
    }

    /// <summary>
    /// The selection limit is not checked here; IsFullSelect reports it separately.
    /// </summary>
    public void SelectedDecoration(int nKey, bool bSelected)
    {
        // Returns early when the flag already has the requested value, so setting the same state
        // again causes no PlayerPrefs write.
        if (m_decorationInfos[nKey].bSelected == bSelected)
            return;

        m_decorationInfos[nKey].bSelected = bSelected;

        SaveData();
    }

    /// <summary>
    /// Visits every entry and counts those with bSelected set, whether or not bPurchased is also
    /// set.
    /// </summary>
    public int GetSelectedDecorationCount()
    {
        int nSelectedDecorationCount = 0;

        foreach (KeyValuePair<int, DecorationInfo> decorationPair in m_decorationInfos)
        {
            DecorationInfo decorationInfo = decorationPair.Value;

            if (decorationInfo.bSelected == true)
                nSelectedDecorationCount++;
        }

        return nSelectedDecorationCount;
    }

    /// <summary>
    /// True once the selected count reaches the cap: with 5 selected, 5 &gt;= 5 returns true.
    /// </summary>
    public bool IsFullSelect()
    {
        if (GetSelectedDecorationCount() >= GetMaxSelectCount())
            return true;

        return false;
    }

    public int GetMaxSelectCount()
    {
        return 5;
    }

    /// <summary>
    /// Rebuilds the whole saved record on each call. Only purchased entries are written, each as
    /// its id string mapped to an object whose st is 1 when selected and 0 otherwise. For example,
    /// purchased id 3 (selected) and id 101 (not selected) produce keys "3" and "101" with st 1 and
    /// st 0, and unpurchased ids are left out.
    /// </summary>
    public void SaveData()
    {
        JSON.JSONObject jsonRoot = new JSON.JSONObject();

        foreach (KeyValuePair<int, DecorationInfo> decorationPair in m_decorationInfos)
        {
            DecorationInfo decorationInfo = decorationPair.Value;

            if (decorationInfo.bPurchased == false)
                continue;

            JSON.JSONObject jsonState = new JSON.JSONObject();
            jsonState.Add("st", decorationInfo.bSelected?1:0);
            jsonRoot.Add(string.Format("{0}", decorationPair.Key), jsonState);
        }

        PlayerPrefs.SetString("PurchasedDecoration", jsonRoot.ToString());
    }

    /// <summary>
    /// Reverses SaveData: a key present for an id means purchased, and st equal to 1 means
    /// selected. Only catalogue ids are looked up, so saved keys with no matching entry are
    /// ignored, and entries missing from the save keep their constructor defaults.
    /// </summary>
    void LoadData()
    {
        JSON.JSONObject jsonRoot = JSON.JSONObject.Parse(PlayerPrefs.GetString("PurchasedDecoration"));

        // If parsing gives no object, every entry keeps its default flags.
        if (jsonRoot == null)
            return;

        foreach (KeyValuePair<int, DecorationInfo> decorationPair in m_decorationInfos)
        {
            DecorationInfo decorationInfo = decorationPair.Value;

            if (jsonRoot.GetObject(string.Format("{0}", decorationPair.Key)) == null)
                continue;

            decorationInfo.bPurchased = true;
            // The stored number is cast to int before the comparison, so 1.0 counts as selected
            // and any other value clears the flag.
            decorationInfo.bSelected = ((int)jsonRoot.GetObject(string.Format("{0}", decorationPair.Key)).GetNumber("st") == 1);
        }
    }

}
