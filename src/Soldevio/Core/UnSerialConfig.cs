namespace Soldevio.Core
{
    /// <summary>
    /// Background reading of configs; stopped when the game ends.
    /// </summary>
    public class UnSerialConfig : Singleton<UnSerialConfig>
    {
        public bool isStop;

        public void StopUnSerialize(bool isStop)
        {
            this.isStop = isStop;
        }
    }
}
