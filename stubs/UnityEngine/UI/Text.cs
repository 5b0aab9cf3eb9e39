// Stand-in for the Unity engine: UnityEngine.UI.Text (the legacy UI label). Nothing is rendered; preferredWidth/Height are a simple estimate from the character count and font size.
using System;
using System.Text;

namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		private string m_Text = "";

		public virtual string text
		{
			get => m_Text;
			set { value ??= ""; if (m_Text == value) return; m_Text = value; SetVerticesDirty(); SetLayoutDirty(); }
		}

		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public float lineSpacing { get; set; } = 1f;
		public bool supportRichText { get; set; } = true;
		public float pixelsPerUnit => 1f;

		/// <summary>The text with rich-text tags removed when supportRichText is on.</summary>
		public string PlainText => supportRichText ? StripTags(m_Text) : m_Text;

		/// <summary>Estimate: the longest line's characters at half the font size each.</summary>
		public virtual float preferredWidth
		{
			get
			{
				float widest = 0f;
				foreach (var line in PlainText.Split('\n')) widest = Math.Max(widest, line.Length * fontSize * 0.5f);
				return widest;
			}
		}

		/// <summary>Estimate: the number of lines at 1.15 times the font size times lineSpacing.</summary>
		public virtual float preferredHeight => PlainText.Length == 0 ? 0f : PlainText.Split('\n').Length * fontSize * 1.15f * lineSpacing;

		public override void SetNativeSize()
		{
			var rt = rectTransform;
			if (rt != null) rt.sizeDelta = new Vector2(preferredWidth, preferredHeight);
		}

		// Removes <tag> runs such as <b>, </color>, <size=20>.
		internal static string StripTags(string s)
		{
			if (string.IsNullOrEmpty(s) || s.IndexOf('<') < 0) return s ?? "";
			var sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '<')
				{
					int close = s.IndexOf('>', i + 1);
					if (close > i + 1) { i = close; continue; }
				}
				sb.Append(s[i]);
			}
			return sb.ToString();
		}
	}
}
