namespace Soldevio.Core
{
    /// <summary>
    /// One instance per type, made on first use.
    /// </summary>
    public class NNhhSingleton<T> where T : new()
    {
        private static T oOppm_instance;

        public static T Instance
        {
            get
            {
                if (null == oOppm_instance)
                {
                    oOppm_instance = new T();
                }
                return oOppm_instance;
            }
        }
    }
}
