// The host's stand-in for the renderer: prints the active objects that show something, with
// their texts, images, sprites, input texts, dropdown choices, the clips that they play aloud and screen positions.
using System;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace EvtaTix.Player
{
    public static class ScreenPrinter
    {
        /// <summary>
        /// Prints the screen size, then walks every root object depth first, so each printed object
        /// follows its parent.
        /// </summary>
        public static void Print()
        {
            Console.WriteLine("screen " + Screen.width + "x" + Screen.height);
            foreach (GameObject root in Engine.RootObjects())
            {
                Visit(root.transform);
            }
        }

        private static void Visit(Transform transform)
        {
            GameObject go = transform.gameObject;
            // An inactive object skips its whole subtree, since its children are never visited.
            if (!go.activeInHierarchy) return;

            // Gathers what this object shows; when it stays empty, the object is not printed but
            // its children are still visited.
            var shown = new StringBuilder();
            Text text = go.GetComponent<Text>();
            if (text != null && text.enabled) shown.Append(" text=\"" + text.text + "\"");
            TMP_Text tmp = go.GetComponent<TMP_Text>();
            // A TextMeshPro text counts only with an enabled renderer (or none) and a non-empty
            // text.
            if (tmp != null && tmp.enabled && (tmp.renderer == null || tmp.renderer.enabled) && !string.IsNullOrEmpty(tmp.text)) shown.Append(" text=\"" + tmp.text + "\"");
            Image image = go.GetComponent<Image>();
            // A fully transparent image is skipped; the tint appears only when a channel is below
            // 1, e.g. color (1, 0.5, 1) adds " tint=(1,0.5,1)".
            if (image != null && image.enabled && image.color.a > 0f) shown.Append(" image=" + (image.sprite != null ? image.sprite.name : "none") + (image.color.r < 1f || image.color.g < 1f || image.color.b < 1f ? string.Format(" tint=({0:0.##},{1:0.##},{2:0.##})", image.color.r, image.color.g, image.color.b) : ""));
            SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
            if (sprite != null && sprite.enabled) shown.Append(" sprite=" + (sprite.sprite != null ? sprite.sprite.name : "none"));
            Selectable selectable = go.GetComponent<Selectable>();
            // The concrete Selectable type in lower case, such as "button", gets "(off)" when not
            // interactable.
            if (selectable != null) shown.Append(" " + selectable.GetType().Name.ToLowerInvariant() + (selectable.interactable ? "" : "(off)"));
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null) shown.Append(toggle.isOn ? " on" : " off");
            InputField input = go.GetComponent<InputField>();
            if (input != null) shown.Append(" \"" + input.text + "\"");
            Dropdown dropdown = go.GetComponent<Dropdown>();
            // An empty option list prints nothing for the dropdown.
            if (dropdown != null && dropdown.options.Count > 0) shown.Append(" " + dropdown.options[dropdown.value].text + " of " + dropdown.options.Count);
            // Every audio source that is playing above zero volume adds its clip, so one object
            // can list several.
            foreach (AudioSource source in go.GetComponents<AudioSource>())
                if (source.isPlaying && source.volume > 0f) shown.Append(" playing=" + source.clip.name);

            if (shown.Length > 0)
            {
                // Sprites and world-space TextMeshPro go through the main camera; other objects
                // print their transform position unchanged.
                Vector3 position = ScreenPosition(transform, sprite != null || tmp is TextMeshPro);
                Console.WriteLine(Engine.PathOf(go) + shown + " @(" + Mathf.RoundToInt(position.x) + "," + Mathf.RoundToInt(position.y) + ")");
            }

            for (int i = 0; i < transform.childCount; i++)
            {
                Visit(transform.GetChild(i));
            }
        }

        private static Vector3 ScreenPosition(Transform transform, bool inWorld)
        {
            // Without a main camera, world objects print their raw world position.
            if (inWorld && Camera.main != null) return Camera.main.WorldToScreenPoint(transform.position);
            return transform.position;
        }
    }
}
