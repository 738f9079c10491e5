using System;
using System.Collections.Generic;

namespace Veldadex.Utils
{
    /// <summary>
    /// Object configuration for managing a set of reusable objects. For efficiency, it is preferable to recycle 
    /// instances that have already been created rather than recreating them each time, 
    /// and the disadvantage is that all objects except those that have been removed remain in memory.
    /// </summary>
    /// <typeparam name="T">reference type.</typeparam>
    public abstract class ObjectPool<T> : IDisposable where T : class
    {
        /// <summary>
        /// Gets the maximum number of objects that can be kept by <see cref="ObjectPool&lt;T>" />.
        /// </summary>
        public int Capacity { get; private set; }

        // Queue to save object
        private readonly DelayInitObject<Queue<T>> queue;

        // Finalize is done
        private bool disposedValue;

        /// <summary>
        /// Generate a new instance object.
        /// </summary>
        /// <returns>instance.</returns>
        protected abstract T CreateInstance();

        /// <summary>
        /// Initialize <see cref="ObjectPool&lt;T>" />.
        /// </summary>
        public ObjectPool() : this(int.MaxValue)
        {
            // The default capacity of int.MaxValue means returned instances are practically never
            // dropped.
            ;
        }

        /// <summary>
        /// Initialize <see cref="ObjectPool&lt;T>" /> with the specified capacity.
        /// </summary>
        /// <param name="capacity">The maximum number of objects.</param>
        public ObjectPool(int capacity)
        {
            this.Capacity = capacity;
            // The queue is only created on first use, so a pool that is never used allocates no
            // queue.
            this.queue = new DelayInitObject<Queue<T>>(() => new Queue<T>());
        }

        /// <summary>
        /// Set finalize or cleanup of the current <see cref="ObjectPool&lt;T>" />.
        /// </summary>
        /// <param name="disposing">True for both operations.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Only instances held in the queue get OnClear. Instances still rented are not
                    // tracked and are not cleaned up.
                    Clear();
                }
                disposedValue = true;
            }
        }

        /// <summary>
        /// Finalize the resources used by the current <see cref="ObjectPool&lt;T>" />.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Rent an instance from <see cref="ObjectPool&lt;T>" />.
        /// </summary>
        /// <returns>instance.</returns>
        /// <exception cref="System.ObjectDisposedException">Thrown when object is Dispose.</exception>
        public T Rent()
        {
            if (disposedValue)
            {
                throw new ObjectDisposedException(this.GetType().FullName);
            }

            var queue = this.queue.Instance;
            // Pooled instances are reused first in first out. A new one is created only when the
            // queue is empty.
            var instance = (queue.Count > 0) ? queue.Dequeue() : CreateInstance();
            // OnBeforeRent runs for both reused and newly created instances.
            OnBeforeRent(instance);
            return instance;
        }

        /// <summary>
        /// Returns an object to <see cref="ObjectPool&lt;T>" />.
        /// </summary>
        /// <param name="instance">returning object.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when instance is null.</exception>
        /// <exception cref="System.ObjectDisposedException">Thrown when object is Dispose.</exception>
        public void Return(T instance)
        {
            if (disposedValue)
            {
                throw new ObjectDisposedException(this.GetType().FullName);
            }

            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            var queue = this.queue.Instance;
            // When the pool is full, the returned instance is dropped without OnBeforeReturn. A
            // capacity of 0 keeps nothing.
            if (queue.Count == Capacity)
            {
                return;
            }

            OnBeforeReturn(instance);
            queue.Enqueue(instance);
        }

        /// <summary>
        /// Clear the objects remaining in the object pool.
        /// All objects kept in <see cref="ObjectPool&lt;T>" /> are either discarded by GC or OnClearInstance is called.
        /// </summary>
        /// <param name="callOnBeforeRent">If true, call <see cref="ObjectPool&lt;T>.OnBeforeRent(T)" />.</param>
        public void Clear(bool callOnBeforeRent = false)
        {
            // Clear does not check for disposal, so it still runs after Dispose.
            var queue = this.queue.Instance;
            while (queue.Count > 0)
            {
                var instance = queue.Dequeue();
                if (callOnBeforeRent)
                {
                    // This lets a subclass run the same preparation as Rent before discarding the
                    // instance.
                    OnBeforeRent(instance);
                }
                OnClear(instance);
            }
        }

        /// <summary>
        /// Gets the number of objects held by ObjectPool.
        /// </summary>
        public int Count
        {
            // This counts only idle instances in the pool, not rented ones.
            get { return queue.Instance.Count; }
        }

        /// <summary>
        /// This method is called just before Rent.
        /// </summary>
        /// <param name="instance"></param>
        protected virtual void OnBeforeRent(T instance)
        {
            ;
        }

        /// <summary>
        /// This method is called just before Return.
        /// </summary>
        /// <param name="instance"></param>
        protected virtual void OnBeforeReturn(T instance)
        {
            ;
        }

        /// <summary>
        ///  This method is called when the object is discarded by Clear.
        /// </summary>
        /// <param name="instance"></param>
        protected virtual void OnClear(T instance)
        {
            ;
        }
    }

    /// <summary>
    /// Object configuration of an object pool for reference types having a constructor without Argument.
    /// </summary>
    public class ObjectPoolSimple<T> : ObjectPool<T> where T : class, new()
    {
        /// <summary>
        /// Initialize <see cref="ObjectPoolSimple&lt;T>" />.
        /// </summary>
        public ObjectPoolSimple() : base() { }

        /// <summary>
        /// Initialize <see cref="ObjectPool&lt;T>" /> with the specified capacity.
        /// </summary>
        /// <param name="capacity">The maximum number of objects.</param>
        public ObjectPoolSimple(int capacity) : base(capacity) { }

        /// <summary>
        /// Generate instances using No-argument constructor.
        /// </summary>
        /// <returns>T instance.</returns>
        protected override T CreateInstance()
        {
            return new T();
        }
    }
}
