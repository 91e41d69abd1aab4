using UnityEngine;

public class NxScrollPageEvent
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
}
