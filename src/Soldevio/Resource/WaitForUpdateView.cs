using UnityEngine;

namespace Soldevio.Resource
{
    /// <summary>
    /// Opens the update view on the update manager's state; done once the view is up.
    /// </summary>
    public class WaitForUpdateView : CustomYieldInstruction
    {
        private bool m_isDone;

        public WaitForUpdateView()
        {
            UpdateProcessView.Init(UpdateManager.Instance.updateStateMvo, () => m_isDone = true);
        }

        public override bool keepWaiting
        {
            get { return !m_isDone; }
        }
    }
}
