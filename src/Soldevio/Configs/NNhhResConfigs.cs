using System.IO;
using ProtoBuf;
using Soldevio.Resource;

namespace Soldevio.Configs
{
    /// <summary>
    /// Reads the resource configs (protobuf files), from the local path first, then the package.
    /// </summary>
    public static class NNhhResConfigs
    {
        public static T Read<T>(string fileName) where T : class
        {
            string strPath = NNhhResourcePath.GetDecompressFilePath(fileName);
            if (!File.Exists(strPath))
            {
                strPath = NNhhResourcePath.GetStreamFilePath(fileName);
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
