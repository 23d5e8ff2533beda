using TordeRel;
using UnityEngine;

/// <summary>
/// One component of type T, found through Instance. A T in the scene registers itself in Awake;
/// without one, Instance creates it on a new GameObject.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
    static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
                new GameObject(GameObjectHelper.GetInstanceName(typeof(T).Name)).AddComponent<T>();
            return instance;
        }
    }

    public static bool DoesInstanceExist()
    {
        return instance != null;
    }

    protected virtual void Awake()
    {
        instance = (T)this;
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }
}
