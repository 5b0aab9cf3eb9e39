/*
 * Base UI widget that collects the states of an optional Animation component on Awake and plays
 * the first state as its transition, either directly or after a delay in a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using UnityEngine;

public abstract class WidgetController : InteractableUIElement
{
    private Animation _animation;

    private List<AnimationState> _animations;

    protected WidgetController()
    {
    }

    public void Awake()
    {
        this._animation = base.GetComponent<Animation>();
        if (this._animation == null)
        {
            return;
        }
        // States are kept in the component's enumeration order; TransitionSlide uses only the
        // first.
        this._animations = new List<AnimationState>(from AnimationState animation in this._animation
                                                    select animation);
    }

    protected virtual float TransitionSlide()
    {
        // Returns 0 seconds when there is no Animation component or no state to play.
        if (this._animation == null || this._animations == null || this._animations.ElementAtOrDefault(0) == null)
        {
            return 0.0f;
        }
        this._animation.Play(this._animations[0].name);
        // Returns the clip length in seconds; for example, a 0.5 s clip returns 0.5.
        return this._animation[this._animations[0].name].length;
    }

    public IEnumerator Animate(float delay)
    {
        yield return new WaitForSeconds(delay);
        // The returned length is discarded, so the coroutine ends without waiting for the
        // animation to finish.
        TransitionSlide();
    }

    public override void OnDestroy()
    {
        this._animations = null;
        base.OnDestroy();
    }
}
