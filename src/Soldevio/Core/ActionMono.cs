using UnityEngine;

namespace Soldevio.Core
{
    /// <summary>
    /// The game logic's behaviour on the start object.
    /// </summary>
    public class ActionMono : MonoBehaviour
    {
    }
}
