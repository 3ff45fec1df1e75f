using UnityEngine;

/// <summary>
/// One instance of T in the scene. Instance finds it in the scene when it isn't set yet or was
/// destroyed, so it also serves before the singleton's own Awake has run.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }

    protected virtual void Awake()
    {
        _instance = (T)this;
    }
}
