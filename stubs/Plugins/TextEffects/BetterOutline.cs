// Stand-in for BetterOutline (asset-store UI text-effect package; a uGUI outline effect on a Text): the game only
// sets its colour, which is kept for whoever draws or inspects the text.
using UnityEngine;
using UnityEngine.EventSystems;

public class BetterOutline : UIBehaviour
{
    [SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

    public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
}
