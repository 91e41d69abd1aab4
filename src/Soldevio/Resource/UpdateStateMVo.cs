namespace Soldevio.Resource
{
    /// <summary>
    /// The update's state and progress, shown by UpdateProcessView.
    /// </summary>
    public class UpdateStateMVo
    {
        public UpdateState m_updateState = UpdateState.Connecting;

        public long m_currentUncompressSize;
        public long m_totalUncompressSize;

        public int m_currentUpdateCount;
        public int m_totalUpdateCount;

        public long m_currentUpdateSize;
        public long m_totalUpdateSize;
    }
}
