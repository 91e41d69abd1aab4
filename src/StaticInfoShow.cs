/*
 * A debug overlay on the bottom of the screen. Update and FixedUpdate each count their calls and,
 * once their interval of real time has passed, turn the count into a rate. The static AddPingValue
 * keeps a moving average of recent ping samples. OnGUI colors each figure by a threshold and draws
 * it, with the resource version and the counters of SilentDownManager.Instance. The GUIStyles and
 * ping data are static, so every instance and any caller of AddPingValue share them.
 */
using UnityEngine;
using System.Collections.Generic;
using Soldevio.Resource;

public class StaticInfoShow : MonoBehaviour {

    static GUIStyle pingStyle = new GUIStyle();
    static float m_perPingValue = 0f;


    public double renderInterval = 0.5;
    public double logicInterval = 0.5;

    private int m_intInterval = 0;

    //渲染fps值
    private double renderLastInterval;
    int renderFrames = 0;
    double renderfps = 0;

    //逻辑fps值
    private double logicLastInterval;
    int logicFrames = 0;
    double logicfps = 0;

    static List<float> m_listPingValue = new List<float>();
    /// <summary>
    /// Keeps at most five samples: adding a sixth drops the oldest before the average is taken.
    /// Five samples of 0.1 to 0.5 average 0.3; adding 0.6 drops 0.1 and gives 0.4. The color
    /// follows the newest sample, not the average, and turns red above 0.5.
    /// </summary>
    public static void AddPingValue(float value)
    {
        if (4 < m_listPingValue.Count)
        {
            m_listPingValue.RemoveAt(0);
            
        }
        m_listPingValue.Add(value);

        float perValue = 0f;
        for (int i = 0; i < m_listPingValue.Count;i++)
        {
            perValue += m_listPingValue[i];
        }

        m_perPingValue = perValue / m_listPingValue.Count;
        if (0.5f < value)
        {
            pingStyle.fontSize = 20;
            pingStyle.normal.textColor = Color.red;
        }
        else
        {
            pingStyle.fontSize = 20;
            pingStyle.normal.textColor = Color.green;
        }
    }

    static GUIStyle renderFpsStyle = new GUIStyle();
    static GUIStyle logicFpsStyle = new GUIStyle();

    public void Start()
    {
        pingStyle.fontSize = 20;
        pingStyle.normal.textColor = Color.green;

        renderFpsStyle.fontSize = 20;

        logicFpsStyle.fontSize = 20;
    }

    public void Update()
    {
        ////渲染////
        renderFrames++;
        float renderTime = Time.realtimeSinceStartup;
        // renderLastInterval starts at 0, so the first rate covers every frame since startup.
        // Later, 31 frames counted over 0.52 s give about 60.
        if (renderTime > renderLastInterval + renderInterval)
        {
            renderfps = renderFrames / (renderTime - renderLastInterval);
            renderFrames = 0;
            renderLastInterval = renderTime;
        }
    }

    public void FixedUpdate()
    {
        ////逻辑////
        logicFrames++;
        float logicTime = Time.realtimeSinceStartup;
        // FixedUpdate runs once per fixed time step, so this counts steps per second of real time,
        // not rendered frames.
        if (logicTime > logicLastInterval + logicInterval)
        {
            logicfps = logicFrames / (logicTime - logicLastInterval);
            logicFrames = 0;
            logicLastInterval = logicTime;
        }
    }
   
    public void OnGUI()
    {
        if (renderfps > 10)
        {
            renderFpsStyle.normal.textColor = Color.green;
        }
        else
        {
            renderFpsStyle.normal.textColor = Color.red;
        }

        if (logicfps > 5)
        {
            logicFpsStyle.normal.textColor = Color.green;
        }
        else
        {
            logicFpsStyle.normal.textColor = Color.red;
        }
        
        GUI.Label(new Rect(175, Screen.height - 30, 100, Screen.height), "rps:" + renderfps.ToString("0"), renderFpsStyle);
        GUI.Label(new Rect(115, Screen.height - 30, 100, Screen.height), "lps:" + logicfps.ToString("0"), logicFpsStyle);

        GUI.Label(new Rect(10, Screen.height - 30, 100, Screen.height), "ping:" + m_perPingValue.ToString("0.000"), pingStyle);

        // The version and download labels reuse logicFpsStyle, so they take the logic rate's green
        // or red.
        GUI.Label(new Rect(240, Screen.height - 30, 100, Screen.height), "resV:" + Soldevio.Resource.UpdateParmsData.version, logicFpsStyle);

        GUI.Label(new Rect(10, Screen.height - 90, 100, Screen.height), string.Format("down:{0}/{1}",Soldevio.Resource.SilentDownManager.Instance.intCurNum,SilentDownManager.Instance.intTotalNum), logicFpsStyle);
    }
}
