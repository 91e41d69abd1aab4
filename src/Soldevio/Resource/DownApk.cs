/*
 * Downloads a package file and, when it is done, writes it locally and opens it. The caller starts
 * with Begin, polls IsDone or GetProgress, calls OnDownloadEnd and then DestroyDown. Every getter
 * returns 0 or false before Begin.
 */
using System.IO;
using UnityEngine;
using Soldevio.Core;

namespace Soldevio.Resource
{
    /// <summary>
    /// Downloads a new app package into the local path and hands it to the device's installer.
    /// </summary>
    public class DownApk : Singleton<DownApk>
    {
        private WWW m_www;
        private string m_strFile;

        public bool IsDone
        {
            get { return null != m_www && m_www.isDone; }
        }

        public void Begin(string url, string fileName)
        {
            // Only the file name part is passed to WriteLocal later, and this full path is what
            // OpenURL opens.
            m_strFile = ResourcePath.GetDecompressFilePath(fileName);
            m_www = new WWW(url);
        }

        public long GetCurFileSize()
        {
            return null == m_www ? 0 : m_www.bytesDownloaded;
        }

        public long GetTotalFileSize()
        {
            string strLength;
            // Returns 0 until the response has a CONTENT-LENGTH header.
            return null != m_www && m_www.responseHeaders.TryGetValue("CONTENT-LENGTH", out strLength) ? long.Parse(strLength) : 0;
        }

        public float GetProgress()
        {
            return null == m_www ? 0 : m_www.progress;
        }

        /// <summary>
        /// Needs Begin first; on a download error it logs the error and writes nothing.
        /// </summary>
        public void OnDownloadEnd()
        {
            if (!string.IsNullOrEmpty(m_www.error))
            {
                Debug.LogError("down app fail:" + m_www.url + " " + m_www.error);
                return;
            }
            UpdateManager.WriteLocal(Path.GetFileName(m_strFile), m_www.bytes);
            Application.OpenURL(m_strFile);
        }

        public void DestroyDown()
        {
            if (null != m_www)
            {
                // Releases the request, so the getters return 0 again until the next Begin.
                m_www.Dispose();
                m_www = null;
            }
        }
    }
}
