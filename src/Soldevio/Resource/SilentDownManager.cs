using System.Collections;
using System.Collections.Generic;
using Soldevio.Core;

namespace Soldevio.Resource
{
    /// <summary>
    /// Downloads the changed background files (asset list bit 0x20), or named files, while the game
    /// runs.
    /// </summary>
    public class SilentDownManager : NNhhSingleton<SilentDownManager>
    {
        public int intCurNum;
        public int intTotalNum;

        private bool m_isStop;

        public void StartSilentDown(bool isAlwayGetDownList)
        {
            m_isStop = false;
            NNhhUpdateManager.Instance.StartCoroutine(FFeeDown(isAlwayGetDownList, null));
        }

        public void StopSilentDown()
        {
            m_isStop = true;
        }

        public void DownFile(string[] files)
        {
            m_isStop = false;
            NNhhUpdateManager.Instance.StartCoroutine(FFeeDown(false, files));
        }

        private IEnumerator FFeeDown(bool isGetList, string[] files)
        {
            NNhhUpdateManager manager = NNhhUpdateManager.Instance;
            bool isOk = true;
            if (isGetList || null == manager.assetListData.dicServer)
            {
                yield return manager.FFeeLoadServerList(b => isOk = b);
            }
            if (!isOk)
            {
                yield break;
            }
            HashSet<string> setName = null == files ? null : new HashSet<string>(files, System.StringComparer.OrdinalIgnoreCase);
            List<UpdateFileInfo> listDown = manager.assetListData.FFeeGetChanged(
                info => null == setName ? info.issDownBackground : setName.Contains(info.name));
            intCurNum = 0;
            intTotalNum = listDown.Count;
            foreach (UpdateFileInfo info in listDown)
            {
                if (m_isStop)
                {
                    yield break;
                }
                yield return manager.FFeeDownFile(info, b => isOk = b);
                if (isOk)
                {
                    intCurNum++;
                }
            }
        }
    }
}
