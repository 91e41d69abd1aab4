/*
 * Declares two delegate types that take a GameObject, one of them also a bool.
 */
using UnityEngine;

public class ScrollPageEvent
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
}
