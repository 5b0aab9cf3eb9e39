/*
 * Scrolls two textures on this object's renderer material every frame. Each offset is set to
 * elapsed time times that texture's speed, so it is recomputed each frame rather than accumulated.
 */
using UnityEngine;

public class AnimateWater : MonoBehaviour
{

    public Vector2 texture1Speed;
    public Vector2 texture2Speed;

    Vector2 texture1UV;
    Vector2 texture2UV;

    Material m_Material;

    void Start()
    {
        m_Material = GetComponent<Renderer>().material;
    }

    void Update()
    {
        // For example, speed (0.1, 0) at 5 seconds gives offset (0.5, 0).
        texture1UV.x = Time.time * texture1Speed.x;
        texture1UV.y = Time.time * texture1Speed.y;
        texture2UV.x = Time.time * texture2Speed.x;
        texture2UV.y = Time.time * texture2Speed.y;

        m_Material.SetTextureOffset("_Texture1", texture1UV);
        m_Material.SetTextureOffset("_Texture2", texture2UV);
    }
}
