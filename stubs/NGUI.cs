// Stand-in for the NGUI user-interface library (global namespace): event delegate lists, buttons,
// listeners, labels, sprites, textures, panels, roots and draw calls keeping the values the game
// sets; the types that only hold delegates are plain declarations.
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    readonly Callback m_callback;
    public bool oneShot;

    public EventDelegate(Callback call) { m_callback = call; }

    public void Execute() { if (m_callback != null) m_callback(); }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot = false)
    {
        return Add(list, new EventDelegate(callback), oneShot);
    }

    public static EventDelegate Add(List<EventDelegate> list, EventDelegate ev, bool oneShot = false)
    {
        foreach (EventDelegate d in list) if (d.m_callback == ev.m_callback) return d;
        ev.oneShot = oneShot;
        list.Add(ev);
        return ev;
    }

    /// <summary>Calls every delegate of the list; one-shot ones are removed after their call.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToArray())
        {
            if (d.oneShot) list.Remove(d);
            d.Execute();
        }
    }
}

public class UIRect : MonoBehaviour
{
    public void ParentHasChanged() { }
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
    public delegate void OnDimensionsChanged();
    public delegate void OnPostFillCallback(UIWidget widget, int bufferOffset);
    public delegate bool HitCheck(Vector3 worldPos);

    UIPanel m_panel;
    public UIDrawCall drawCall;

    public UIPanel panel
    {
        get
        {
            if (m_panel == null) m_panel = GetComponentInParent<UIPanel>();
            return m_panel;
        }
    }
}

public class UIPanel : UIRect
{
    public delegate void OnGeometryUpdated();
    public delegate void OnClippingMoved(UIPanel panel);
    public delegate Material OnCreateMaterial(UIWidget widget, Material mat);

    public OnClippingMoved onClipMove;
    public List<UIDrawCall> drawCalls = new List<UIDrawCall>();
    Vector4 m_clip;

    /// <summary>The clip region as centre x, y and size; moving it tells onClipMove.</summary>
    public Vector4 finalClipRegion
    {
        get { return m_clip; }
        // This region can be set here, and every set calls onClipMove; in NGUI it is read-only,
        // computed from the base clip region and clip offset.
        set
        {
            m_clip = value;
            if (onClipMove != null) onClipMove(this);
        }
    }

    public UIRoot root { get { return GetComponentInParent<UIRoot>(); } }
}

public class UIRoot : MonoBehaviour
{
    public bool fitWidth;
    public int manualHeight = 720;
}

public class UIDrawCall : MonoBehaviour
{
    public delegate void OnRenderCallback(Material mat);
    public delegate void OnCreateDrawCall(UIDrawCall dc);

    public int renderQueue;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
    public Material material;
    public Shader shader;

    /// <summary>
    /// Both are empty here, while NGUI's MarkAsChanged flags the widget for a geometry rebuild and
    /// MakePixelPerfect resizes it to its texture's pixel size.
    /// </summary>
    public void MarkAsChanged() { }
    public void MakePixelPerfect() { }
}

public class UISprite : UIWidget
{
    public float fillAmount = 1f;
}

public class UILabel : UIWidget
{
    public delegate string ModifierFunc(string s);

    string m_text;

    /// <summary>A new text is logged, as a player would see it.</summary>
    public string text
    {
        get { return m_text; }
        set
        {
            // The log line comes from this stub only; NGUI's label setter instead marks the label
            // for a text rebuild and writes nothing to the log.
            if (value != m_text) Debug.Log("[UILabel " + name + "] " + value);
            m_text = value;
        }
    }
}

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    /// <summary>
    /// Runs the list on every click, while NGUI's UIButton first checks that the button is enabled.
    /// </summary>
    void OnClick() { EventDelegate.Execute(onClick); }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void FloatDelegate(GameObject go, float delta);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);
    public delegate void ObjectDelegate(GameObject go, GameObject obj);
    public delegate void KeyCodeDelegate(GameObject go, int key);

    public VoidDelegate onClick;

    void OnClick() { if (onClick != null) onClick(gameObject); }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        return listener == null ? go.AddComponent<UIEventListener>() : listener;
    }
}

public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();

    public UIWidget.Pivot contentPivot;
    public Vector2 dragAmount;

    public void InvalidateBounds() { }

    /// <summary>
    /// Only stores x and y and ignores updateScrollbars, while NGUI moves the content to that drag
    /// position and can update the scroll bars.
    /// </summary>
    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        dragAmount = new Vector2(x, y);
    }
}

public static class NGUIMath
{
    /// <summary>x: 0 left, 0.5 centre, 1 right; y: 0 bottom, 0.5 centre, 1 top.</summary>
    public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
    {
        int i = (int)pv;
        return new Vector2(i % 3 * 0.5f, 1f - i / 3 * 0.5f);
    }
}

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = UnityEngine.Object.Instantiate(prefab);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
            go.layer = parent.layer;
        }
        // Rotation is not reset here, while NGUI also sets the child's local rotation to identity.
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        return go;
    }

    public static void Destroy(UnityEngine.Object obj) { UnityEngine.Object.Destroy(obj); }

    public static bool GetActive(Behaviour mb) { return mb != null && mb.enabled && mb.gameObject.activeInHierarchy; }
}

public class UICamera
{
    public delegate bool GetKeyStateFunc(int key);
    public delegate float GetAxisFunc(string name);
    public delegate bool GetAnyKeyFunc();
    public delegate object GetMouseDelegate(int button);
    public delegate object GetTouchDelegate(int id, bool createIfMissing);
    public delegate void RemoveTouchDelegate(int id);
    public delegate void OnScreenResize();
    public delegate void OnCustomInput();
    public delegate void OnSchemeChange();
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void FloatDelegate(GameObject go, float delta);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);
    public delegate void ObjectDelegate(GameObject go, GameObject obj);
    public delegate void KeyCodeDelegate(GameObject go, int key);
    public delegate void MoveDelegate(Vector2 delta);
    public delegate int GetTouchCountCallback();
    public delegate object GetTouchCallback(int index);

    /// <summary>Sends an input event (such as "OnClick") to the components of go.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null) go.SendMessage(funcName, obj);
    }
}

public class UIPopupList { public delegate void LegacyEvent(string val); }
public class UIProgressBar { public delegate void OnDragFinished(); }
public class UIGrid { public delegate void OnReposition(); }
public class UITable { public delegate void OnReposition(); }
public class UIInput { public delegate char OnValidate(string text, int charIndex, char addedChar); }
public class SpringPanel { public delegate void OnFinished(); }
public class UICenterOnChild { public delegate void OnCenterCallback(GameObject centeredObject); }
public class UIWrapContent { public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex); }
public class UIToggle { public delegate bool Validate(bool choice); }
public static class Localization
{
    public delegate byte[] LoadFunction(string path);
    public delegate void OnLocalizeNotification();
}
