using System;
using System.Collections.Generic;

namespace Amazon.Runtime.Internal.Util
{
    /// <summary>
    /// A definition of an ICache that supports timebased LRU 
    /// (Least Recently Used) purging as well as self retiring Singleton pattern.
    /// </summary>
    public interface ICache
    {
        /// <summary>
        /// Clear the cache entirely
        /// </summary>
        void Clear();

        /// <summary>
        /// Gets or sets the maximum item  before it  is  cleared from the Cache
        /// if the time is exceeded the item will be considered removed from the
        /// cache and will be created again.
        /// </summary>
        /// <value>TimeSpan defining how long should elapse before removing the item.</value>
        TimeSpan MaximumItemLifespan { get; set; }

        /// <summary>
        /// Gets or sets the timespan between attempted cache clears which will
        /// remove any items which have exceeded the <see cref="MaximumItemLifespan"/>
        /// </summary>
        /// <value>The time span defining the cache sweep period.</value>
        TimeSpan CacheClearPeriod { get; set; }

        /// <summary>
        /// Gets the number of items currently held within the cache.
        /// </summary>
        /// <value>The item count.</value>
        int ItemCount { get; }
    }

    /// <summary>
    /// ICache implimentation based on an IDictionary&lt;ItemKey, ItemValue>
    /// </summary>
    /// <typeparam name="TKey">The Key type used to reference a value of type TValue</typeparam>
    /// <typeparam name="TValue">The value type held against values of type TKey</typeparam>
    public interface ICache<TKey, TValue> : ICache
    {

        /// <summary>
        /// Gets the item from the cache with the corresponding key or if the item doesn't
        /// already exist in the cache then the &amp;creater&gt; creator Func is called
        /// to create the item. This creator Func can itself throw exceptions
        /// </summary>
        /// <param name="key">The key identifying the Item in the Cache.</param>
        /// <param name="creator">The creator function to call if the Item is not currently
        /// in the cache. This creator function does not imply that the requested
        /// item is definitely not cached, it could still be in the cache but
        /// some other thread is currently in the process of creation after
        /// finding that there is no value matching the key in the current cache.
        /// When this creator function returns the new item will be added to
        /// the cache. The creator and thus this GetValue method can throw
        /// any exceptions that the creator can throw. If an exception is thrown
        /// the item will NOT be cached, instead the creator function will be
        /// called next time any thread requests an item of this key.
        /// </param>
        /// <returns>The item corresponding to the key, this will be from the cache
        /// if that item has already been created and is available in the cache,
        /// or may be freshly created via the creator Func.</returns>
        TValue GetValue(TKey key, Func<TKey, TValue> creator);

        /// <summary>
        /// Gets the item from the cache with the corresponding key or if the item doesn't
        /// already exist in the cache then the &amp;creater&gt; creator Func is called
        /// to create the item. This creator Func can itself throw exceptions. 
        /// This overload of GetValue will return a value to indicate whether the value is currently stale.
        /// </summary>
        /// <param name="key">The key identifying the Item in the Cache.</param>
        /// <param name="creator">The creator function to call if the Item is not currently
        /// in the cache.</param>
        /// <param name="isStaleItem">A flag indicating whether the current value taken from the cache is stale and is being served
        /// due to an exception thrown by the provided creator method.  In the event the boolean isStaleItem value is set to true and
        /// there is no existing entry in the cache an exception will be thrown and the underlying creator exception will be passed 
        /// as the inner exception so that callers can fully differentiate the conditions surrounding the problem. </param>
        /// <returns>The item corresponding to the key.</returns>
        TValue GetValue(TKey key, Func<TKey, TValue> creator, out bool isStaleItem);

        /// <summary>
        /// Clears a specific Key/Value pair from the cache.
        /// </summary>
        /// <param name="key">The item with the corresponding key in the cache will be removed.</param>
        void Clear(TKey key);

        /// <summary>
        /// Gets a list of all keys currently defined in the cache.
        /// </summary>
        List<TKey> Keys { get; }

        /// <summary>
        /// Provides a caching supported wrapper around usage of a type fetched from the cache.  There is a secondary back-off and retry mechanism
        /// provided for usage of the item fetched from the cache whereby an exception will come from the underlying cache and the value will be evicted
        /// from the cache should the operation need to be retried with a new version of the cached item.  Evictions occur if the caller instructs the cache
        /// to retry for a specific exception and a retry is attempted.  The number of retries is bounded but the operation to enter as a caller is unbounded.
        /// </summary>
        /// <typeparam name="TOut">Type which the operation is to return.</typeparam>
        /// <param name="key">The cache lookup key</param> 
        /// <param name="operation">Operation to invoke on the cache to produce the response.  This cannot be null as even in cases where metrics are not being collected this operation
        /// will be wrapped in a transient operation for idempotency.</param>
        /// <param name="onError">An optional additional action to perform if an exception is thrown, the exception will be rethrown after this action is taken in 
        /// order that all exceptions be available to the caller.  This would commonly be used to do some local cleanup within the scope of the original cache callers
        /// operations.  This is similar to the finally clause on try-catch-finally but limited to exceptions and not scopes within the operation.</param>
        /// <param name="shouldRetryForException">The filter to test whether the exception is one which should cause eviction of the cached object and a retry</param>
        /// <returns>Type as defined by TOut</returns>
        TOut UseCache<TOut>(TKey key, Func<TOut> operation, Action onError, Predicate<Exception> shouldRetryForException);

    }
}
