using UnityEngine;

/// <summary>
/// The scene's T, found on first use, or made on a new GameObject when the scene has none. Found
/// again once the object it had is destroyed.
/// </summary>
public static class Singleton<T> where T : MonoBehaviour, new()
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
                _instance = Object.FindObjectOfType<T>();
            if (_instance == null)
                _instance = new GameObject(typeof(T).Name).AddComponent<T>();
            return _instance;
        }
    }
}
