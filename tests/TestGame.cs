using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is global state: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A run of the game for a test: a fresh data folder, the example's scene builders, and the log.
/// </summary>
public static class TestGame
{
    public static readonly List<string> Log = new List<string>();

    // A new install: empty data folder, nothing loaded.
    static string s_strDataDir;

    public static void NewInstall(string strSystemLanguage = "English")
    {
        if (s_strDataDir != null && Directory.Exists(s_strDataDir)) Directory.Delete(s_strDataDir, true);
        string strDir = s_strDataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", strDir);
        Environment.SetEnvironmentVariable("GAME_SYSTEM_LANGUAGE", strSystemLanguage);
        Restart();
    }

    // A new start of the program on the same data.
    public static void Restart()
    {
        Engine.Reset();
        // Numbers as the host prints them ("1,500").
        System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        Log.Clear();
        Engine.Log = Log.Add;
        foreach (Type t in typeof(Engine).Assembly.GetTypes()) ResetStatics(t);
        Scenes.Register();
    }

    static void ResetStatics(Type t)
    {
        if (t.IsGenericTypeDefinition) return;
        for (Type b = t; b != null; b = b.BaseType)
        {
            if (b.IsGenericType && !b.IsGenericTypeDefinition) ClearSingletonFields(b);
        }
        ClearSingletonFields(t);
    }

    static void ClearSingletonFields(Type t)
    {
        foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
        {
            if (!f.IsLiteral && !f.IsInitOnly && (f.Name.ToLowerInvariant().Contains("instance")))
                f.SetValue(null, null);
        }
    }

    public static void Start(string strScene)
    {
        Engine.LoadScene(strScene);
        Engine.Step();
    }

    public static T Find<T>() where T : Component
    {
        return Engine.Objects(false).SelectMany(go => go.GetComponents(typeof(T))).Cast<T>().FirstOrDefault();
    }

    // A 6x6 board with the level each cell is given; a cell at level -2 is disabled.
    public static List<BlockInfo> Board(Func<int, int, int> level)
    {
        List<BlockInfo> list = new List<BlockInfo>();
        for (int y = 0; y < 6; y++)
            for (int x = 0; x < 6; x++)
                list.Add(new BlockInfo(new AXIS(x, y), level(x, y) != -2, level(x, y), CBlock.Property.Green, BlockItemType.None));
        return list;
    }

    public static bool Logged(string strPart)
    {
        return Log.Any(l => l.Contains(strPart));
    }
}

public static class SavedThemes
{
    // Purchase info as the game saves it (CSkinManager.SaveSkin through CPurchase): six themes,
    // id 0 the random slot, 1 the default theme owned, the others for sale.
    public static void Save(int nCoin = 0)
    {
        JSON.JSONObject info = new JSON.JSONObject();
        string[] titles = { "Random", "Default", "Christmas", "Egypt", "Paris", "China" };
        for (int i = 0; i < titles.Length; i++)
        {
            JSON.JSONObject skin = new JSON.JSONObject();
            skin.Add("st", i <= 1 ? (int)PANEL_STATE.PURCHASED : (int)PANEL_STATE.NORMAL);
            skin.Add("ti", titles[i]);
            skin.Add("ic", "icon_theme");
            skin.Add("pr", i <= 1 ? 0 : 3000);
            info.Add(i.ToString(), skin);
        }
        CPurchase.UpdatePurchaseInfo(info.ToString());
        PlayerPrefs.SetInt("Coin", nCoin);
    }
}
