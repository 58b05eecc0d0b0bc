using UnityEngine;

// Global singleton base: the first instance registers itself and lives across scene loads, later ones are removed.
public abstract class Manager<T> : MonoBehaviour where T : Manager<T>
{
    private static T instance;

    public static T Instance
    {
        get { return instance; }
    }

    protected virtual void OnEnable()
    {
        if (instance == null)
        {
            instance = (T)this;
            DontDestroyOnLoad(transform.root.gameObject);
        }
        else if (instance != this)
        {
            Destroy(this);
        }
    }
}
