/*
 * Declares callback types for socket messages, HTTP results and loaded textures.
 */
using UnityEngine;

namespace Soldevio.Core
{
    public delegate void OnLuaSocketMessage(int intCmd, byte[] arrData);

    public delegate void HttpCallback(string strText, string strError);

    public delegate void TextureLoadedCall(Texture tex);
}
