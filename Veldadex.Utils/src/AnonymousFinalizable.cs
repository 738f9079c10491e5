/*
 * Wraps an IDisposable so that it is disposed either by an explicit Dispose call or, failing that,
 * by this wrapper's finalizer. On disposal the wrapped reference is swapped to null atomically, so
 * the inner object is disposed at most once, however many times and from whichever threads Dispose
 * runs. ToFinalizable is the extension entry point that wraps an object.
 */
using System;
using System.Threading;

namespace Veldadex.Utils
{
    /// <summary>
    /// 匿名のファイナライズ可能なクラスの初期化を提供します。
    /// </summary>
    public sealed class AnonymousFinalizable<T> : IDisposable where T : class, IDisposable
    {
        // Release implementers
        private T disposable;

        /// <summary>
        /// このクラスで管理しているオブジェクトを取得します。
        /// </summary>
        public T Object { get { return this.disposable; } }

        /// <summary>
        /// 指定した<see cref="System.IDisposable" />インスタンスでインスタンスを初期化します。
        /// </summary>
        /// <param name="disposable">管理対象のインスタンス。</param>
        public AnonymousFinalizable(T disposable)
        {
            // A null argument is rejected here, so Object is non-null until Dispose clears it.
            this.disposable = disposable ?? throw new ArgumentNullException(nameof(disposable));
        }

        /// <summary>
        /// 現在の匿名ファイナライズ可能インスタンスによって使用されているすべてのリソースを破棄します。
        /// </summary>
        public void Dispose()
        {
            // CompareExchange returns the field's current value and sets it to null only if it
            // still equals the value just read. A second or concurrent call therefore gets null
            // and disposes nothing.
            var target = Interlocked.CompareExchange(ref this.disposable, null, this.disposable);
            target?.Dispose();
            // After an explicit Dispose the finalizer no longer runs for this wrapper.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// アンマネージド リソースが解放されるときにオブジェクトが確実に 
        /// <see cref="Utils.AnonymousFinalizable&lt;T>.Dispose" /> メソッドを呼び出すことができるようにします。
        /// </summary>
        ~AnonymousFinalizable()
        {
            this.Dispose();
        }
    }

    public static class AnonymousFinalizableExtensions
    {
        public static AnonymousFinalizable<T> ToFinalizable<T>(this T src) where T : class, IDisposable
        {
            // ReferenceEquals is used so that any overloaded equality on T cannot affect the null
            // check.
            if (ReferenceEquals(src, null))
            {
                throw new ArgumentNullException(nameof(src));
            }
            return (src as AnonymousFinalizable<T>) ?? new AnonymousFinalizable<T>(src);
        }
    }
}
