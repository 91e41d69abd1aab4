/// <summary>
/// Holds only a delegate type that takes a float offset.
/// </summary>
public class SceneScrollScript
{
    public delegate void OnMoved(float fltOffset);
}
