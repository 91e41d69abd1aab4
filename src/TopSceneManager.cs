/*
 * Counts down once a second on a label, then activates the web view object and stops repeating.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopSceneManager : MonoBehaviour {
	public GameObject webview;
	public Text countDownText;

	int countDown = 10;

	// Use this for initialization
	void Start () {
		InvokeRepeating ("Show", 1f, 1f);
	}

	void Show(){
		countDown--;
		countDownText.text = "Show web view in " + countDown + "s";
		// Starting from 10, the tenth tick reaches zero, about ten seconds after Start.
		if (countDown == 0) {
			webview.SetActive (true);
			CancelInvoke ();
		}
	}
}
