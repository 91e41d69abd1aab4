/*
 * Collects the package's Lua entries, keyed by Lua file name, and can read each one straight from
 * the package. Copy writes them to local storage one at a time and advances the update progress.
 * GetLuaBytes serves a file from the package while that copy runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Soldevio.Resource;

namespace Soldevio.Core
{
    /// <summary>
    /// Copies the package's Lua files (asset list bit 0x08) to the local luabytes folder and serves
    /// them from the package meanwhile.
    /// </summary>
    public class WaitForCopyLua
    {
        public static WaitForCopyLua Instance;

        private Dictionary<string, UpdateFileInfo> m_dicLua = new Dictionary<string, UpdateFileInfo>();

        public WaitForCopyLua(IEnumerable<UpdateFileInfo> packageList)
        {
            foreach (UpdateFileInfo info in packageList)
            {
                if (info.isLua)
                {
                    // A later entry with the same Lua file name replaces an earlier one.
                    m_dicLua[ResourcePath.GetLuaFileName(info.name)] = info;
                }
            }
        }

        public ICollection<UpdateFileInfo> listLua
        {
            get { return m_dicLua.Values; }
        }

        public byte[] GetLuaBytes(string fileName)
        {
            UpdateFileInfo info;
            if (m_dicLua.TryGetValue(fileName, out info))
            {
                string strPath = ResourcePath.GetStreamFilePath(info.name);
                if (File.Exists(strPath))
                {
                    return File.ReadAllBytes(strPath);
                }
            }
            // Unknown names and missing files both give an empty array, never null.
            return new byte[0];
        }

        public IEnumerator Copy(UpdateStateMVo mvo)
        {
            foreach (UpdateFileInfo info in listLua)
            {
                // The file is read through WWW because the package path may not be readable with
                // File APIs.
                WWW w = new WWW(ResourcePath.GetStreamWwwPath(info.name));
                yield return w;
                if (!string.IsNullOrEmpty(w.error))
                {
                    Debug.LogError("copy lua fail:" + w.url + " " + w.error);
                }
                else
                {
                    UpdateManager.WriteLocal(info.name, w.bytes);
                }
                // The size is added even when the copy failed, so progress still reaches the
                // total.
                mvo.m_currentUncompressSize += info.size;
                w.Dispose();
            }
        }
    }
}
