using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Game scene's manager: the 6x6 board, the two block groups and the tutorial label. At start
/// it counts the play, hands itself to the tutorial scripts and restores a saved board when asked
/// to ("ForceLoadBackup").
/// </summary>
public class CGameManager : MonoBehaviour
{
    public const int BOARD_SIZE = 6;
    // Cell pitch in world units; the board's centre is at its transform.
    private const float CELL_SIZE = 1.7f;

    public GameObject m_objTutorialLabel;
    public CBlockGroup m_clsBlockGroupFirst;
    public CBlockGroup m_clsBlockGroupSecond;

    public CTutorialAnimator m_clsTutorialAnimator;
    public CShuffleTutorialDialog m_clsShuffleTutorialDialog;

    private CBlock[,] m_arrBlock;

    void Awake()
    {
        m_arrBlock = new CBlock[BOARD_SIZE, BOARD_SIZE];
        for (int x = 0; x < BOARD_SIZE; ++x)
        {
            for (int y = 0; y < BOARD_SIZE; ++y)
            {
                GameObject objBlock = new GameObject(string.Format("Block {0},{1}", x, y));
                objBlock.transform.SetParent(transform, false);
                // Row 0 is the top row.
                objBlock.transform.localPosition = new Vector3((x - (BOARD_SIZE - 1) / 2f) * CELL_SIZE, ((BOARD_SIZE - 1) / 2f - y) * CELL_SIZE, 0f);
                m_arrBlock[x, y] = objBlock.AddComponent<CBlock>();
            }
        }
    }

    void Start()
    {
        PlayerPrefs.SetInt("PlayCount", PlayerPrefs.GetInt("PlayCount") + 1);

        m_clsTutorialAnimator.Initialize(this);
        m_clsShuffleTutorialDialog.Initialize(this);

        if (PlayerPrefs.GetInt("ForceLoadBackup") == 1)
        {
            PlayerPrefs.SetInt("ForceLoadBackup", 0);
            LoadBackup();
        }
        PlayerPrefs.Save();
    }

    private void LoadBackup()
    {
        List<BlockInfo> listBlockInfo;
        int nTownLevel;
        int nShuffleCount;
        bool bAdWatch;
        if (!CPlayBackup.Instance.LoadBackup(false, out listBlockInfo, out nTownLevel, out nShuffleCount, out bAdWatch))
        {
            return;
        }

        foreach (BlockInfo info in listBlockInfo)
        {
            CBlock clsBlock = GetBlock(info.axis.X, info.axis.Y);
            clsBlock.gameObject.SetActive(info.bEnable);
            clsBlock.SetProperty(info.nProperty);
            clsBlock.ItemType = info.itemType;
            clsBlock.SetLevel(info.nLevel, false);
        }
    }

    public CBlock GetBlock(int nX, int nY)
    {
        return m_arrBlock[nX, nY];
    }

    public void CloseShuffleTutorial()
    {
        m_clsShuffleTutorialDialog.gameObject.SetActive(false);
    }
}
