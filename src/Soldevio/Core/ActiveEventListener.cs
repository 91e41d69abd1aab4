/*
 * Forwards a GameObject's Awake, enable, disable and destroy events to delegates that callers set,
 * with one listener per object through Get. While onAwake or onActiveSelf runs, the static current
 * points at the listener that fired and is reset to null afterwards. onDestroy does not set it.
 */
using UnityEngine;

using System;

namespace Soldevio.Core
{
	public class ActiveEventListener : MonoBehaviour
	{
		// Delegate type declarations 
		public delegate void VoidDelegate ();
		public delegate void BoolDelegate (bool state);
		
		/// <summary>
		/// Reference to the modifiable event.
		/// </summary>
		public static ActiveEventListener current;
		
		// Event type used to transfer Game Events
		public VoidDelegate onAwake;
		public BoolDelegate onActiveSelf;
		public VoidDelegate onDestroy;

		GameObject m_obj;
		bool m_isEnd;
		int m_intTest = 1;

		static public ActiveEventListener Get (GameObject go)
		{
            ActiveEventListener listener = go.GetComponent<ActiveEventListener>();
            if (listener == null) listener = go.AddComponent<ActiveEventListener>();
			return listener;
		}

		public void Awake ()
		{
			m_intTest = 2;
			
			// On an active object, Awake runs inside AddComponent, before Get returns, so an
			// onAwake assigned after Get misses that Awake.
			if (onAwake != null)
			{
				current = this;
				onAwake();
				current = null;
			}
		}

		
		public void OnEnable ()
		{
			if (onActiveSelf != null && !UnityUtils.bQuitApp ) {
				current = this;
				onActiveSelf(true);
				current = null;
			}
		}

		public void OnDisable ()
		{
			if (onActiveSelf != null && !UnityUtils.bQuitApp) {
				current = this;
				onActiveSelf(false);
				current = null;
			}
		}		
		
		public void OnDestroy ()
		{
			if (onDestroy != null && !UnityUtils.bQuitApp ) {
				onDestroy();
			}
		}
	}		
}
