/*
 * Saves and restores an in-progress game through PlayerPrefs. The town level, shuffle count, ad
 * flag and play turn are stored as integers, the board as one JSON string under "BlockInfo", and
 * each block group as JSON under "GroupInfo_" plus a number. SaveBackup pairs with LoadBackup for
 * the board, and SaveGroupBackup pairs with LoadGroupBackup for groups. ClearBackup empties the
 * board and group slots 1 and 2, so later loads report nothing saved. Cells are keyed by x + y ×
 * BOARD_SIZE, so saving and loading must agree on the board size.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One block's saved state as a value type; group entries fill only level and property, and the
/// other fields are set to fixed values on load.
/// </summary>
public struct BlockInfo
{
    public AXIS   axis;

    public bool       bEnable;
    public int        nLevel;
    public CBlock.Property nProperty;
    public BlockItemType itemType;

    public BlockInfo(AXIS axisValue, bool bEnableValue, int nLevelValue,
        CBlock.Property nPropertyValue, BlockItemType itemTypeValue) {
        axis = axisValue;
        bEnable = bEnableValue;
        nLevel = nLevelValue;
        nProperty = nPropertyValue;
        itemType = itemTypeValue;
    }
}

public class CPlayBackup {

    /// <summary>
    /// Scalar values kept beside the board; GetSaveKey maps each one to its PlayerPrefs key.
    /// </summary>
    public enum BackupDataType {
        TownLevel,

        Shuffle,
        Ad,

        PlayTurn,
    };

    /// <summary>
    /// Set to true by LoadBackup; a check-only call leaves it alone when the board is empty or
    /// loads in full.
    /// </summary>
    private bool m_bLoadFinished = false;

	private static CPlayBackup g_instance;

    public CPlayBackup() {
        
    }

    /// <summary>
    /// Created on first read and then reused for the rest of the process.
    /// </summary>
    public static CPlayBackup Instance
    {
        get
        {
            if (g_instance == null)
            {
                g_instance = new CPlayBackup();
            }
            return g_instance;
        }
    }

    /// <summary>
    /// The scalar out values are always filled from PlayerPrefs first, even when the method then
    /// returns false. With bCheckOnly true, a caller can test for a usable save without marking the
    /// load finished.
    /// </summary>
    public bool LoadBackup(bool bCheckOnly, out List<BlockInfo> listBlockInfo, out int nTownLevel, out int nShuffleCount, out bool bAdWatch) {

        Debug.Log("LoadBackup");

        bool bSuccess = true;

        nTownLevel = GetBackupInfo(BackupDataType.TownLevel);
        nShuffleCount = GetBackupInfo(BackupDataType.Shuffle);
        bAdWatch = GetBackupInfo(BackupDataType.Ad) == 1;

        Debug.Log("TownLevel " + nTownLevel + " Shuffle " + nShuffleCount + " Ad " + bAdWatch);

        string strInfoSerialize = PlayerPrefs.GetString("BlockInfo");
        // Either nothing was saved or ClearBackup ran; the list comes back null, not empty.
        if(strInfoSerialize.Length == 0) {
            Debug.Log("BlockInfo is Empty");
            listBlockInfo = null;
            if (bCheckOnly == false) {
                m_bLoadFinished = true;
            }
            return false;
        }

        JSON.JSONObject jsonObject = JSON.JSONObject.Parse(strInfoSerialize);
        listBlockInfo = new List<BlockInfo>();

        // x runs in the outer loop and y in the inner one, so the list is ordered column by
        // column: (0,0), (0,1), and so on. Every cell must be present. The stored x and y fields
        // are not read; each axis comes from the loop.
        for(int x=0; x<CGameManager.BOARD_SIZE; ++x) {
            for(int y=0; y<CGameManager.BOARD_SIZE; ++y) {
                // On a board 5 wide, cell (2,3) has key "17" (2 + 3 × 5), the same formula
                // SaveBackup writes.
                string key = string.Format("{0}", x + y * CGameManager.BOARD_SIZE);
                if(jsonObject.ContainsKey(key)) {
                    JSON.JSONObject info = jsonObject.GetObject(key);
                    listBlockInfo.Add(new BlockInfo(new AXIS(x,y), info.GetBoolean("enable"), (int)info.GetNumber("level"), 
                        (CBlock.Property)(int)info.GetNumber("prop"), (BlockItemType)(int)info.GetNumber("item")));
                } else {
                    // A missing cell ends the load with false, leaves the cells read so far in the
                    // list, and sets the flag even for a check-only call.
                    Debug.Log(key + " " + x + " : " + y);
                    m_bLoadFinished = true;
                    return false;
                }
            }
        }

        if (bCheckOnly == false)
        {
            m_bLoadFinished = true;
        }

        return bSuccess;
    }

    /// <summary>
    /// Town level defaults to -1 when never saved, so callers can tell it apart from level 0. The
    /// others default to 0, which for Ad means not watched.
    /// </summary>
    public int GetBackupInfo(BackupDataType type) {
        if(type == BackupDataType.TownLevel) {
            return PlayerPrefs.GetInt(GetSaveKey(type),-1);
        }
        return PlayerPrefs.GetInt(GetSaveKey(type));
    }

    private string GetSaveKey(BackupDataType type){
        switch(type)
        {
        case BackupDataType.TownLevel:
            return "townLevel";

        case BackupDataType.Shuffle:
            return "shuffle";

        case BackupDataType.Ad:
            return "ad";

        case BackupDataType.PlayTurn:
            return "save_playturn";

        // Any other value gives a null key.
        default:
            return null;
        }
    }

    /// <summary>
    /// Each call overwrites every slot. Only the listed blocks go into the JSON, so a list that
    /// lacks any cell makes the next LoadBackup return false. Save flushes all pending PlayerPrefs
    /// changes.
    /// </summary>
    public void SaveBackup(int nTownLevel, int nShuffleCount, bool bAdWatch, List<BlockInfo> listBlockInfo, int nPlayTurn) {

        PlayerPrefs.SetInt(GetSaveKey(BackupDataType.TownLevel), nTownLevel);
        PlayerPrefs.SetInt(GetSaveKey(BackupDataType.Shuffle), nShuffleCount);
        // Stored as 1 or 0; LoadBackup treats only 1 as watched.
        PlayerPrefs.SetInt(GetSaveKey(BackupDataType.Ad), bAdWatch ? 1 : 0);
        // LoadBackup does not return the play turn; GetBackupInfo(PlayTurn) reads it and gives 0
        // when unset.
        PlayerPrefs.SetInt(GetSaveKey(BackupDataType.PlayTurn), nPlayTurn);

        JSON.JSONObject jsonObject = new JSON.JSONObject();

        foreach(BlockInfo info in listBlockInfo)
        {
            JSON.JSONObject blockInfo = new JSON.JSONObject();
            blockInfo.Add("x", info.axis.X);
            blockInfo.Add("y", info.axis.Y);
            blockInfo.Add("enable", info.bEnable);
            blockInfo.Add("level", info.nLevel);
            blockInfo.Add("prop", (int)info.nProperty);
            blockInfo.Add("item", (int)info.itemType);

            jsonObject.Add(string.Format("{0}", info.axis.X + info.axis.Y * CGameManager.BOARD_SIZE), blockInfo);
        }

        PlayerPrefs.SetString("BlockInfo", jsonObject.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Stores one group under "GroupInfo_{nCount}": its type, plus each block's property and level
    /// keyed "0", "1" and so on in list order. Position, enable flag and item are not kept.
    /// </summary>
    public void SaveGroupBackup(int nCount, CBlockGroup.BlockType nType, List<BlockInfo> listBlock) {
        string strInfo = string.Format("GroupInfo_{0}", nCount);
        JSON.JSONObject jsonObject = new JSON.JSONObject();
        jsonObject.Add("type", (int)nType);
        int nCountValue = 0;
        foreach(BlockInfo info in listBlock)
        {
            JSON.JSONObject block = new JSON.JSONObject();
            block.Add("prop", (int)info.nProperty);
            block.Add("level", info.nLevel);
            jsonObject.Add(string.Format("{0}", nCountValue++), block);
        }

        PlayerPrefs.SetString(strInfo, jsonObject.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// An empty slot gives type Single, a null list and false. Otherwise the method returns true,
    /// even when no block keys are found.
    /// </summary>
    public bool LoadGroupBackup(int nCount, out CBlockGroup.BlockType nType, out List<BlockInfo> listBlockInfo) {
        string strInfo = string.Format("GroupInfo_{0}", nCount);
        string strInfoSerialize = PlayerPrefs.GetString(strInfo);
        if(strInfoSerialize.Length == 0) {
            nType = CBlockGroup.BlockType.Single;
            listBlockInfo = null;
            return false;
        }

        Debug.Log(strInfo + " " + strInfoSerialize);

        JSON.JSONObject jsonObject = JSON.JSONObject.Parse(strInfoSerialize);
        nType = (CBlockGroup.BlockType)(int)jsonObject.GetNumber("type");

        listBlockInfo = new List<BlockInfo>();

        // Only keys 0 to 3 are read and gaps are skipped, so at most four blocks come back.
        for(int i=0; i<4; i++) {
            string key = string.Format("{0}", i);
            if(jsonObject.ContainsKey(key) == false) {
                continue;
            }

            JSON.JSONObject info = jsonObject.GetObject(key);
            // Unsaved fields get fixed values: axis (0,0), enabled, and no item.
            listBlockInfo.Add(new BlockInfo(new AXIS(0, 0), true, (int)info.GetNumber("level"), 
                (CBlock.Property)(int)info.GetNumber("prop"), BlockItemType.None));
        }

        return true;
    }

    /// <summary>
    /// The scalar integers and other group numbers keep their values. The emptied strings make the
    /// loaders' length checks treat these slots as unsaved.
    /// </summary>
    public void ClearBackup() {
        PlayerPrefs.SetString("BlockInfo", string.Empty);
        PlayerPrefs.SetString("GroupInfo_1", string.Empty);
        PlayerPrefs.SetString("GroupInfo_2", string.Empty);
        PlayerPrefs.Save();
    }

}
