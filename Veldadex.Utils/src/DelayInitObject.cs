using System;

namespace Veldadex.Utils
{
    /// <summary>
    /// Initialization of objects that are generated at the timing of reference
    /// </summary>
    public class DelayInitObject<T> where T : class
    {
        private readonly Func<T> initializer;
        private T instance;

        /// <summary>
        /// Instance to be held
        /// </summary>
        public T Instance
        {
            get
            {
                // The initializer runs on first access. There is no locking, and an initializer
                // that returns null runs again on every access.
                if (instance == null)
                {
                    instance = initializer();
                }
                return instance;
            }
        }

        /// <summary>
        /// Enable to set implicitly DelayInitObject to T. 
        /// </summary>
        /// <param name="o">initial state object.</param>
        public static implicit operator T(DelayInitObject<T> o)
        {
            // A null o throws NullReferenceException here.
            return o.Instance;
        }

        /// <summary>
        /// The constructor was used alone.
        /// </summary>
        /// <param name="initializer">initializer.</param>
        public DelayInitObject(Func<T> initializer)
        {
            this.initializer = initializer;
        }
    }
}
