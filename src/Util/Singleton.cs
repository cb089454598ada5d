namespace Util
{
    /// <summary>
    /// Plain (non-Mono) singleton: the first Instance access builds T and runs Init once.
    /// </summary>
    public class Singleton<T> where T : Singleton<T>, new()
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new T();
                    Singleton<T> single = _instance;
                    single.Init();
                }
                return _instance;
            }
        }

        protected virtual void Init()
        {
        }
    }
}
