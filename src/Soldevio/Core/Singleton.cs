namespace Soldevio.Core
{
    /// <summary>
    /// One instance per type, made on first use.
    /// </summary>
    public class Singleton<T> where T : new()
    {
        private static T m_instance;

        public static T Instance
        {
            get
            {
                if (null == m_instance)
                {
                    m_instance = new T();
                }
                return m_instance;
            }
        }
    }
}
