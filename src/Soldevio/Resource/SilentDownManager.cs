/*
 * Downloads run one pass at a time on UpdateManager's host object; a pass fetches the server list
 * when needed and then each changed file it selects. Each start bumps m_intRun and hands the new
 * value to the pass. A pass that then sees a different value stops after its current wait, which
 * is how StopSilentDown and newer starts cancel it.
 */
using System.Collections;
using System.Collections.Generic;
using Soldevio.Core;

namespace Soldevio.Resource
{
    /// <summary>
    /// Downloads the changed background files (asset list bit 0x20), or named files, while the game
    /// runs.
    /// </summary>
    public class SilentDownManager : Singleton<SilentDownManager>
    {
        public int intCurNum;
        public int intTotalNum;

        /// <summary>
        /// The newest run; a stopped or replaced run ends before its next file.
        /// </summary>
        private int m_intRun;

        public void StartSilentDown(bool isAlwayGetDownList)
        {
            UpdateManager.Instance.StartCoroutine(Down(isAlwayGetDownList, null, ++m_intRun));
        }

        public void StopSilentDown()
        {
            m_intRun++;
        }

        public void DownFile(string[] files)
        {
            UpdateManager.Instance.StartCoroutine(Down(false, files, ++m_intRun));
        }

        private IEnumerator Down(bool isGetList, string[] files, int intRun)
        {
            UpdateManager manager = UpdateManager.Instance;
            bool isOk = true;
            if (isGetList || null == manager.assetListData.dicServer)
            {
                yield return manager.LoadServerList(b => isOk = b);
            }
            // Stops if the list failed to load or another run began while it loaded.
            if (!isOk || intRun != m_intRun)
            {
                yield break;
            }
            // Named files are matched ignoring case; when no names are given, the background flag
            // does the selecting.
            HashSet<string> setName = null == files ? null : new HashSet<string>(files, System.StringComparer.OrdinalIgnoreCase);
            List<UpdateFileInfo> listDown = manager.assetListData.GetChanged(
                info => null == setName ? info.issDownBackground : setName.Contains(info.name));
            intCurNum = 0;
            intTotalNum = listDown.Count;
            foreach (UpdateFileInfo info in listDown)
            {
                yield return manager.DownFile(info, b => isOk = b);
                if (intRun != m_intRun)
                {
                    yield break;
                }
                if (isOk)
                {
                    // Failed files are skipped, not retried, so intCurNum can end below
                    // intTotalNum.
                    intCurNum++;
                }
            }
        }
    }
}
