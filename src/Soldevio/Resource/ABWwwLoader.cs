/*
 * Downloads a URL with WWW and keeps the result as a texture that Unload destroys.
 */
using System.Collections;
using UnityEngine;

namespace Soldevio.Resource
{
    /// <summary>
    /// An image loaded through WWW from a URL.
    /// </summary>
    public class ABWwwLoader : AssetBundleLoader
    {
        public Texture2D texture;

        public ABWwwLoader(string strUrl, bool isTexture, bool isSync) : base(strUrl)
        {
        }

        public override IEnumerator Load()
        {
            WWW w = new WWW(strPath);
            yield return w;
            // On error the texture stays null, and only the log records the failure.
            if (!string.IsNullOrEmpty(w.error))
            {
                Debug.LogError("load texture fail:" + strPath + " " + w.error);
            }
            else
            {
                texture = w.texture;
            }
            w.Dispose();
        }

        public override void Unload()
        {
            // The texture is destroyed first, then the base Unload releases any bundle, which is
            // never set here.
            Object.Destroy(texture);
            texture = null;
            base.Unload();
        }
    }
}
