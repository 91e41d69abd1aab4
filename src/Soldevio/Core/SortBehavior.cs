/*
 * Keeps child renderers drawing just after an NGUI draw call. It does this by setting their shared
 * materials' renderQueue to that draw call's queue plus addNum. Adjust runs on enable and in every
 * LateUpdate. It picks the widget's draw call, or else the panel's last one, and writes only when
 * the target queue changed or isAlwayUpdate is set.
 */
using UnityEngine;



namespace Soldevio.Core
{
	public class SortBehavior : MonoBehaviour
	{
        /// <summary>
        /// Not serialized, so it stays 1 unless code changes it.
        /// </summary>
        [System.NonSerialized]
        public int addNum = 1;
        public UIWidget widget;
        public bool isAlwayUpdate = false;


        /// <summary>
        /// Filled once in Awake with inactive renderers included, so renderers added later are not
        /// adjusted.
        /// </summary>
        [System.NonSerialized]
        Renderer[] m_renderer;

        UIPanel mPanel;

        UIDrawCall m_drawCall;

        /// <summary>
        /// Panel that's managing this object.
        /// </summary>

        public UIPanel panel
        {
            // Uses the widget's panel, else the nearest UIPanel on this object or its ancestors.
            get
            {
                if (null == mPanel)
                {
                    if (widget)
                        mPanel = widget.panel;
                    if (null == mPanel)
                    {
                        mPanel = GetParentCom<UIPanel>(transform);
                    }
                }
                return mPanel;
            }
        }

        int m_lastRq = 0;

        public void Awake()
        { 
            m_renderer=GetComponentsInChildren<Renderer>(true);
        }

        public void OnEnable()
        {
            Adjust();

            // Once set true, it is never reset here, so every later LateUpdate rewrites the
            // queues.
            isAlwayUpdate = true;
            
        }

        public void OnDisable()
        {
             // Cleared so the next Adjust sees a change and writes again.
             m_lastRq = 0;
        }

        public void LateUpdate()
        {
           Adjust();
        }

        public void Adjust()
        {
            if (m_renderer != null)
            {
                m_drawCall = null;

                if (null == widget)
                {
                    widget = GetParentCom<UIWidget>(transform);
                }

                if (null != widget && null != widget.drawCall)
                {
                    m_drawCall = widget.drawCall;
                }
                else if (null != panel && 0 < panel.drawCalls.Count)
                {
                    // For example, if the last draw call has queue 3005 and addNum is 1, the
                    // renderers get 3006.
                    m_drawCall = panel.drawCalls[panel.drawCalls.Count-1];
                }

                if (null != m_drawCall)
                {
                    if (isAlwayUpdate || m_lastRq != m_drawCall.renderQueue + addNum)
                    {
                        m_lastRq= m_drawCall.renderQueue + addNum;
                        foreach(Renderer renderer in m_renderer)
                        {
                            if (null != renderer.sharedMaterial && renderer.sharedMaterial.renderQueue != m_lastRq)
                            {
                                // This changes sharedMaterial, so every object using that material
                                // gets the new queue.
                                renderer.sharedMaterial.renderQueue = m_lastRq;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks obj itself and then each parent in turn; it returns default(T) after passing the
        /// root.
        /// </summary>
        T GetParentCom<T>(Transform obj)
        {
            if (null == obj) return default(T);
            if (null!=obj.GetComponent<T>())
            {
                return obj.GetComponent<T>();
            }
            
           return GetParentCom<T>(obj.parent);
        }

		public static SortBehavior Get (GameObject go,GameObject parentObj)
		{
			SortBehavior com = go.GetComponent<SortBehavior>();
			if (com == null) com = go.AddComponent<SortBehavior>();

            if (null != parentObj.transform.parent)
            {
                // Takes the UIWidget from parentObj's parent rather than parentObj; if there is
                // none, widget is null and Adjust searches upward instead.
                com.widget = parentObj.transform.parent.GetComponent<UIWidget>();
            }
			return com;
		}
	}	
}
