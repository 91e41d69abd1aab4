namespace Soldevio.Core
{
    /// <summary>
    /// Background reading of configs; stopped when the game ends.
    /// </summary>
    public class NNhhUnSerialConfig : NNhhSingleton<NNhhUnSerialConfig>
    {
        public bool isStop;

        public void FFeeStopUnSerialize(bool isStop)
        {
            this.isStop = isStop;
        }
    }
}
