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
        public static T FFeeRead<T>(string fileName) where T : class
        {
            string strPath = NNhhResourcePath.FFeeGetDecompressFilePath(fileName);
            if (!File.Exists(strPath))
            {
                strPath = NNhhResourcePath.FFeeGetStreamFilePath(fileName);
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
