using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Engine helpers and the list server's request encryption: UTF-8 text XORed with the key, in
/// Base64. The dependency config's keys use the same form.
/// </summary>
public static class UnityUtils
{
    public static bool bQuitApp = false;

    private static readonly byte[] m_arrKey = Encoding.UTF8.GetBytes("Soldevio.NNhh");

    private static byte[] Xor(byte[] arrData)
    {
        byte[] arrResult = new byte[arrData.Length];
        for (int i = 0; i < arrData.Length; i++)
        {
            arrResult[i] = (byte)(arrData[i] ^ m_arrKey[i % m_arrKey.Length]);
        }
        return arrResult;
    }

    public static string EncryptString(string str)
    {
        return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(str)));
    }

    /// <summary>
    /// Text that is not in the encryption's Base64, such as an error page, is returned as it is.
    /// </summary>
    public static string DecryptString(string str)
    {
        byte[] arrData = new byte[str.Length];
        return Convert.TryFromBase64String(str.Trim(), arrData, out int intLength) ? Encoding.UTF8.GetString(Xor(arrData.AsSpan(0, intLength).ToArray())) : str;
    }

    public static byte[] EncryptPostStringToArray(string str)
    {
        return Encoding.ASCII.GetBytes(EncryptString(str));
    }

    public static string DecryptPostString(string str)
    {
        return DecryptString(str);
    }

    /// <summary>
    /// The flag the list server knows the platform by: the running platform's.
    /// </summary>
    public static string GetPlatformFlag(string strPlatform)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return "android";
        }
        return Application.platform == RuntimePlatform.IPhonePlayer ? "ios" : "pc";
    }

    public static T CheckComponent<T>(GameObject obj) where T : Component
    {
        T com = obj.GetComponent<T>();
        return null == com ? obj.AddComponent<T>() : com;
    }
}
