using UnityEngine;

/// <summary>
/// One instance per scene, found on first use; unlike Singleton it creates nothing, so Instance is
/// null when the scene holds none.
/// </summary>
public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindFirstObjectByType<T>();
            }

            return _instance;
        }
    }

    protected void Awake()
    {
        if (_instance == null)
        {
            _instance = this as T;
        }
    }
}
