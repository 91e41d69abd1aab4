/// <summary>
/// The engine's clock as of the last frame, for code that runs off the main thread.
/// </summary>
public class TimeUtils
{
    public static float realtimeSinceStartup;
    public static float time;
}
