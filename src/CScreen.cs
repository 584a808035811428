/*
 * Lazily created singleton that reports whether the screen's width-to-height ratio matches 9:16
 * after rounding up to whole hundredths.
 */
using UnityEngine;

public class CScreen {

    private static CScreen g_instance;

    public CScreen() {
    
    }

    public static CScreen  Instance
	{
		get
		{
			if(g_instance == null)
			{
				g_instance = new CScreen();
			}
			return g_instance;
		}
	}

    public bool IsFullHdRatio
    {
        get
        {
            // Ratios are compared as percentages rounded up. 1080×1920 gives 56.25, rounded to 57,
            // which equals 9/16's 57, so the result is true. 1440×2960 gives 49 and landscape
            // 1920×1080 gives 178, so both are false. Any ratio above 0.56 and up to 0.57 counts
            // as a match.
            int currentRatio = Mathf.CeilToInt((float)Screen.width / Screen.height * 100);
            int standardRatio = Mathf.CeilToInt(9f / 16f * 100);
            if (currentRatio != standardRatio)
            {
                return false;
            }
            return true;
        }
    }
}
