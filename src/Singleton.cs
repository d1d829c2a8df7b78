 /// <summary>
 /// Lazily creates one shared T with Activator.CreateInstance on first access to Instance. Free
 /// drops it, so the next access makes a new one. T must have a public parameterless constructor,
 /// or Activator throws.
 /// </summary>
 public class Singleton<T> where T : class
{
    protected static T _instance;

    public Singleton() { }


    public static T Instance
    {
        get
        {

            if (Singleton<T>._instance == null)
                Singleton<T>._instance = System.Activator.CreateInstance<T>();
            return Singleton<T>._instance;
        }
    }

    public static void Free()
    {
        Singleton<T>._instance = null;
    }

}

/// <summary>
/// Awake stores this object's own T component, replacing any earlier one. If nothing is stored yet,
/// Instance searches the scene, and it returns null when no T exists.
/// </summary>
public class SingletonMono<T> : UnityEngine.MonoBehaviour where T : UnityEngine.MonoBehaviour
{
    protected static T _instance;

    public SingletonMono() { }



    public virtual void Awake()
    {
        _instance = this.GetComponent<T>();
    }

    public static T Instance
    {
        get
        {

            if (_instance == null)
            {
                _instance = (T)FindObjectOfType(typeof(T));

            }
            return _instance;
        }
    }

}
