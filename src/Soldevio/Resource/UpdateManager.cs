/*
 * Runs the startup update as one coroutine. It reads the package's version and asset list from
 * streaming assets and copies the package Lua out on its first run. If updating is on, it then
 * fetches the CDN roots, compares server versions and downloads changed files before calling
 * onFinish. Every failure or blocking state ends the coroutine without calling onFinish and leaves
 * the reason in updateStateMvo for the view. Versions are two lines, app version then resource
 * version; the local list is saved after each download, but the version file only after a full
 * pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using Soldevio.Core;
using Soldevio.ModelData;

namespace Soldevio.Resource
{
    /// <summary>
    /// Brings the resources up to date: copies the package's Lua on its first run, asks the CDN for
    /// its version and asset list, and downloads what changed into the local path.
    /// </summary>
    public class UpdateManager : MonoBehaviour
    {
        private static UpdateManager m_instance;

        public UpdateStateMVo updateStateMvo = new UpdateStateMVo();

        public AssetListData assetListData = new AssetListData();

        private string[] m_arrLocalVersion;

        /// <summary>
        /// Created on first use on a GameObject that survives scene loads. Coroutines started on
        /// it, including those of ResourceManager and SilentDownManager, are therefore not stopped
        /// by a scene change.
        /// </summary>
        public static UpdateManager Instance
        {
            get
            {
                if (null == m_instance)
                {
                    GameObject go = new GameObject("UpdateManager");
                    DontDestroyOnLoad(go);
                    m_instance = go.AddComponent<UpdateManager>();
                }
                return m_instance;
            }
        }

        public int GetResLocation(string strName)
        {
            return assetListData.GetLocation(strName);
        }

        public IEnumerator Load(Action onFinish)
        {
            UpdateStateMVo mvo = updateStateMvo;
            mvo.m_updateState = UpdateState.Connecting;

            WWW w = new WWW(ResourcePath.GetStreamWwwPath(UpdateFileDef.versionFileName));
            yield return w;
            // Lines pads its result, so indexes 0 and 1 exist even when the file is empty.
            string[] arrAppVersion = Lines(w.text);
            w = new WWW(ResourcePath.GetStreamWwwPath(UpdateFileDef.resAssetListName));
            yield return w;
            assetListData.dicPackage = AssetListData.Read(w.bytes);
            WaitForCopyLua.Instance = new WaitForCopyLua(assetListData.dicPackage.Values);
            UpdateParmsData.strAppVersion = arrAppVersion[0];

            string strLocalVersion = ResourcePath.GetDecompressFilePath(UpdateFileDef.versionFileName);
            m_arrLocalVersion = File.Exists(strLocalVersion) ? Lines(File.ReadAllText(strLocalVersion)) : null;
            if (null == m_arrLocalVersion || m_arrLocalVersion[0] != arrAppVersion[0])
            {
                // The package's first run: its Lua is copied out and its list becomes the local one.
                mvo.m_currentUncompressSize = 0;
                mvo.m_totalUncompressSize = WaitForCopyLua.Instance.listLua.Sum(info => info.size);
                // Without enough room the state becomes NoFreeSpace and the coroutine ends here,
                // so onFinish is not called.
                if (!HasFreeSpace(mvo.m_totalUncompressSize))
                {
                    mvo.m_updateState = UpdateState.NoFreeSpace;
                    yield break;
                }
                if (0 < mvo.m_totalUncompressSize)
                {
                    mvo.m_updateState = UpdateState.Uncompress;
                    yield return WaitForCopyLua.Instance.Copy(mvo);
                }
                assetListData.dicLocal = AssetListData.Read(null);
                foreach (UpdateFileInfo info in assetListData.dicPackage.Values)
                {
                    // Only Lua entries get true, the flag DownFile sets for a file written to the
                    // local path. This matches the Lua copy just made.
                    assetListData.dicLocal[info.name] = AssetListData.Clone(info, info.isLua);
                }
                m_arrLocalVersion = arrAppVersion;
                SaveLocal(true);
            }
            else
            {
                string strLocalList = ResourcePath.GetDecompressFilePath(UpdateFileDef.resAssetListName);
                assetListData.dicLocal = AssetListData.Read(File.Exists(strLocalList) ? File.ReadAllBytes(strLocalList) : null);
            }

            // With updating off, no request is made and the local resource version is used as it
            // is.
            if (UpdateParmsData.isUpdate)
            {
                mvo.m_updateState = UpdateState.CheckUpdate;
                w = new WWW(ResourcePath.strCdnHttp);
                yield return w;
                if (!CheckWww(w))
                {
                    yield break;
                }
                JsonData jd = JsonMapper.ToObject(w.text);
                // The CDN reply is a JSON array: items 0 and 1 are the normal and pre CDN roots,
                // and items 2 and 3 are the normal and pre app download URLs.
                ResourcePath.SetCdnPath((string)jd[0], (string)jd[1]);
                ResourcePath.SetLoadAppUrl((string)jd[2], (string)jd[3]);

                w = new WWW(ResourcePath.GetServerFilePath(UpdateFileDef.versionFileName));
                yield return w;
                if (!CheckWww(w))
                {
                    yield break;
                }
                string[] arrServerVersion = Lines(w.text);
                if (arrServerVersion[0] != arrAppVersion[0])
                {
                    // A new package: the view's alert offers it, and the update goes no further.
                    UpdateParmsData.strAppVersion = arrServerVersion[0];
                    mvo.m_updateState = UpdateState.StartDownApp;
                    yield break;
                }

                // Only a differing resource version line triggers the list fetch; equal lines skip
                // every download.
                if (arrServerVersion[1] != m_arrLocalVersion[1])
                {
                    bool isOk = false;
                    yield return LoadServerList(b => isOk = b);
                    if (!isOk)
                    {
                        yield break;
                    }
                    // Dynamic and background files are left out here; background ones are fetched
                    // later by SilentDownManager.
                    List<UpdateFileInfo> listDown = assetListData.GetChanged(info => !info.isDynRes && !info.issDownBackground);
                    mvo.m_currentUpdateCount = 0;
                    mvo.m_totalUpdateCount = listDown.Count;
                    mvo.m_currentUpdateSize = 0;
                    mvo.m_totalUpdateSize = listDown.Sum(info => info.size);
                    if (!HasFreeSpace(mvo.m_totalUpdateSize))
                    {
                        mvo.m_updateState = UpdateState.NoFreeSpace;
                        yield break;
                    }
                    mvo.m_updateState = UpdateState.Updating;
                    foreach (UpdateFileInfo info in listDown)
                    {
                        // A failed file stops the pass. Files already fetched stay recorded in the
                        // saved local list, but the version file keeps the old resource version,
                        // so the next start compares again and resumes.
                        yield return DownFile(info, b => isOk = b);
                        if (!isOk)
                        {
                            yield break;
                        }
                        mvo.m_currentUpdateCount++;
                        mvo.m_currentUpdateSize += info.size;
                    }
                    assetListData.TakeServerList();
                    m_arrLocalVersion = arrServerVersion;
                    SaveLocal(true);
                }
            }

            UpdateParmsData.version = m_arrLocalVersion[1];
            mvo.m_updateState = UpdateState.End;
            onFinish();
        }

        /// <summary>
        /// Fetches the server's asset list; onEnd tells whether it came.
        /// </summary>
        public IEnumerator LoadServerList(Action<bool> onEnd)
        {
            WWW w = new WWW(ResourcePath.GetServerFilePath(UpdateFileDef.resAssetListName));
            yield return w;
            bool isOk = CheckWww(w);
            if (isOk)
            {
                assetListData.dicServer = AssetListData.Read(w.bytes);
            }
            onEnd(isOk);
        }

        /// <summary>
        /// Downloads one file of the server's list into the local path and marks it local there;
        /// onEnd tells whether it came whole.
        /// </summary>
        public IEnumerator DownFile(UpdateFileInfo info, Action<bool> onEnd)
        {
            WWW w = new WWW(ResourcePath.GetServerFilePath(info.name, info.md5));
            yield return w;
            if (!CheckWww(w))
            {
                onEnd(false);
                yield break;
            }
            // Files without wantCompareMd5 are written as received; a checksum mismatch writes
            // nothing.
            if (info.wantCompareMd5 && UpdateUtils.GetMD5(w.bytes) != info.md5)
            {
                Debug.LogError("down file md5 error:" + w.url);
                onEnd(false);
                yield break;
            }
            WriteLocal(info.name, w.bytes);
            // Cleared so that ResourceManager's next GetBundle reads its configs again, since they
            // may be among the files just written.
            ResourceManager.Instance.isConfigLoaded = false;
            assetListData.dicLocal[info.name] = AssetListData.Clone(info, true);
            SaveLocal(false);
            onEnd(true);
        }

        public static void WriteLocal(string strName, byte[] arrData)
        {
            string strPath = ResourcePath.GetDecompressFilePath(strName);
            Directory.CreateDirectory(Path.GetDirectoryName(strPath));
            File.WriteAllBytes(strPath, arrData);
        }

        private void SaveLocal(bool isVersion)
        {
            // The whole local list is rewritten from dicLocal on every save.
            WriteLocal(UpdateFileDef.resAssetListName, AssetListData.Write(assetListData.dicLocal.Values));
            if (isVersion)
            {
                // Written as two lines joined by a newline, which Lines splits back apart.
                WriteLocal(UpdateFileDef.versionFileName, System.Text.Encoding.UTF8.GetBytes(m_arrLocalVersion[0] + "\n" + m_arrLocalVersion[1]));
            }
        }

        private static bool CheckWww(WWW w)
        {
            if (!string.IsNullOrEmpty(w.error))
            {
                Debug.LogError("load fail:" + w.url + " " + w.error);
                return false;
            }
            return true;
        }

        private static string[] Lines(string strText)
        {
            // Splits on CR and LF, drops empty lines, trims each line and appends two empty
            // strings. For example, "1.2\r\n\r\n35 " gives ["1.2","35","",""], and empty text
            // gives ["",""].
            return strText.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).Concat(new string[] { string.Empty, string.Empty }).ToArray();
        }

        /// <summary>
        /// Whether the disk of the local path has room for size bytes.
        /// </summary>
        private static bool HasFreeSpace(long size)
        {
            string strPath = Path.GetFullPath(ResourcePath.localFilePath);
            // Picks the drive whose root, with a trailing separator, is the longest prefix of the
            // path. For "/data/app/", both roots "/" and "/data" match and "/data" wins; a root
            // "/database" would not match, because "/database/" is not a prefix.
            DriveInfo drive = DriveInfo.GetDrives().Where(d => (strPath + Path.DirectorySeparatorChar).StartsWith(d.RootDirectory.FullName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar)).OrderBy(d => d.RootDirectory.FullName.Length).LastOrDefault();
            // Finding no matching drive counts as enough room; otherwise the size must be strictly
            // below the free bytes.
            return null == drive || size < drive.AvailableFreeSpace;
        }
    }
}
