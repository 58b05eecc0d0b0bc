using System;
using UnityEngine;

// The persistent object that hosts global managers and coroutines that must outlive scenes.
public class Universe : MonoBehaviour
{
    private static Universe instance;

    public static Universe Instance
    {
        get
        {
            if (instance == null)
            {
                var universe = new GameObject("Universe");
                DontDestroyOnLoad(universe);
                instance = universe.AddComponent<Universe>();
            }
            return instance;
        }
    }

    public static void EditorLoad(Type type)
    {
        if (FindObjectOfType(type) == null)
        {
            Instance.gameObject.AddComponent(type);
        }
    }
}
