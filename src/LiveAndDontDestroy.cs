/*
 * On Awake, a behaviour sets its three flags to true, empties both strings and marks its
 * GameObject to survive scene loads.
 */
using UnityEngine;

public class LiveAndDontDestroy : MonoBehaviour
{
    public bool isDestroy;
    public bool isDestroy2;
    public bool isDestroy3;

    public string strGo = "1";
    public string strGo2 = "2";


    public void Awake()
    {
        isDestroy = true;
        isDestroy2 = true;
        isDestroy3 = true;
        strGo = string.Empty;
        strGo2 = string.Empty;      
        GameObject.DontDestroyOnLoad(this.gameObject);

        AddMyInfo();
    }

    public void AddMyInfo()
    {
    }
}
