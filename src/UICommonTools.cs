/*
 * Static helpers for views. The child lookups return null or default when the object or the child
 * is missing. The component lookups add the component when it is absent, by type or by a short
 * type name resolved through the table of known types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Soldevio.Core;
using Soldevio.Resource;

/// <summary>
/// Child and component lookups for views; component names resolve through dicComponentType.
/// </summary>
public static class UICommonTools
{
    /// <summary>
    /// Keys are Type.Name without the namespace, so two listed types sharing a name would make
    /// ToDictionary throw when the class is first used.
    /// </summary>
    public static Dictionary<string, Type> dicComponentType = new Type[]
    {
        typeof(Transform), typeof(Camera), typeof(Renderer), typeof(ParticleSystem), typeof(AudioSource), typeof(UnityEngine.UI.Text),
        typeof(UIPanel), typeof(UIRoot), typeof(UIWidget), typeof(UITexture), typeof(UISprite), typeof(UILabel), typeof(UIButton),
        typeof(UIEventListener), typeof(UIScrollView), typeof(UIDrawCall), typeof(UniWebView),
        typeof(AutoTexture), typeof(SortBehavior), typeof(ParticleClip), typeof(ActiveEventListener),
        typeof(GameModelItem), typeof(LiveAndDontDestroy), typeof(StaticInfoShow), typeof(SeriaWordMono),
        typeof(TopSceneManager), typeof(LocalHTMLSceneManager), typeof(UpdateProcessView), typeof(ChoiceAppInfoView),
    }.ToDictionary(t => t.Name);

    public static GameObject GetChild(GameObject obj, string path)
    {
        return null == obj ? null : ObjComTools.GetChild(obj, path);
    }

    public static T GetChild<T>(GameObject obj, string path)
    {
        GameObject child = GetChild(obj, path);
        // A missing child gives default(T); a found child without a T gives what GetComponent
        // returns for it.
        return null == child ? default(T) : child.GetComponent<T>();
    }

    /// <summary>The first T on obj or under it, inactive children included.</summary>
    public static T GetChild<T>(GameObject obj)
    {
        return obj.GetComponentsInChildren<T>(true).FirstOrDefault();
    }

    /// <summary>Replaces what the list holds with call.</summary>
    public static void SetEventDel(List<EventDelegate> list, EventDelegate.Callback call, bool isOneShot)
    {
        // Clearing first drops every earlier delegate, so afterwards the list calls only call.
        list.Clear();
        EventDelegate.Add(list, call, isOneShot);
    }

    public static T TryGetComponent<T>(GameObject obj) where T : Component
    {
        return (T)TryGetComponent(obj, typeof(T));
    }

    public static Component TryGetComponent(GameObject obj, string name)
    {
        // A name not in dicComponentType throws KeyNotFoundException rather than returning null.
        return TryGetComponent(obj, dicComponentType[name]);
    }

    public static Component TryGetComponent(GameObject obj, Type type)
    {
        if (null == obj)
        {
            return null;
        }
        Component com = obj.GetComponent(type);
        // A component already present is returned, so repeated calls add nothing.
        return null == com ? obj.AddComponent(type) : com;
    }

    public static void SetGameObjectLayer(GameObject go, int layer)
    {
        ObjComTools.SetGameObjectLayer(go, layer);
    }
}
