/*
 * Callback receiving a loaded Unity object and the caller's own parameter.
 */
namespace Soldevio.Resource
{
    public delegate void ResourceCallback(UnityEngine.Object obj, object parms);
}
