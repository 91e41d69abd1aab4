/*
 * Shows a startup panel where the user toggles network, SDK, update and test options before the
 * update flow goes on. Init loads three asset bundles one after another from streaming files, and
 * each finished load re-enters OnLoadEnd. The first GameObject in the third bundle is placed under
 * the 2D UI root, and this component is added to it. Awake restores the toggles from PlayerPrefs.
 * The go button saves them, tears down the view and bundles, copies the choices into
 * UpdateParmsData and fires the stored callback once.
 */
using UnityEngine;
using System;
using System.Collections;
using Soldevio;
using Soldevio.Core;

namespace Soldevio.Resource
{
	public class ChoiceAppInfoView : MonoBehaviour 
	{
		public static void Init(Action call , MonoBehaviour mono)
		{
			m_mono = mono;
			m_onChoice = call;
			// A live instance is only reactivated, but the stored callback is still replaced, so
			// the latest caller is the one notified.
			if (null == m_instance)
			{
				mono.StartCoroutine(LoadAb("font/fontsimhei", OnLoadEnd));
			}
			else
			{
				m_instance.gameObject.SetActive(true);
			}
		}

		private static void OnLoadEnd(AssetBundle ab)
		{
			// m_intStep counts finished loads in order: font, then atlas, then the UI prefab.
			// OnGoClick resets it to 0 so a later Init starts the chain over.
			m_intStep++;
			if (m_intStep == 1)
			{
				m_fontLoader = ab;
				m_mono.StartCoroutine(LoadAb("uiatlasb/atlaslogin", OnLoadEnd));
			}
			else if (m_intStep == 2)
			{
				m_atlasLoader = ab;
				m_mono.StartCoroutine(LoadAb("uipb/update", OnLoadEnd));
			}
			else if (m_intStep == 3)
			{
				// After the last bundle no more coroutines are started, so the host reference is
				// dropped here and set again by the next Init.
				m_mono = null;
				m_uiLoader = ab;
				GameObject go = ab.LoadAllAssets<GameObject>()[0];
				GameObject child = NGUITools.AddChild(Singleton<LayerManager>.Instance.UIRoot2D, go);
				m_instance = child.AddComponent<ChoiceAppInfoView>();
			}
		}

		private static IEnumerator LoadAb(string file, Action<AssetBundle> onEnd)
		{
			string path = ResourcePath.GetStreamFilePath(file);
			AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(path);
			yield return request;
			if (null != onEnd)
			{
				onEnd(request.assetBundle);
			}
		}

		private static Action m_onChoice;
		private static int m_intStep = 0;
		private static MonoBehaviour m_mono;
		private static ChoiceAppInfoView m_instance;
		private static AssetBundle m_fontLoader;
		private static AssetBundle m_atlasLoader;
		private static AssetBundle m_uiLoader;

		private GameObject m_objWanFlag;
		private GameObject m_objSdkFlag;
		private GameObject m_objUpdateFlag;
		private GameObject m_objTestFlag;
		private GameObject m_objTest;


		private bool m_isWan;
		private bool m_isSdk;
		private bool m_isUpdate;
		private bool m_isTest;

		void Awake()
		{
			// When no preference is stored, the update option defaults to on and the others
			// default to off.
			m_isWan = 1 == PlayerPrefs.GetInt("appInfo_wan", 0);
			m_isSdk = 1 == PlayerPrefs.GetInt("appInfo_sdk", 0);
			m_isUpdate = 1 == PlayerPrefs.GetInt("appInfo_update", 1);
			m_isTest = 1 == PlayerPrefs.GetInt("appInfo_test", 0);

			m_objWanFlag = UICommonTools.GetChild(gameObject, "wan/flag");
			m_objSdkFlag = UICommonTools.GetChild(gameObject, "sdk/flag");
			m_objUpdateFlag = UICommonTools.GetChild(gameObject, "update/flag");
			m_objTestFlag = UICommonTools.GetChild(gameObject, "test/flag");
			m_objTest = UICommonTools.GetChild(gameObject, "test");

			UIEventListener.Get(UICommonTools.GetChild(gameObject, "wan")).onClick = OnWanClick;
			UIEventListener.Get(UICommonTools.GetChild(gameObject, "sdk")).onClick = OnSdkClick;
			UIEventListener.Get(UICommonTools.GetChild(gameObject, "update")).onClick = OnUpdateClick;
			UIEventListener.Get(UICommonTools.GetChild(gameObject, "test")).onClick = OnTestClick;
			UIEventListener.Get(UICommonTools.GetChild(gameObject, "btn")).onClick = OnGoClick;
			
			SetView();
		}

		private void OnWanClick(GameObject obj)
		{
			m_isWan = !m_isWan;
			SetView();
		}

		private void OnSdkClick(GameObject obj)
		{
			m_isSdk = !m_isSdk;
			SetView();
		}

		private void OnUpdateClick(GameObject obj)
		{
			m_isUpdate = !m_isUpdate;
			SetView();
		}

		private void OnTestClick(GameObject obj)
		{
			m_isTest = !m_isTest;
			SetView();
		}

		private void OnGoClick(GameObject obj)
		{
			PlayerPrefs.SetInt("appInfo_wan", m_isWan ? 1 : 0);
			PlayerPrefs.SetInt("appInfo_sdk", m_isSdk ? 1 : 0);
			PlayerPrefs.SetInt("appInfo_update", m_isUpdate ? 1 : 0);
			PlayerPrefs.SetInt("appInfo_test", m_isTest ? 1 : 0);
			PlayerPrefs.Save();
			
			Destroy(gameObject);
			// Unloading with true also unloads the objects that were loaded from each bundle, so
			// the view is destroyed first.
			m_fontLoader.Unload(true);
			m_fontLoader = null;
			m_atlasLoader.Unload(true);
			m_atlasLoader = null;
			m_uiLoader.Unload(true);
			m_uiLoader = null;
			m_instance = null;
			m_mono = null;
			m_intStep = 0;
			
			UpdateParmsData.isUpdate = m_isUpdate;
			UpdateParmsData.isUseSDK = m_isSdk;
			UpdateParmsData.SetNetworkType(m_isWan ? "wan" : "lan");
			// The FTP release is chosen only when both test and wan are on. For example, test on
			// with wan off still gives release_cdn.
			UpdateParmsData.SetVersionType(m_isTest && m_isWan ? "release_ftp" : "release_cdn");

			if (null != m_onChoice)
			{
				m_onChoice();
				m_onChoice = null;
			}
		}

		private void SetView()
		{
			m_objWanFlag.SetActive(m_isWan);
			m_objSdkFlag.SetActive(m_isSdk);
			m_objUpdateFlag.SetActive(m_isUpdate);
			m_objTestFlag.SetActive(m_isTest);
			// The test row is visible only in wan mode, though its flag keeps its own value while
			// hidden.
			m_objTest.SetActive(m_isWan);
		}
	}
}
