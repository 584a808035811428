/*
 * Holds the player's count of a consumable item, with -99 meaning unlimited, and the time of the
 * last free grant, and stores both in PlayerPrefs. Whether a free grant is available is worked out
 * from that time plus a configured term, compared with the current time.
 */
using UnityEngine;

public class CItemManager
{
	public const int ITEM_COUNT_UNLIMITED = -99;

	static CItemManager g_Instance = null;
	public static CItemManager Instance
	{
		get
		{
			if (null == g_Instance)
			{
				g_Instance = new CItemManager();
				g_Instance.LoadItems();
			}
			return g_Instance;
		}
	}

	int m_nItemCount;
	long m_lLastFreeItemTime;

	public bool IsUnlimitedItem()
	{
		return (GetItemCount() == ITEM_COUNT_UNLIMITED);
	}

	public bool IsReadyFreeItem()
	{
        if( IsUnlimitedItem() == true ||  GetRemainFreeItemTime() > 0 )
			return false;

		return true;
	}

	public void AddItemCount(bool bFree, int nCount)
	{
		if( bFree == true )
		{
			// 무료아이템을 획득한 시간을 표시한다.
			// 만일 개발자모드로 시간을 늦추면 게임을 정상플레이 하더라도 무료아이템을 획득할 수 없다.
			// 따라서 게임을 다시 시작했을 때 시간이 이전보다 빠르면, 예전시간으로부터 1일후를 표기한다.
			long lCurrentTime = CCommon.Instance.GetCurrentTime();
			long lTempLastFreeItemTime = lCurrentTime;
			int nFreeItemCount = PlayerPrefs.GetInt("GetFreeItemCount");

			// The correction applies only when at least one earlier free grant has been counted.
			if (nFreeItemCount>0&&lCurrentTime < m_lLastFreeItemTime)
			{
				lTempLastFreeItemTime = m_lLastFreeItemTime + CTypeDef.Instance.m_nFreeItemTerm;
			}

			PlayerPrefs.SetInt("GetFreeItemCount", nFreeItemCount+1);

			m_lLastFreeItemTime = lTempLastFreeItemTime;
		}
		
		// Once the count is unlimited it never changes again, although a free grant above still
		// updates its timestamp.
		if (m_nItemCount == ITEM_COUNT_UNLIMITED)// unlimited item
			return;

		if (nCount == ITEM_COUNT_UNLIMITED)
		{
			m_nItemCount = ITEM_COUNT_UNLIMITED;
		}
		else
		{
			m_nItemCount += nCount;
		}
		
		SaveItems();
	}

	public bool IsHaveItem()
	{
		if (GetItemCount() > 0 || IsUnlimitedItem()) 
			return true;

		return false;
	}

	public int GetItemCount()
	{
		return m_nItemCount;
	}

	public void UsedItem()
	{
		if (IsUnlimitedItem())// unlimited item
			return;

		-- m_nItemCount;

		SaveItems();
	}

	public int GetRemainFreeItemTime()
	{
		// Example: a last grant at 1000, a term of 600 and a current time of 1300 leave 300
		// seconds; any time already past is clamped to 0.
		int nLastTime = (int)(m_lLastFreeItemTime + CTypeDef.Instance.m_nFreeItemTerm);
		int nCurrentTime = (int)CCommon.Instance.GetCurrentTime();

		int nRemainTime = nLastTime - nCurrentTime;
		
		if (nRemainTime < 0)
		{
			nRemainTime = 0;
		}

		return nRemainTime;
	}

	void LoadItems()
	{
		if( CTypeDef.Instance.m_bUseLevelJumpItem == false )
			return;
		
		m_nItemCount = PlayerPrefs.GetInt("LevelJumpItem");

		// The time is stored as whole minutes plus leftover seconds, so 1000000 is saved as 16666
		// and 40 and put back together here.
		m_lLastFreeItemTime = PlayerPrefs.GetInt("LastGetFreeItemTime")*60 + PlayerPrefs.GetInt("LastGetFreeItemTimeSec");
		if (m_lLastFreeItemTime == 0)
		{
			// With no saved time, the last grant is back-dated so that the remaining time comes
			// out at 21600 seconds, six hours from now.
			m_lLastFreeItemTime = CCommon.Instance.GetCurrentTime() - (CTypeDef.Instance.m_nFreeItemTerm-21600);
			SaveItems();
		}
	}

	void SaveItems()
	{
		if( CTypeDef.Instance.m_bUseLevelJumpItem == false )
			return;
		
		PlayerPrefs.SetInt("LevelJumpItem", m_nItemCount);
		PlayerPrefs.SetInt("LastGetFreeItemTime", (int)(m_lLastFreeItemTime / 60));
		PlayerPrefs.SetInt("LastGetFreeItemTimeSec", (int)(m_lLastFreeItemTime % 60));

	}
}
