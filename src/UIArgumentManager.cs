/// <summary>
/// UI arguments; fltScreenScale is the UI's screen scale.
/// </summary>
public class UIArgumentManager
{
    public static float fltScreenScale = 1f;
}
