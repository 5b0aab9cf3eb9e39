using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// TouchPoint and TouchState describe one touch; TouchCount is the total touching.
    /// </summary>
    public class TouchEvent : GameEvent
    {
        public Vector3 TouchPoint { get; set; }

        public TouchPhase TouchState { get; set; }

        /// <summary>
        /// The number of touches currently interacting with the device.
        /// </summary>
        public int TouchCount { get; set; }
    }
}
