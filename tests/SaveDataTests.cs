/*
 * Exercises the data that outlives a restart: the play backup of board and block groups, the score
 * history, the share cache and the free item timer. Each test saves through a manager's Instance
 * and then calls Restart. Restart nulls the singleton fields, so the values read afterwards come
 * from PlayerPrefs and the data folder, not from the object that wrote them.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The saved data the scenes share, kept in the stand-in's PlayerPrefs.
public class SaveDataTests
{
    public SaveDataTests() { TestGame.NewInstall(); }

    [Fact]
    public void PlayBackupSavesBoardAndGroupAndLoadsThemBack()
    {
        // Builds all 36 cells with level x + y, except column 5, where -2 disables the cell; cell
        // (5,4) thus gets level -2 and bEnable false.
        List<BlockInfo> listBoard = TestGame.Board((x, y) => x == 5 ? -2 : x + y);
        // The first three values come back from LoadBackup as a town level of 3, a shuffle of 2
        // and the ad flag.
        CPlayBackup.Instance.SaveBackup(3, 2, true, listBoard, 17);
        // Group slot 1 holds one block, listBoard[7], which in the row-by-row layout is cell (1,1)
        // at level 2.
        CPlayBackup.Instance.SaveGroupBackup(1, CBlockGroup.BlockType.Single, new List<BlockInfo> { listBoard[7] });

        TestGame.Restart();
        List<BlockInfo> listLoaded;
        int nTownLevel, nShuffle;
        bool bAd;
        Assert.True(CPlayBackup.Instance.LoadBackup(true, out listLoaded, out nTownLevel, out nShuffle, out bAd));
        Assert.Equal(new[] { 3, 2 }, new[] { nTownLevel, nShuffle });
        Assert.True(bAd);
        // All 36 cells return, and the disabled cell keeps both its -2 level and bEnable false.
        Assert.Equal(36, listLoaded.Count);
        BlockInfo cell = listLoaded.Find(b => b.axis.X == 5 && b.axis.Y == 4);
        Assert.Equal(-2, cell.nLevel);
        Assert.False(cell.bEnable);

        CBlockGroup.BlockType type;
        List<BlockInfo> listGroup;
        Assert.True(CPlayBackup.Instance.LoadGroupBackup(1, out type, out listGroup));
        Assert.Equal(CBlockGroup.BlockType.Single, type);
        Assert.Equal(listBoard[7].nLevel, Assert.Single(listGroup).nLevel);
    }

    [Fact]
    public void PlayBackupReportsNoBackupWhenNoneOrCleared()
    {
        List<BlockInfo> list;
        int nTownLevel, nShuffle;
        bool bAd;
        // With nothing saved, LoadBackup returns false, a null list and -1 as the town level.
        Assert.False(CPlayBackup.Instance.LoadBackup(true, out list, out nTownLevel, out nShuffle, out bAd));
        Assert.Null(list);
        Assert.Equal(-1, nTownLevel);

        // Saves a board of a single cell at (0,0).
        CPlayBackup.Instance.SaveBackup(0, 0, false, new List<BlockInfo> { new BlockInfo(new AXIS(0, 0), true, 1, CBlock.Property.Green, BlockItemType.None) }, 1);
        // A board missing cells is no backup.
        Assert.False(CPlayBackup.Instance.LoadBackup(true, out list, out nTownLevel, out nShuffle, out bAd));
        // With no group ever saved and the backup cleared, LoadGroupBackup for slot 1 returns
        // false.
        CPlayBackup.Instance.ClearBackup();
        CBlockGroup.BlockType type;
        Assert.False(CPlayBackup.Instance.LoadGroupBackup(1, out type, out list));
    }

    [Fact]
    public void HistoryKeepsScoresHighestFirstWithRanks()
    {
        // Three scores saved out of order: 300, 500, then 100.
        CHistoryManager.Instance.SetHistory(300, 2, "Rank_a.png", 1);
        CHistoryManager.Instance.SetHistory(500, 4, "Rank_b.png", 1);
        CHistoryManager.Instance.SetHistory(100, 1, "Rank_c.png", 2);

        TestGame.Restart();
        List<CHistoryManager.History> list = CHistoryManager.Instance.GetHistoryList();
        Assert.Equal(new[] { 500, 300, 100 }, list.ConvertAll(h => h.nScore));
        // GetMainFilename puts "Main_" before the saved picture name: Rank_b.png gives
        // Main_Rank_b.png.
        Assert.Equal("Main_Rank_b.png", list[0].GetMainFilename());
        Assert.Equal(500, CHistoryManager.Instance.GetBestScore());
        // GetRank is the score's place in the sorted list: 300 is second, and 50, below all three
        // scores, would be fourth.
        Assert.Equal(2, CHistoryManager.Instance.GetRank(300));
        Assert.Equal(4, CHistoryManager.Instance.GetRank(50));

        int nUpperRank, nUpperScore;
        // GetUpperRankInfo gives the nearest entry above a score: for 250 that is 300 at rank 2.
        // For 600 nothing is higher, so it gives -1 and 0.
        CHistoryManager.Instance.GetUpperRankInfo(250, out nUpperRank, out nUpperScore);
        Assert.Equal(new[] { 2, 300 }, new[] { nUpperRank, nUpperScore });
        CHistoryManager.Instance.GetUpperRankInfo(600, out nUpperRank, out nUpperScore);
        Assert.Equal(new[] { -1, 0 }, new[] { nUpperRank, nUpperScore });
    }

    [Fact]
    public void HistoryKeepsTheTwentyBestAndDeletesTheDroppedPicture()
    {
        // Twenty scores, 10 through 200, fill the history to its limit.
        for (int i = 1; i <= 20; i++) CHistoryManager.Instance.SetHistory(i * 10, 1, "Rank_" + i + ".png", 1);
        // A full history admits only scores above its lowest, 10: 5 is refused and 15 gets in.
        Assert.False(CHistoryManager.Instance.IsTopScore(5));
        Assert.True(CHistoryManager.Instance.IsTopScore(15));

        string strLowest = Path.Combine(Application.persistentDataPath, "Rank_1.png");
        // Creates the picture file of the lowest entry, Rank_1.png, so its deletion can be seen.
        File.WriteAllText(strLowest, "");
        // Adding 15 pushes out 10. The new score takes the last place, index 19, the key
        // hiscore_20 stays empty, and the dropped entry's picture file is deleted.
        CHistoryManager.Instance.SetHistory(15, 1, "Rank_15.png", 1);
        Assert.Equal(15, CHistoryManager.Instance.GetHistoryList()[19].nScore);
        Assert.Equal("", PlayerPrefs.GetString("hiscore_20"));
        Assert.False(File.Exists(strLowest));
    }

    [Fact]
    public void CacheKeepsTenPairsDropsDuplicatesAndHandsEachPairOnce()
    {
        // Twelve different pairs, k0 to k11, go under the "share" key, and then k11 again.
        for (int i = 0; i < 12; i++) CCacheData.Instance.SetData("share", new[] { "k" + i, "v" + i });
        CCacheData.Instance.SetData("share", new[] { "k11", "v11" });

        List<string> listGot = new List<string>();
        // GetData hands each kept pair to the callback in the order saved, here k2 through k11.
        Assert.True(CCacheData.Instance.GetData("share", (a, b) => listGot.Add(a + "=" + b)));
        // The oldest are dropped first; the repeated pair is kept once and costs no slot.
        Assert.Equal(10, listGot.Count);
        Assert.Equal("k2=v2", listGot[0]);
        Assert.Equal("k11=v11", listGot[9]);
        // A second read returns false, so GetData empties the key it reads.
        Assert.False(CCacheData.Instance.GetData("share", (a, b) => listGot.Add(a)));
    }

    [Fact]
    public void FreeItemIsReadyOnlyAfterItsTermAndUnlimitedNeverRunsOut()
    {
        // A new player's first free item comes six hours after the first start.
        Assert.False(CItemManager.Instance.IsReadyFreeItem());
        // The remaining time is in seconds: 21600 is six hours, and five seconds of slack cover
        // the time passed since the install.
        int nRemain = CItemManager.Instance.GetRemainFreeItemTime();
        Assert.InRange(nRemain, 21600 - 5, 21600);

        // Puts the last free-item time one second beyond the term in the past. It is saved as
        // whole minutes plus leftover seconds: 1000 seconds gives 16 and 40.
        long lPast = CCommon.Instance.GetCurrentTime() - CTypeDef.Instance.m_nFreeItemTerm - 1;
        PlayerPrefs.SetInt("LastGetFreeItemTime", (int)(lPast / 60));
        PlayerPrefs.SetInt("LastGetFreeItemTimeSec", (int)(lPast % 60));
        TestGame.Restart();
        Assert.True(CItemManager.Instance.IsReadyFreeItem());

        // Adding with true counts as taking the free item: the count becomes 3 and no free item is
        // ready.
        CItemManager.Instance.AddItemCount(true, 3);
        Assert.Equal(3, CItemManager.Instance.GetItemCount());
        Assert.False(CItemManager.Instance.IsReadyFreeItem());

        // Once unlimited, using an item leaves the player unlimited and still holding one.
        CItemManager.Instance.AddItemCount(false, CItemManager.ITEM_COUNT_UNLIMITED);
        CItemManager.Instance.UsedItem();
        Assert.True(CItemManager.Instance.IsUnlimitedItem());
        Assert.True(CItemManager.Instance.IsHaveItem());
    }
}
