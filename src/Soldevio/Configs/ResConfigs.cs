using System.IO;
using ProtoBuf;
using Soldevio.Resource;

namespace Soldevio.Configs
{
    /// <summary>
    /// Reads the resource configs (protobuf files), from the local path first, then the package.
    /// </summary>
    public static class ResConfigs
    {
        public static T Read<T>(string fileName) where T : class
        {
            string strPath = ResourcePath.GetDecompressFilePath(fileName);
            if (!File.Exists(strPath))
            {
                strPath = ResourcePath.GetStreamFilePath(fileName);
            }
            if (!File.Exists(strPath))
            {
                return null;
            }
            using (FileStream fs = File.OpenRead(strPath))
            {
                return Serializer.Deserialize<T>(fs);
            }
        }
    }
}
