/*
 * Lazily creates one T per closed generic type on the first Instance read. The lock makes
 * concurrent first reads create only one object. The new() constraint requires T to have a public
 * parameterless constructor.
 */
namespace Vector.HardwareConfigurator.ConfigurationInterface.Utils
{
    public class Singleton<T> where T : class, new()
    {
        private static T instance = null;
        private static readonly object keylock = new object();

        protected Singleton()
        { }

        public static T Instance
        {
            get
            {
                lock (keylock)
                {
                    if (instance == null)
                    {
                        instance = new T();
                    }
                    return instance;
                }
            }
        }
    }
}
