using System;
using System.Collections.Generic;
using System.IO;


namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// Stream实例容器
    /// </summary>
    public class StreamHolder
    {
        public delegate Stream CreateStreamInstanceEventHandler(string key);
        private IDictionary<string, WeakReference> _streams;
        private ReaderWriterLockHelper _lockHelper;

        private StreamHolder()
        {
            // Values are held as weak references, so a cached stream can be collected once no
            // caller still references it.
            _streams = new Dictionary<string, WeakReference>();
            _lockHelper = new ReaderWriterLockHelper();
        }

        private static StreamHolder _instance = null;
        private static object _instanceLockObject = new object();

        public static StreamHolder Instance
        {
            get
            {
                // Double-checked locking: the outer test avoids the lock on every call, and the
                // inner test stops two threads from each creating an instance.
                if(_instance == null)
                {
                    lock (_instanceLockObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new StreamHolder();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// 根据主键值获取Stream实例
        /// </summary>
        /// <typeparam name="T">Stream类型</typeparam>
        /// <param name="key">主键</param>
        /// <param name="initDelegate">初始化方法</param>
        /// <returns>Stream实例，如果未初始化，则调用初始化方法</returns>
        public T Get<T>(string key, CreateStreamInstanceEventHandler initDelegate) where T : Stream
        {
            // The reader lock stays held while initDelegate runs, and the write happens inside an
            // upgrade. The upgrade can release the reader lock briefly, so another thread may
            // insert the same key in between; the write therefore checks the key again first.
            using (_lockHelper.CreateAcquireReaderLocker())
            {
                WeakReference streamWeakRef = null;
                T result = default(T);
                if(!_streams.ContainsKey(key))
                {
                    result = (T)initDelegate(key);
                    streamWeakRef = new WeakReference(result);
                    using (_lockHelper.CreateUpgradeToWriterLocker())
                    {
                        WeakReference existingRef;
                        T existing;
                        if (_streams.TryGetValue(key, out existingRef) && (existing = existingRef.Target as T) != null)
                        {
                            if (result != null && !ReferenceEquals(existing, result))
                            {
                                result.Dispose();
                            }
                            result = existing;
                        }
                        else if (existingRef != null)
                        {
                            existingRef.Target = result;
                        }
                        else
                        {
                            _streams.Add(key, streamWeakRef);
                        }
                    }
                }
                else
                {
                    streamWeakRef = _streams[key];
                    // A dead reference, or a stream already closed by its last user, is refilled
                    // in place, so the dictionary entry for the key is kept and only its target is
                    // replaced.
                    if(!(streamWeakRef.Target is Stream alive && alive.CanSeek))
                    {
                        result = (T)initDelegate(key);
                        using (_lockHelper.CreateUpgradeToWriterLocker())
                        {
                            streamWeakRef.Target = result;
                        }
                    }
                    else
                    {
                        // If the target is collected after IsAlive was checked, this read can
                        // still return null.
                        result = (T)streamWeakRef.Target;
                    }
                }
                return result;
            }
        }
    }
}
