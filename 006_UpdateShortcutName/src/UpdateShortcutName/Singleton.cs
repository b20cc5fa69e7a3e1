/*
 * Gives each class T one instance, built when the closed generic type's static field initializes
 * and shared through Instance.
 */
namespace UpdateShortcutName
{
    public abstract class Singleton<T> where T:class,new()
    {
        private static T _instance = new T();
        public static T Instance { 
            get {
                return _instance;
            }
        }
        protected Singleton()
        {
            
        }
    }
}
