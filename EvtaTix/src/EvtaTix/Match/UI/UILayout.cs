using UnityEngine;

namespace EvtaTix.Match.UI
{
    /// <summary>
    /// One part of the board HUD laid out for both screen orientations: it shows the portrait
    /// layout in portrait and the landscape layout in landscape.
    /// </summary>
    public class UILayout : MonoBehaviour
    {
        [SerializeField] private GameObject _portraitLayout;
        [SerializeField] private GameObject _landscapeLayout;

        public void OnOrientationChanged(ScreenOrientation orientation)
        {
            bool landscape = orientation == ScreenOrientation.LandscapeLeft || orientation == ScreenOrientation.LandscapeRight;
            if (_portraitLayout != null)
            {
                _portraitLayout.SetActive(!landscape);
            }
            if (_landscapeLayout != null)
            {
                _landscapeLayout.SetActive(landscape);
            }
        }
    }
}
