/*
 * Holds inspector-set data only, with no behaviour of its own: a root object, three object arrays
 * and two sets of ambient light values.
 */
using UnityEngine;

public class LightmapHelperData : MonoBehaviour
{
    [Header("Lightmap Settings")]
    public GameObject RootNode;
    public GameObject[] StaticOn;
    public GameObject[] StaticOff;
    public GameObject[] StaticMixed;
    
    [Header("Light Settings")]
    public float            RealtimeAmbientIntensity = 0.5f;
    public Color            RealtimeAmbientColor = Color.white;
    public float            BakedAmbientIntensity = 0.5f;
    public Color            BakedAmbientColor = Color.white;
}
