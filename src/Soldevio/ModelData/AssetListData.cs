using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ProtoBuf;
using Soldevio.Resource;

namespace Soldevio.ModelData
{
    /// <summary>
    /// The asset lists of the package, of the local path and of the server, by file name.
    /// </summary>
    public class AssetListData
    {
        public Dictionary<string, UpdateFileInfo> dicPackage = Read(null);
        public Dictionary<string, UpdateFileInfo> dicLocal = Read(null);
        public Dictionary<string, UpdateFileInfo> dicServer;

        public static Dictionary<string, UpdateFileInfo> Read(byte[] arrData)
        {
            Dictionary<string, UpdateFileInfo> dic = new Dictionary<string, UpdateFileInfo>(StringComparer.OrdinalIgnoreCase);
            if (null != arrData && 0 < arrData.Length)
            {
                foreach (UpdateFileInfo info in Serializer.Deserialize<List<UpdateFileInfo>>(new MemoryStream(arrData)))
                {
                    dic[info.name] = info;
                }
            }
            return dic;
        }

        public static byte[] Write(IEnumerable<UpdateFileInfo> list)
        {
            MemoryStream ms = new MemoryStream();
            Serializer.Serialize(ms, list.ToList());
            return ms.ToArray();
        }

        public static UpdateFileInfo Clone(UpdateFileInfo info, bool isInLocalPath)
        {
            return new UpdateFileInfo
            {
                name = info.name,
                md5 = info.md5,
                size = info.size,
                location = isInLocalPath ? info.location | 0x01 : info.location & ~0x01,
            };
        }

        /// <summary>
        /// The location bits of name in the local list over the package's; 0 when unknown.
        /// </summary>
        public int GetLocation(string strName)
        {
            UpdateFileInfo info;
            if (dicLocal.TryGetValue(strName, out info) || dicPackage.TryGetValue(strName, out info))
            {
                return info.location;
            }
            return 0;
        }

        /// <summary>
        /// The server's files that pass the filter and are neither in the local path nor in the
        /// package as the server has them.
        /// </summary>
        public List<UpdateFileInfo> GetChanged(Func<UpdateFileInfo, bool> filter)
        {
            List<UpdateFileInfo> list = new List<UpdateFileInfo>();
            foreach (UpdateFileInfo info in dicServer.Values)
            {
                UpdateFileInfo local;
                UpdateFileInfo package;
                bool isHave = dicLocal.TryGetValue(info.name, out local) && local.md5 == info.md5
                    && (local.isInLocalPath || (dicPackage.TryGetValue(info.name, out package) && package.md5 == info.md5));
                if (filter(info) && !isHave)
                {
                    list.Add(info);
                }
            }
            return list;
        }

        /// <summary>
        /// The server's list becomes the local one; a file is local where the local copy matches.
        /// </summary>
        public void TakeServerList()
        {
            Dictionary<string, UpdateFileInfo> dic = Read(null);
            foreach (UpdateFileInfo info in dicServer.Values)
            {
                UpdateFileInfo local;
                dic[info.name] = Clone(info, dicLocal.TryGetValue(info.name, out local) && local.md5 == info.md5 && local.isInLocalPath);
            }
            dicLocal = dic;
        }
    }
}
