using EvtaTix.Utilities;
using UnityEngine;

/// <summary>
/// Shows a social profile picture on a sprite, scaled to match the original sprite's width.
/// </summary>
public class SocialSpriteRendererComponent : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer _renderer;

    private Sprite _originalSprite;
    [SerializeField]
    private bool _defaultIsFacebookId = true;
    private Vector3 _originalScale = Vector3.one;

    private void Start()
    {
        if (_renderer == null)
        {
            DebugLog.LogError("No SpriteRenderer defined");
            return;
        }
        // Captures the designer sprite and scale once so later resets can restore them.
        if (_originalSprite == null)
        {
            _originalSprite = _renderer.sprite;
            _originalScale = _renderer.transform.localScale;
        }

        // By default shows the local player's own picture.
        if (_defaultIsFacebookId)
        {
            SetImage(SingletonGameObject<SocialManager>.Instance.FacebookId);
        }
    }


    /// <summary>
    /// Sets the SpriteRenderer image to the picture of the given social ID. An empty ID resets the renderer
    /// to its default sprite.
    /// </summary>
    public void SetImage(string socialId)
    {
        if (string.IsNullOrEmpty(socialId))
        {
            ResetRenderer();
            return;
        }
        // The sprite is applied when the texture arrives, so calls may complete out of order.
        SingletonGameObject<SocialManager>.Instance.GetFriendTexture(socialId, (Texture2D texture) =>
        {
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            // Scale factor keeps the on-screen width; e.g. a 128 px original and 256 px texture
            // gives 0.5.
            float scaleFactor = _originalSprite.rect.width / texture.width;
            SetRendererSprite(sprite, scaleFactor);
        });
    }


    /// <summary>
    /// Sets the sprite on the SpriteRenderer and scales its size by the given value. If the sprite is null
    /// the renderer will be reset to the default sprite.
    /// </summary>
    private void SetRendererSprite(Sprite sprite, float scaleFactor)
    {
        if (sprite == null)
        {
            ResetRenderer();
            return;
        }
        _renderer.sprite = sprite;
        // Scales from the original scale, not the current one, so repeated calls do not compound.
        _renderer.transform.localScale = _originalScale * scaleFactor;
    }

    /// <summary>
    /// Resets the renderer to its default sprite
    /// </summary>
    private void ResetRenderer()
    {
        // Before Start has captured a default there is nothing to restore, so the renderer is left
        // as is.
        if (_originalSprite == null)
        {
            return;
        }
        _renderer.sprite = _originalSprite;
        _renderer.transform.localScale = _originalScale;
    }
}
