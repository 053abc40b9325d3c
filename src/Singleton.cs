/*
 * Generic MonoBehaviour base that keeps one static instance of T. The instance getter uses the
 * registered instance, else finds a T in the scene, else creates a temporary GameObject holding
 * one; Awake registers the first T to wake. Destroy or quit clears the reference, so the next
 * access searches again.
 */
using UnityEngine;

public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    private static T m_Instance;

    protected Singleton() { }

    /// <summary>
    /// Gets the instance of the singleton
    /// </summary>
    public static T instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = (T)FindObjectOfType(typeof(T));

                if (m_Instance == null)
                {
                    Debug.LogWarning("No instance of " + typeof(T).ToString() + ", a temporary one is created.");

					GameObject gameObjectInstance = new GameObject("Temp Instance of " + typeof(T).ToString());
					// AddComponent runs Awake on the new component, which registers it and calls
					// Init, so the early return avoids a second Init.
					gameObjectInstance.AddComponent<T>();
					m_Instance = gameObjectInstance.GetComponent<T>();
					return m_Instance;
                }

                m_Instance.Init();
            }

            return m_Instance;
        }
    }

    private void Awake()
    {
        // After scene reload this will be true
        if (m_Instance == null)
        {
            m_Instance = this as T;
            m_Instance.Init();
        }
    }

    protected virtual void Init() 
    {

    }

    void OnApplicationQuit()
    {
        m_Instance = null;
    }

    private void OnDestroy()
    {
        m_Instance = null;
    }
}
