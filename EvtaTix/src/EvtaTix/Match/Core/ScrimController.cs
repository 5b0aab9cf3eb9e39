using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// The scrim that blacks out the board while boards are set up.
    /// </summary>
    public class ScrimController : SingletonGameObject<ScrimController>
    {
        [SerializeField]
        private GameObject _scrim;

        public void DisableScrim(bool disable)
        {
            _scrim.SetActive(!disable);
        }
    }
}
