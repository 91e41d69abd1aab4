/*
 * Ties a UITexture to the name of the asset it shows, so that the asset can be unloaded through
 * IconModelPool. Get reuses or adds the component and first releases whatever it held before.
 * OnDestroy releases again unless the app is quitting.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Soldevio.Core
{
	public class AutoTexture :MonoBehaviour
	{
		string m_strName;
		
		UITexture m_tex;

		bool m_isDestroy = false;

		bool m_isReleaseRightNow = true;
		public string strName
		{
			get{ return m_strName; }
		}

		public bool isDestroy
		{
			get{ return m_isDestroy; }
		}
		
		public static AutoTexture Get( UITexture texture, string strName ,bool isReleaseRightNow=true)
		{
			AutoTexture result = texture.gameObject.GetComponent<AutoTexture>();
			if(result==null)
			{
				result = texture.gameObject.AddComponent<AutoTexture>();
			}
			
			result.ReleaseRes();
			
			result.m_isReleaseRightNow = isReleaseRightNow;
			
			result.m_tex = texture;
			
			result.m_strName = strName;
			
			return result;
		}
		
		public void OnDestroy()
		{
            if (!UnityUtils.bQuitApp)
            {
                ReleaseRes();
            }
           
			
	     	m_isDestroy = true;
			
			m_tex = null;
	    }
		
		public void ReleaseRes()
		{
			OnEnd();

			// Unloads only while a texture is still set and a name is known. The name is cleared
			// either way, so a second call does nothing.
			if( null != m_tex && null!=m_tex.mainTexture && !string.IsNullOrEmpty(m_strName) )
			{
				m_tex.material = null;
                m_tex.shader = null;
				m_tex.mainTexture = null;
				
				Singleton<IconModelPool>.Instance.UnloadAsset(m_strName);
				m_tex.MarkAsChanged ();
			}
			
			m_strName = null;
		}

		void OnEnd()
		{
		}
		
	}	
}
