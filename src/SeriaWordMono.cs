/*
 * A component whose only content is a serialized public string array.
 */
using UnityEngine;

public class SeriaWordMono : MonoBehaviour {

    public string[] serialData;
}
