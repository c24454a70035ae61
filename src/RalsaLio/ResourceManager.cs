/*
 * Keeps one ResourceWrap per location and relative path, and both load methods check that cache
 * before loading. A miss stores the new wrap before any loading starts. So a second request for
 * the same key gets the cached wrap back as it is, whether or not its asset has arrived yet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RalsaLio
{
    /// <summary>
    /// 资源管理器 注意：需要统一管理资  特别是udpdate 的资源 放在指定的目录
    /// </summary>
    public class ResourceManager : Singleton<ResourceManager>
    {
        public delegate void CallBack(UnityEngine.Object asset);
        public bool isEnableHotUpdate;
        public Dictionary<string, ResourceWrap> mCache = new Dictionary<string, ResourceWrap>();
        /// <summary>
        /// 加载resource
        /// </summary>
        public ResourceWrap Load(string relativePath, ResourceLocation location)
        {
            // The wrap is built first only to form the cache key; on a hit it is thrown away.
            ResourceWrap wrap = new ResourceWrap(relativePath, location);
            ResourceWrap temp = GetFromCache(wrap);
            if (temp != null)
                return temp;
            AddToCache(wrap);
            return wrap.Load();
        }

        /// <summary>
        /// 异步加载资源
        /// </summary>
        public void LoadAsyn(string relativePath, ResourceLocation location, Action<ResourceWrap> cb)
        {
            ResourceWrap wrap = new ResourceWrap(relativePath, location, cb);
            ResourceWrap temp = GetFromCache(wrap);
            if (temp != null)
            {
                // A hit calls cb at once with the cached wrap; cb is not stored on that wrap.
                cb(temp);
                return;
            }
            // A miss caches the wrap and starts its load; the callback comes when it is done.
            AddToCache(wrap);
            UnitySingleton<CoroutineInstance>.Instance.StartMyCoroutine(wrap.LoadAsyn());
        }

        /// <summary>
        /// 加入缓存
        /// </summary>
        private void AddToCache(ResourceWrap res)
        {
            // The key is the location text followed directly by the path, with no separator.
            string path = res.ResLocation.ToString() + res.RelativePath;
            if (!mCache.ContainsKey(path))
                mCache.Add(path, res);
        }
        /// <summary>
        /// 从缓存中获取
        /// </summary>
        private ResourceWrap GetFromCache(ResourceWrap res)
        {
            string path = res.ResLocation.ToString() + res.RelativePath;
            if (mCache.ContainsKey(path))
            {
                Debug.Log("GetFromCache: "+path);
                return mCache[path];
            }
            return null;
        }

        public void UnloadAllResources()
        {
            // Clearing the cache lets Unity unload assets that nothing else references; wraps held
            // elsewhere keep theirs.
            mCache.Clear();
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }
    }
}
