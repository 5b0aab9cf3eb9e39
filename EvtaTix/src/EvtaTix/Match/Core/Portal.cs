using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// The shown end of a portal; the board moves the pieces through it.
    /// </summary>
    public class Portal : MonoBehaviour
    {
    }
}
