/*
 * On the first read, Instance builds T with its parameterless constructor and returns that same
 * object afterwards.
 */
using UnityEngine;

public abstract class CSingleton<T>
    where T : class, new()
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new T();
            }
            return instance;
        }
    }

    protected CSingleton() {}
}
