/*
 * Switches a sprite's color between ColorA and ColorB each time the base trigger activation
 * succeeds. Mouse down and mouse up each attempt an activation, so a full click can toggle the
 * color twice.
 */
using UnityEngine;

public class SpriteColorTrigger : Trigger
{
    public enum SwapState { A, B };

    /// <summary>
    /// The first successful activation applies ColorB.
    /// </summary>
    private SwapState _swapState = SwapState.A;
    public SpriteRenderer TargetSprite = null;
    public Color ColorA = Color.white;
    public Color ColorB = Color.white;

    public override bool ActivateTrigger()
    {
        if(base.ActivateTrigger())
        {
            if(_swapState == SwapState.A)
            {
                TargetSprite.color = ColorB;
                _swapState = SwapState.B;
            }
            else
            {
                TargetSprite.color = ColorA;
                _swapState = SwapState.A;
            }
            return true;
        }

        return false;
    }

    void OnMouseDown()
    {
        ActivateTrigger();
    }

    void OnMouseUp()
    {
        ActivateTrigger();
    }     
}
