using UnityEngine;

/// <summary>
/// Singleton MonoBehaviour.
/// </summary>
public abstract class MinotiaSingleton<T> : MinotiaBehaviour where T : MinotiaSingleton<T>{

	/// <summary>
	/// One static field per closed generic type, so each T keeps its own instance.
	/// </summary>
	static T m_Instance;
    
    private static bool forceDisable = false;

    public static T instance {
        get {
            
            if (m_Instance == null)
            {
                // Once disabled, no lookup or creation happens and callers get null.
                if (forceDisable) { return null; };

                // First try find an existing instance
                m_Instance = FindObjectOfType(typeof(T)) as T;
                
                // Then try create a new one
                if (m_Instance == null)
                {
                    Debug.LogWarning("Created new Monosingleton of type " + typeof(T));
                    // An auto-created singleton gets Init called; one found in the scene or set in
                    // Awake does not.
                    m_Instance = new GameObject("Singleton of " + typeof(T).ToString(), typeof(T)).GetComponent<T>();
                    m_Instance.Init();
                }
                
            }

            return m_Instance;
        }
    }

	void Awake(){
        // Only the first instance claims the slot and survives scene loads; later copies are
        // neither kept nor destroyed here.
        if (m_Instance == null)
        {
            m_Instance = this as T;
            DontDestroyOnLoad(gameObject);
        }
	}

	public virtual void Init() {}

    //this addresses a bug where singletons persist after playmode has ended
    void OnApplicationQuit()
    {
        // Clears the static so a fresh play session in the editor does not find a stale object.
        m_Instance = null;
    }

    protected void PermanentlyDisable()
    {
        forceDisable = true;
    }

}
