/*
 * Empty component flagged to run in edit mode, with no behaviour.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SplineMarkerPositioner : MonoBehaviour {
}
