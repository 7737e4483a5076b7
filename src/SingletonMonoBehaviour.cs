/*
 * Generic base that stores the awakened component of type T in the static Instance. With
 * IsPersistant set, the first instance survives scene loads and later duplicates destroy their
 * GameObjects.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
    public static T Instance;

    public bool IsPersistant;
		
	protected virtual void Awake()
	{
        if (this.IsPersistant)
        {
  		    if (!Instance) 
            {
                Instance = this as T;
                Instance.singletonCreated();
                DontDestroyOnLoad(this.gameObject);
            } 
            else 
            {
                DestroyObject(this.gameObject);
            }
        }
        else
        {
            Instance = this as T;
            Instance.singletonCreated();
        }

        // This also runs for a destroyed duplicate, and then it calls singletonAwake on the stored
        // instance, not on this one.
        Instance.singletonAwake();
	}

    protected virtual void singletonAwake()
    {
    }

    protected virtual void singletonCreated()
    {
    }		
}
