namespace Soldevio.Core
{
    /// <summary>
    /// The game's network, stepped once per rendered frame.
    /// </summary>
    public class GameNetWork : Singleton<GameNetWork>
    {
        public float fltLastTime;

        public void Update(float delayTime, float fixDeltaTime)
        {
            fltLastTime = delayTime;
        }

        public void Clear()
        {
            fltLastTime = 0;
        }
    }
}
