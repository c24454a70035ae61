/*
 * One resource request: a relative path, where to load it from, and the loaded result. Load
 * fetches images from Resources synchronously. LoadAsyn is a coroutine that loads from Resources,
 * StreamingAssets, a file path or a URL, then passes the result through InvokeCallback.
 * InvokeCallback picks the field to fill from the file suffix and then calls Callback. Only the
 * jpg and png suffixes are turned into a Texture; the other result properties are not set here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RalsaLio
{
    public class ResourceWrap
    {
        /// <summary>
        /// Placed in front of the StreamingAssets path when the WWW address is formed.
        /// </summary>
        public static string WWW_FILE_PREFIX = string.Empty;
        public string RelativePath { get; set; }
        public ResourceLocation ResLocation { get; set; }
        public UnityEngine.Object Asset { get; set; }
        public Texture2D Texture { get; set; }
        public TextAsset TAsset { get; set; }
        public AssetBundle ABundle { get; set; }
        public GameObject GObject { get; set; }

        /// <summary>
        /// Called by InvokeCallback after every asynchronous load, so it must be set before
        /// LoadAsyn runs.
        /// </summary>
        public Action<ResourceWrap> Callback;

        public ResourceWrap(string relativePath, ResourceLocation location, Action<ResourceWrap> callback = null)
        {
            RelativePath = relativePath;
            ResLocation = location;
            Callback = callback;
        }
        public ResourceWrap Load()
        {
            if (ResLocation == ResourceLocation.Resources)
            {
                // The suffix is everything after the last dot: 'ui/bg.png' gives path 'ui/bg' and
                // suffix 'png'. A path with no dot makes Substring throw.
                string path = RelativePath.Substring(0, RelativePath.LastIndexOf(".")); //Resources 目录不加后缀 
                string suffix = RelativePath.Substring(RelativePath.LastIndexOf(".") + 1);
                // Matching is case sensitive, so 'PNG' falls to the error branch and Texture stays
                // null.
                switch (suffix)
                {
                    case "jpg":
                    case "png":
                        Texture = Resources.Load(path) as Texture2D;
                        break;
                    default:
                        Debug.LogError("resource in Resources:" + ResLocation + "format is not right");
                        break;
                }
            }
            else//不推荐同步方式
            {
                // Other locations load nothing, and the wrap is returned empty.
                Debug.LogError("Resource.Load must use ResLocation==ResourceLocation.Resources");
            }
            return this;
        }

        public IEnumerator LoadAsyn()
        {
            if (ResLocation == ResourceLocation.Resources)
            {
                string path = RelativePath.Substring(0, RelativePath.LastIndexOf(".")); //Resources 目录不加后缀 
                ResourceRequest req = Resources.LoadAsync(path);
                // The coroutine resumes once the request has finished.
                yield return req;
                InvokeCallback(false, req);
            }
            else if (ResLocation == ResourceLocation.StreamingAssets)
            {
                string path = GetWWWFileProtocolPathForStreamingAssets(RelativePath);
                WWW www = new WWW(path);
                yield return www;
                // Errors are only logged; the callback still runs and reads whatever the request
                // returned.
                if (www.error != null)
                {
                    Debug.Log(www.error);
                }
                InvokeCallback(true, www);
            }
            else if (ResLocation == ResourceLocation.SDCard)
            {
                WWW www = new WWW("file:///" + RelativePath);
                yield return www;
                if (www.error != null)
                {
                    Debug.Log(www.error);
                }
                InvokeCallback(true, www);
            }
            else if (ResLocation == ResourceLocation.Web)
            {
                WWW www = new WWW(RelativePath);
                yield return www;
                if (www.error != null)
                {
                    Debug.Log(www.error);
                }
                InvokeCallback(true, www);
            }
        }

        public void InvokeCallback(bool isWWW,object obj)
        {
            string suffix = RelativePath.Substring(RelativePath.LastIndexOf(".") + 1);
            if (isWWW)
            {
                WWW www = obj as WWW;
                switch (suffix)
                {
                    case "jpg":
                    case "png":
                        Texture = www.texture;
                        break;
                    default:
                        Debug.LogError("resource in Resources:" + ResLocation + "format is not right");
                        break;
                }
            }
            else
            {
                ResourceRequest reqObj = obj as ResourceRequest;
                switch (suffix)
                {
                    case "jpg":
                    case "png":
                        Texture = reqObj.asset as Texture2D;
                        break;
                    default:
                        Debug.LogError("resource in Resources:" + ResLocation + "format is not right");
                        break;
                }
            }
            // This is reached for every suffix, so the callback runs even when no Texture was set.
            Callback(this);
        }

        public string GetWWWFileProtocolPathForStreamingAssets(string path)
        {
            // For 'a.png' this gives the prefix, then streamingAssetsPath, then '/a.png'.
            return WWW_FILE_PREFIX + Application.streamingAssetsPath+"/" + path;
        }
    }
}
