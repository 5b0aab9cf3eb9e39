using UnityEngine;

/// <summary>
/// A landmark on the HUD's score bar: the score it stands at and the object that shows it.
/// </summary>
public class ScoreMarker : MonoBehaviour
{
    [SerializeField] private int _score;
    [SerializeField] private GameObject _markerObject;

    public int Score
    {
        get { return _score; }
    }

    public GameObject MarkerObject
    {
        get { return _markerObject; }
    }
}
