/*
 * Base class for single-instance components. Instance returns the cached object, or finds one in
 * the loaded scenes the first time it is needed. Awake destroys any later duplicate's GameObject
 * and keeps the surviving one across scene loads. Subclasses that override Awake must call
 * base.Awake for this to happen.
 */
namespace LORBEVIA
{
    //単体駆動用MonoBehabiour SingletonMonoBehaviour<Loader>.Instance()
    public class SingletonMonoBehaviour<T> : UnityEngine.MonoBehaviour
        where T : UnityEngine.MonoBehaviour
    {
        protected static T instance;

        public static T Instance
        {
            get
            {
                // Searches the scene only when nothing is cached; if no object of type T exists,
                // it returns null.
                if (instance == null) { instance = (T)FindObjectOfType(typeof(T)); }
                return instance;
            }
        }

        /// <summary>
        /// インスタンスが保持されていないか
        /// </summary>
        public static bool IsNullInstance
        {
            // Reads only the cached field and never searches, so it can report true while an
            // object of type T exists but has not yet run Awake and Instance has not been called.
            // Unity's == also treats a destroyed object as null.
            get { return (instance == null); }
        }

        protected virtual void Awake()
        {
            // 他のGameObjectにアタッチされているか調べる
            if (instance != null)
            {
                T self = this as T;
                if (instance != self)
                {
                    // Destroys the duplicate's whole GameObject, including every other component
                    // on it.
                    Destroy(this.gameObject);
                    return;
                }
            }

            instance = this as T;
            // Keeps the kept instance's GameObject alive when scenes change.
            DontDestroyOnLoad(this.gameObject);
        }
    }
}
