/*
 * Scrolls a RawImage texture sideways by Speed UV units per second, wrapped by modulo 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollingBar : MonoBehaviour {
    [SerializeField] RawImage _scrollingTexture;

    public float Speed;

    void Update() {
        Rect rect = _scrollingTexture.uvRect;
        rect.x = (rect.x + Time.deltaTime * Speed) % 1.0f;
        _scrollingTexture.uvRect = rect;
    }
}
