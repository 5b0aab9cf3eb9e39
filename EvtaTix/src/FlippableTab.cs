using UnityEngine;

/// <summary>
/// A page that turns to the next or previous one: a scroll plays the page-turn animation, and the
/// animation's page event (ScrapbookAnimationEventListener), halfway through the turn, swaps the
/// page's content.
/// </summary>
public abstract class FlippableTab : InteractableUIElement
{
    private static readonly string ANIMATOR_TRIGGER_PAGE_UP = "PageUp";
    private static readonly string ANIMATOR_TRIGGER_PAGE_DOWN = "PageDown";

    [SerializeField]
    private Animator _animator;

    protected ScrollInputDirection InputDirection { get; private set; }

    protected virtual void OnEnable()
    {
        InputDirection = GameCanvas.Instance.CurrentOrientation == ScreenOrientation.Portrait ? ScrollInputDirection.Vertical : ScrollInputDirection.Horizontal;
        Events.Instance.AddListener<PageFilpAnimationEvent>(OnPageFlip);
    }

    protected virtual void OnDisable()
    {
        Events.Instance.RemoveListener<PageFilpAnimationEvent>(OnPageFlip);
    }

    protected virtual void OnScrollUp()
    {
        _animator.SetTrigger(ANIMATOR_TRIGGER_PAGE_UP);
    }

    protected virtual void OnScrollDown()
    {
        _animator.SetTrigger(ANIMATOR_TRIGGER_PAGE_DOWN);
    }

    public abstract void OnFlipUpToMiddle();

    public abstract void OnFlipDownToMiddle();

    private void OnPageFlip(PageFilpAnimationEvent evt)
    {
        if (evt.EventType == PageFilpAnimationEvent.Type.PageUp)
        {
            OnFlipUpToMiddle();
        }
        else
        {
            OnFlipDownToMiddle();
        }
    }
}
