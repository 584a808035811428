/*
 * Keeps a high-score list of up to 20 entries, each stored as a JSON string in PlayerPrefs under
 * the keys hiscore_0 to hiscore_19. The shared instance loads those keys on first access.
 * SetHistory inserts an entry, re-sorts by descending score, drops entries beyond the limit along
 * with the file each one names under the persistent data path, then saves and reloads. GetRank and
 * GetUpperRankInfo read the in-memory list and rely on it being sorted highest first.
 */
using System;
using System.Collections.Generic;
using JSON;
using UnityEngine;

public class CHistoryManager {

    public class History
    {
        public int nScore;
        public int nTownLevel;
        public string strFilename;
        public int nSkinId;

        public History() 
        {
        }

        public string GetMainFilename()
        {
            // Derives a companion name by inserting Main_ before each Rank_, so Rank_3.png becomes
            // Main_Rank_3.png; a null filename throws here.
            return this.strFilename.Replace("Rank_", "Main_Rank_");
        }
    }
	
    private List<History> m_listHistory;
    private int m_nMaxHistoryCount = 20;

    private static CHistoryManager g_Instance = null;

    public List<History> GetHistoryList()
    {
        // An empty list re-reads PlayerPrefs, so a player with no scores hits storage on every
        // call.
        if (m_listHistory.Count == 0)
        {
            LoadHistory();
        }
        return m_listHistory;
    }

    public static CHistoryManager Instance
    {
        get
        {
            if (g_Instance == null)
            {
                g_Instance = new CHistoryManager();

                // The first access loads the saved history, so queries see stored entries.
                g_Instance.LoadHistory();
            }
            return g_Instance;
        }
    }


    private History CreateHistory(int nHistoryCount, string strHistory)
    {
        JSONObject jsonHistory = JSONObject.Parse(strHistory);
        History history = new History();

        history.nScore = (int)jsonHistory.GetNumber("score");
        history.nTownLevel = (int)jsonHistory.GetNumber("townLevel");
        history.strFilename = jsonHistory.GetString("filename");

        // Entries stored without a skinId key get -1.
        if (jsonHistory.ContainsKey("skinId"))
        {
            history.nSkinId = (int)jsonHistory.GetNumber("skinId");
        }
        else
        {
            history.nSkinId = -1;
        }
        return history;
    }

    private void InitList()
    {
        if (m_listHistory == null)
        {
            m_listHistory = new List<History>();
        }
        m_listHistory.Clear();
    }

    public void LoadHistory()
    {
        InitList();

        for (int n = 0; n < m_nMaxHistoryCount; n++)
        {
            string strKey = string.Format("hiscore_{0}", n);
            string strHistory = PlayerPrefs.GetString(strKey);
            
            // PlayerPrefs returns an empty string for an absent key, so unused slots are skipped
            // instead of parsed.
            if (strHistory.Length == 0)
            {
                continue;
            }
            m_listHistory.Add(CreateHistory(n, strHistory));
        }
        // Orders highest score first; List.Sort is unstable, so equal scores may change places
        // between loads.
        m_listHistory.Sort((History x, History y) =>
        {
            if (x.nScore == y.nScore)
                return 0;
            if (x.nScore > y.nScore)
                return -1;
            else
                return 1;
        });
    }

    private void SaveHistory()
    {
        Debug.Log("SaveHistory " + m_listHistory.Count);

        for (int n = 0; n < m_listHistory.Count; n++)
        {
            History history = m_listHistory[n];
            if (history == null)
                continue;
            JSONObject jsonHistory = new JSONObject();
            jsonHistory.Add("score", (double)history.nScore);
            jsonHistory.Add("townLevel", (double)history.nTownLevel);
            jsonHistory.Add("filename", history.strFilename);
            jsonHistory.Add("skinId", (double)history.nSkinId);

            // Keys follow sorted position, so slot 0 holds the highest score after a save.
            string strKey = string.Format("hiscore_{0}", n);
            PlayerPrefs.SetString(strKey, jsonHistory.ToString());
        }
        PlayerPrefs.Save();
    }

    public void SetHistory(int nScore, int nTownLevel, string strFilename, int nSkinId)
    {
        History history = new History();
        history.nScore = nScore;
        history.nTownLevel = nTownLevel;
        history.strFilename = strFilename;
        history.nSkinId = nSkinId;
        SetHistory(history);
    }

    public bool IsTopScore(int nScore)
    {
        // While fewer than 20 entries exist any score qualifies; otherwise it must beat at least
        // one stored score.
        if (m_listHistory.Count < m_nMaxHistoryCount)
        {
            return true;
        }
        foreach(History history in m_listHistory)
        {
            if (history.nScore < nScore)
            {
                return true;
            }
        }
        return false;
    }

    public int GetBestScore()
    {
        // Starts at 0, so an empty list, or one holding only negative scores, yields 0.
        int nBestScore = 0;
        foreach(History history in m_listHistory)
        {
            if (history.nScore > nBestScore)
            {
                nBestScore = history.nScore;
            }
        }
        return nBestScore;
    }

    public int GetRank(int nScore)
    {
        int nRank = 1;
        foreach (History history in m_listHistory)
        {
            // Counts entries strictly above nScore, so a tie ranks alongside the existing entry:
            // with 500, 300, 100 and nScore 300 the result is 2. If all 20 stored scores are
            // higher, rank 21 becomes -1.
            if (history.nScore <= nScore)
            {
                break;
            }
            nRank++;
        }
        if (nRank > m_nMaxHistoryCount)
        {
            nRank = -1;
        }
        return nRank;
    }

    public void GetUpperRankInfo(int nScore, out int nUpperRank, out int nUpperScore)
    {
        int nCount = m_listHistory.Count;
        // Scans from the lowest score upward to find the nearest score above nScore: with 500,
        // 300, 100 and nScore 200, index 2 fails and index 1 gives rank 2 and score 300. If none
        // is higher, the outputs are -1 and 0.
        for (int n = nCount - 1; n >= 0; n--)
        {
            History history = m_listHistory[n];
            if (history.nScore > nScore)
            {
                nUpperRank = (n + 1);
                nUpperScore = history.nScore;
                return;
            }
        }
        nUpperRank = -1;
        nUpperScore = 0;
    }

    private void DeleteFile(string strFilename)
    {
        string strTargetFilename = string.Format(Application.persistentDataPath + "/" + strFilename);

        Debug.Log("File Deleted " + strTargetFilename);
        System.IO.File.Delete(strTargetFilename);
    }

    public void SetHistory(History history)
    {
        if (history == null)
            return;
        
        m_listHistory.Add(history);
        m_listHistory.Sort((History x, History y) =>
        {
            if (x.nScore == y.nScore)
                return 0;
            if (x.nScore > y.nScore)
                return -1;
            else
                return 1;
        });
        // Entries pushed past the limit lose both their list slot and the file they name.
        if (m_nMaxHistoryCount < m_listHistory.Count)
        {
            for (int n = m_nMaxHistoryCount; n < m_listHistory.Count; n++)
            {
                History removeHistory = m_listHistory[n];
                DeleteFile(removeHistory.strFilename);
                m_listHistory.Remove(removeHistory);
            }
        }
        // Reloading after the save rebuilds the list from PlayerPrefs, so memory matches what was
        // stored.
        SaveHistory();
        LoadHistory();
    }


}
