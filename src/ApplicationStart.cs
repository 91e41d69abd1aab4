/*
 * Boots the game. Awake wires up the crash reporter and the core components, and Start either
 * shows a debug chooser or goes straight to the startup coroutine. That coroutine waits for a
 * network connection, then posts version and channel data to the server list endpoint until a
 * reply arrives, stores the decrypted reply, and runs the update manager. When the update manager
 * reports completion, a GameState object is ensured and all modules start. Each frame, Update
 * feeds the sound manager and mirrors clock values, while FixedUpdate drives the network layer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using LitJson;
using Soldevio.Resource;
using Soldevio.Core;

public class ApplicationStart : MonoBehaviour 
{
	public static bool isDebugApp = false;
	
    public bool isDebugLoad = true;

	/// <summary>
	/// Every Update sets this and the first FixedUpdate after it clears it, so the network layer
	/// runs at most once per rendered frame. If a frame has three fixed steps, only the first one
	/// updates it, and a frame with no fixed step skips it.
	/// </summary>
	bool m_hasUpdate = true;

    void Awake()
    {
        BuglyInit.appId = AppDefConfig.Instance.buglyAndrod;

        BuglyAgent.PrintLog(LogSeverity.LogError, "------Awake-----ip:{0}", Network.player.ipAddress);

        //游戏过程中，有一部分的gameobjcet是dontdestroy的,不需要销毁，在整个游戏生命周期过程中
        this.gameObject.AddComponent<LiveAndDontDestroy>();

        //游戏逻辑处理mono(走碰撞的普通对象（非动画UI）)
        this.gameObject.AddComponent<ActionMono>();

        this.gameObject.AddComponent<BuglyInit>();

        UpdateParmsData.InitAppInfo();
    }

    void Start() 
	{   
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            Screen.fullScreen = true;
        }
        ResourceManager.isDebug = isDebugLoad;

        // Keeps the screen on during downloads.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        if (isDebugApp)
        {
            ChoiceAppInfoView.Init(OnStartUpdate,this);
        }
        else
        {
            OnStartUpdate();
        }
    }

    void OnStartUpdate()
    {
        StartCoroutine(OnStartGameLogic());
    }
    
    IEnumerator OnStartGameLogic() 
	{
        yield return StartCoroutine(RequestHttpInfo());

        // This starts only once RequestHttpInfo has finished, so the reply stored in
        // ResourcePath.strRequestListInfo is already set when loading begins.
        yield return StartCoroutine(UpdateManager.Instance.Load(OnUpdateFinish));
    }

    void OnUpdateFinish()
    {
        BuglyAgent.PrintLog(LogSeverity.LogError, "------StartGame-------");

        InitComponent();

        //启动所有模块
        ModulesLoader.Instance.InitModules();
    }

    void OnDestroy()
    {
		UnSerialConfig.Instance.StopUnSerialize(true);
        ModulesLoader.Instance.DestroyModels();

        GameNetWork.Instance.Clear();
    }

    void OnApplicationQuit() 
    {
        UnityUtils.bQuitApp = true;

		UnSerialConfig.Instance.StopUnSerialize(true);
        ModulesLoader.Instance.DestroyModels();

        GameNetWork.Instance.Clear();
    }

    void Update()
    {
        float delayTime = Time.time;
        float smoothDeltaTime = Time.smoothDeltaTime;

        SoundManager.Instance.Update(delayTime, smoothDeltaTime);

        m_hasUpdate = true;

        TimeUtils.realtimeSinceStartup = Time.realtimeSinceStartup;
        TimeUtils.time = Time.time;
    }

    void FixedUpdate()
    {
		if (m_hasUpdate) {
			m_hasUpdate = false;
			
			float delayTime = Time.fixedTime;
			float fixDeltaTime = Time.fixedDeltaTime;
			
			//执行network    
			GameNetWork.Instance.Update(delayTime, fixDeltaTime);	
		}
    }

    void InitComponent()
    {
        GameObject goParent = GameObject.Find("GameState");
		if (null == goParent) {
			goParent = new GameObject();
			goParent.name = "GameState";
		}
    }

    IEnumerator RequestHttpInfo()
    {
        WaitForUpdateView waritforUpdateView = new WaitForUpdateView();

        // Polls once a second and never gives up, so startup waits for as long as the device has
        // no connection.
        while (true)
        {
            if (Application.internetReachability==NetworkReachability.NotReachable)
            {
                Debug.Log("---network is disconnect---");
                yield return new WaitForSeconds(1f);
            }
            else
                break;
        }
        
		WWW wVer = new WWW(ResourcePath.GetStreamWwwPath("version.txt"));
		yield return wVer;
		string strStreamVersion = string.Empty;
		// A missing or unreadable version.txt is logged but does not stop startup; the request is
		// then sent with an empty version string.
		if (!string.IsNullOrEmpty (wVer.error)) {
			Debug.LogError ("load stream version.txt fail:" + wVer.error);
		} else {
			strStreamVersion = wVer.text;
		}
		wVer.Dispose ();
		
		// The order of entries forms the request payload: platform flag, bundled version, channel
		// id, game id, game channel id.
		string[] arrData =    
			new string[]{
			UnityUtils.GetPlatformFlag(null),
			strStreamVersion,
			UpdateParmsData.strChanneld,
			UpdateParmsData.strGameId,
			UpdateParmsData.strGameChanneld,
		};

		string strData = JsonMapper.ToJson(arrData);

		// Retries every second until a request returns without error; each attempt's WWW is
		// disposed before the wait or the exit.
		while (true)
        {
			WWW w = new WWW(ResourcePath.strRequestHttp, UnityUtils.EncryptPostStringToArray(strData));
			yield return w;
			if (w.error != null) {
				Debug.Log("RequestHttpInfo fail:" + w.error);
				
				w.Dispose();
				
				yield return new WaitForSeconds(1f);
                
			}else{
				string strText = UnityUtils.DecryptPostString(w.text);
				
				Debug.Log(ResourcePath.strRequestHttp + "==" + strData + "===" + strText);
				
				ResourcePath.strRequestListInfo = strText;
				
				w.Dispose();
				
                break;
			}	
		}


        yield return waritforUpdateView;
    }
	
}
