/*
 * Maps scene enum values to scene name strings through a lazily created shared instance.
 */
using UnityEngine;

public class CSceneManager
{
    private static CSceneManager g_Instance = null;
    public static CSceneManager Instance
    {
        get
        {
            if (g_Instance == null)
            {
                g_Instance = new CSceneManager();
            }
            return g_Instance;
        }
    }

    public enum SceneType
    {
        Intro = 0,
        Main,
        Game,
        Shop,
        Ranking,
        Tutorial,
    }

    /// <summary>
    /// Each enum member returns matching text. Any other value, such as an out-of-range cast
    /// integer, returns "NULL" instead of throwing.
    /// </summary>
    public string GetSceneName(SceneType sceneType)
    {
        switch (sceneType)
        {
            case SceneType.Intro:
                return "Intro";
            case SceneType.Main:
                return "Main";
            case SceneType.Game:
                return "Game";
            case SceneType.Shop:
                return "Shop";
            case SceneType.Ranking:
                return "Ranking";
            case SceneType.Tutorial:
                return "Tutorial";
            default:
                return "NULL";
        }
    }
}
