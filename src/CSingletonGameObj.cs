using UnityEngine;

/// <summary>
/// Scene singleton: Instance is the scene's T, or a new GameObject holding one when the scene has
/// none. A scene change destroys it, so the next access finds the new scene's T.
/// </summary>
public class CSingletonGameObj<T> : MonoBehaviour
    where T : MonoBehaviour
{
    private static T g_Instance = null;

    public static T Instance
    {
        get
        {
            if (g_Instance == null)
            {
                g_Instance = FindObjectOfType(typeof(T)) as T;

                if (g_Instance == null)
                {
                    g_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return g_Instance;
        }
    }
}
