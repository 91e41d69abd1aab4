/*
 * Computes MD5 digests as hex text; the string overload hashes the UTF-8 bytes.
 */
using System.Security.Cryptography;
using System.Text;

namespace Soldevio.Core
{
    public class UpdateUtils
    {
        public static string GetMD5(string str)
        {
            return GetMD5(Encoding.UTF8.GetBytes(str));
        }

        /// <summary>
        /// Lower-case hex, as the asset lists hold it.
        /// </summary>
        public static string GetMD5(byte[] arrData)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in MD5.HashData(arrData))
            {
                // "x2" writes each of the 16 bytes as two digits, so the result is 32 characters.
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
