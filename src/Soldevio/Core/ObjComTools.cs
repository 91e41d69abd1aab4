/*
 * Static helpers, mostly thin wrappers, callable from script code. They cover logging, MD5, ping
 * reporting, and long arithmetic and comparison done in C#. They also bind NGUI button and event
 * delegates, re-parent objects and set layers, find children, and get or add components by Type or
 * by a name looked up in UICommonTools.dicComponentType. RevertPosition resets a scroll view to
 * its pivot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Soldevio.Resource;

namespace Soldevio.Core
{
    public class ObjComTools
    {
        public static void PrintType(System.Object obj, params System.Object[] param)
        {
            // The header is logged at error level and each parameter at normal level with its
            // index.
            Debug.LogError("===" + obj);
            int i = 0;
            foreach (var pa in param)
            {
                Debug.Log(i + ":" + pa);
                i++;
            }
        }

        public static void PrintLog(string msg)
        {
            BuglyAgent.PrintLog(LogSeverity.LogError, msg);
        }

        public static string GetMD5(string str1)
        {
            return UpdateUtils.GetMD5(str1);
        }

        public static void UpdatePingValue(float fltDelayTime)
        {
            StaticInfoShow.AddPingValue(fltDelayTime);
        }
        public static long LongSub(long a, long b)
        {
            return a - b;
        }
        public static long LongAdd(long a, long b)
        {
            return a + b;
        }
        public static float LongDiv(long a, long b)
        {
            // The division is done in double, so 7/2 gives 3.5, and a zero b gives infinity or NaN
            // rather than an exception.
            return (float)((double)a / b);
        }
        public static float LongDivFloor(long a, long b)
        {
            // The result is floored, not truncated, so -7/2 gives -4.
            return (float)Math.Floor((double)a / b);
        }
        public static bool LongMax(long a, long b)
        {
            return a > b;
        }
        public static bool LongEquip(long a, long b)
        {
            return a == b;
        }
        public static bool LongNoMax(long a, long b)
        {
            return a <= b;
        }
        public static long LongMul(double flt, long lg)
        {
            // The product is truncated toward zero, so lg 10 with flt 0.25 gives 2 from 2.5.
            return (long)(lg * flt);
        }

        public static void OnIntoGame()
        {
            AppFacde.Instance.RetrieveProxy<LuaProxy>("Lua").OnIntoGame();
        }

        #region 函数绑定事件
        public static void AddButtonClick(GameObject obj, EventDelegate.Callback func, bool oneShot = false)
        {
            UIButton butCpm = UICommonTools.GetChild<UIButton>(obj);
            if (null != butCpm)
            {
                // The handler is added only when a UIButton is found; otherwise the call does
                // nothing.
                EventDelegate.Add(butCpm.onClick, new EventDelegate(func), oneShot);
            }
        }

        public static void AddButtonClick(UIButton obj, EventDelegate.Callback func, bool oneShot = false)
        {
            if (null != obj)
            {
                EventDelegate.Add(obj.onClick, new EventDelegate(func), oneShot);
            }
        }

        public static void SetEventDelegate(List<EventDelegate> list, EventDelegate.Callback func, bool isOneShot = true)
        {
            // A null func clears every delegate in the list, and a non-null one is added alongside
            // the existing ones.
            if (null == func)
            {
                list.Clear();
            }
            else
            {
                EventDelegate.Add(list, func, isOneShot);
            }
        }

        public static void SetGameObjectParent(GameObject obj, GameObject parent, bool bReset = true)
        {
            // Nothing happens when parent is null or already the parent, so scale and position
            // reset only on an actual change.
            if (null != parent && obj.transform.parent != parent.transform)
            {
                obj.transform.parent = parent.transform;
                UICommonTools.SetGameObjectLayer(obj, parent.layer);
                if (bReset)
                {
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = Vector3.zero;
                }
                // Each active UIRect in the moved hierarchy is told its parent changed, since
                // GetComponentsInChildren without an argument skips inactive objects.
                UIRect[] arrEntires = obj.GetComponentsInChildren<UIRect>();
                for (int i = 0, imax = arrEntires.Length; i < imax; ++i)
                {
                    arrEntires[i].ParentHasChanged();
                }
            }
        }

        public static void SetGameObjectLayer(GameObject go, int layer)
        {
            go.layer = layer;

            Transform t = go.transform;

            //遍历每个子节点，并在子节点也存在子子结点的情况下，递归调用该方法  
            for (int i = 0, imax = t.childCount; i < imax; ++i)
            {
                Transform child = t.GetChild(i);
                // The recursion is depth-first, covering every descendant at any depth.
                SetGameObjectLayer(child.gameObject, layer);
            }
        }
        #endregion

        #region 获取子节点
        public static GameObject GetChild(Transform tr, string path)
        {
            // The path is relative to tr and may use "/" separators; no match gives null.
            Transform trans = tr.Find(path);
            if (null == trans)
            {
                return null;
            }
            else
            {
                return trans.gameObject;
            }
        }

        public static GameObject GetChild(GameObject obj, string path)
        {
            Transform trans = obj.transform.Find(path);
            if (null == trans)
            {
                return null;
            }
            else
            {
                return trans.gameObject;
            }
        }
        #endregion

        #region 组件获取
        /// <summary>
        /// Only a null obj yields null; name must be a key of UICommonTools.dicComponentType.
        /// GetType below returns null for unknown names.
        /// </summary>
        public static Component AddComponent(GameObject obj, string name)
        {
            // An unknown name throws KeyNotFoundException from the dictionary indexer.
            return (null == obj) ? null : obj.AddComponent(UICommonTools.dicComponentType[name]);
        }

        public static Component AddComponent(GameObject obj, Type type)
        {
            return (null == obj) ? null : obj.AddComponent(type);
        }

        public static Component GetComponent(GameObject obj, string name)
        {
            // As with AddComponent, an unknown name throws.
            return (null == obj) ? null : obj.GetComponent(UICommonTools.dicComponentType[name]);
        }

        public static Component GetComponent(GameObject obj, Type type)
        {
            return (null == obj) ? null : obj.GetComponent(type);
        }

        public static Component TryGetComponent(GameObject obj, string name)
        {
            return UICommonTools.TryGetComponent(obj, name);
        }

        public static Component TryGetComponent(GameObject obj, Type type)
        {
            return UICommonTools.TryGetComponent(obj, type);
        }

        /// <summary>
        /// When UICommonTools.GetChild yields null, the result is null through GetComponent's
        /// null check.
        /// </summary>
        public static Component GetChildComponent(GameObject obj, string path, string name)
        {
            return GetComponent(UICommonTools.GetChild(obj, path), name);
        }

        public static Component GetChildComponent(GameObject obj, string path, Type type)
        {
            return GetComponent(UICommonTools.GetChild(obj, path), type);
        }
        #endregion
        
        /// <summary>
        /// 滚动条回归
        /// </summary>
        public static void RevertPosition(UIScrollView scroll)
        {
            if (NGUITools.GetActive(scroll))
            {
                // Bounds are recomputed first so the drag amount applies to the current content.
                scroll.InvalidateBounds();

                // 根据不懂块类型得到偏移量
                Vector2 pivotOffset = NGUIMath.GetPivotOffset(scroll.contentPivot);
                // 根据对应偏移量进行位置的设置
                scroll.SetDragAmount(pivotOffset.x, pivotOffset.y, false);
                // The first call positions the content without touching scrollbars, and this
                // repeat also updates them.
                scroll.SetDragAmount(pivotOffset.x, pivotOffset.y, true);
            }
        }

        public static Type GetType(string name)
        {
            // The key is checked first, so unknown names give null instead of throwing as the
            // indexer would.
            if (UICommonTools.dicComponentType.ContainsKey(name))
            {
                return UICommonTools.dicComponentType[name];
            }

            return null;
        }
    }
}
