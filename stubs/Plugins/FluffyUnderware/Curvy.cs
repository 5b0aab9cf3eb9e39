// Stand-in for Curvy (asset-store package, namespace FluffyUnderware.Curvy): the game only requires a CurvySpline
// component beside its DynamicSpline and keeps a CurvyController.OrientationAxisEnum setting; nothing asks the
// spline for a position, so neither type does more than exist with those members.
using UnityEngine;

namespace FluffyUnderware.Curvy
{
    public class CurvySpline : MonoBehaviour
    {
    }

    public abstract class CurvyController : MonoBehaviour
    {
        public enum OrientationAxisEnum { Up, Down, Forward, Backward, Left, Right }
    }
}
