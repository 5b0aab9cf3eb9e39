/*
 * Keeps one persistent UI canvas. A later canvas that wakes up hands its children to the existing
 * instance and is then destroyed, so all UI ends up under one object. The instance works out
 * screen orientation from its own rect and an aspect-ratio band from the screen size. When
 * orientation flips, it raises UIOrientationChangedEvent and reports to analytics. It also turns
 * viewport positions into canvas-local positions, moves the popup scrim to the end of the child
 * order after a merge, and can clear or remove children while sparing the scrim.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Canvas))]
[RequireComponent(typeof(CanvasGroup))]
public class GameCanvas : PersistentSingletonGameObject<GameCanvas>
{
    /// <summary>
    /// Assigned only in OnRectTransformDimensionsChange on the instance, so ViewSpaceToCanvasSpace
    /// relies on that callback having run first.
    /// </summary>
    private RectTransform rectTransform;
    private ScreenOrientation currentOrientation;

    private AspectRatio currentRatio;
    /// <summary>
    /// Screen width divided by height, written by GetAspectRatio as a side effect each time the
    /// band is worked out.
    /// </summary>
    private float currentAbsoluteRatio;

    /// <summary>
    /// Invoked after MergeFrom has moved another canvas's children in and destroyed that canvas.
    /// </summary>
    public Action onCanvasMergedInto;

    public ScreenOrientation CurrentOrientation { get { return currentOrientation; } }
    public AspectRatio CurrentRatio { get { return currentRatio; } }

    public float CurrentAbsoluteAspectRatio { get { return currentAbsoluteRatio; } }

    [SerializeField]
    private GameObject scrim; //the overlay used for the backing of popups

    private CanvasGroup _canvasGroup;

    /// <summary>
    /// Returns early when no instance is registered. A canvas that is not the instance gives its
    /// children to the instance, which destroys it, so base setup and caching run only on the
    /// instance.
    /// </summary>
    public override void Awake()
    {
        if (SingletonGameObject<GameCanvas>.Exists == false)
        {
            return;
        }

        if (this != SingletonGameObject<GameCanvas>.Instance)
        {
            SingletonGameObject<GameCanvas>.Instance.MergeFrom(this);
            return;
        }

        base.Awake();
        currentRatio = GetAspectRatio();
        _canvasGroup = GetComponent<CanvasGroup>();
    }

    public CanvasGroup GetCanvasGroup()
    {
        return _canvasGroup;
    }

    public void SetCanvasGroupAlpha(float alpha)
    {
        _canvasGroup.alpha = alpha;
    }

    /// <summary>
    /// Shifts the viewport point so (0.5, 0.5) becomes the canvas centre, then scales it by the
    /// rect size; z is taken from the canvas's own local z. Example: a 1080 by 1920 rect and view
    /// (0.75, 0.25) give (270, -480).
    /// </summary>
    public Vector3 ViewSpaceToCanvasSpace(Vector3 viewPos, bool scaled = false)
    {
        //0 & viewport > 1 are outside the frustrum
        viewPos.x -= (0.5f);
        viewPos.y -= (0.5f);

        Vector3 dimensions = new Vector3(rectTransform.rect.width, rectTransform.rect.height, 0);

        Vector3 canvasPos = new Vector3(dimensions.x * viewPos.x, dimensions.y * viewPos.y, rectTransform.localPosition.z);

        // With scaled set, the result is further multiplied by the canvas's localScale.
        if (scaled == true)
        {
            canvasPos.x *= rectTransform.localScale.x;
            canvasPos.y *= rectTransform.localScale.y;
        }

        return canvasPos;
    }

    void OnRectTransformDimensionsChange()
    {
        if (SingletonGameObject<GameCanvas>.Exists == false || SingletonGameObject<GameCanvas>.Instance != this)
        {
            return;
        }

        rectTransform = GetComponent<RectTransform>();
        // Width greater than height counts as landscape, so a square rect counts as portrait.
        ScreenOrientation newOrientation = (rectTransform.rect.width > rectTransform.rect.height) ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;

        // Nothing is raised unless the orientation changes, so a resize within the same
        // orientation keeps the old ratio band.
        if (currentOrientation == newOrientation)
        {
            return;
        }

        currentOrientation = newOrientation;
        // The band is read from Screen, not from the rect, and this call also refreshes
        // currentAbsoluteRatio before the event copies it.
        currentRatio = GetAspectRatio();

        UIOrientationChangedEvent orientationEvent = new UIOrientationChangedEvent(currentOrientation, currentRatio, currentAbsoluteRatio);
        Events.Instance.Raise(orientationEvent);
        AnalyticsManager.ReportOrientation(orientationEvent);
    }

    /// <summary>
    /// Children are reparented with worldPositionStays false so they keep their local layout under
    /// this canvas. The other canvas is destroyed only after its children have been moved out, and
    /// the scrim then goes to the end of the sibling order.
    /// </summary>
    public void MergeFrom(GameCanvas otherCanvas)
    {
        IList<Transform> children = otherCanvas.GetChildren();
        foreach (Transform child in children)
        {
            child.SetParent(transform, false);
        }

        Destroy(otherCanvas.gameObject);

        if (onCanvasMergedInto != null)
            onCanvasMergedInto();

        SetScrimAsLastSibling();
    }

    public void SetScrimAsLastSibling()
    {
        scrim.transform.SetAsLastSibling();
    }


    /// <summary>
    /// Destroys every direct child except the scrim; Destroy takes effect later in the frame, so
    /// the children are still present when this returns.
    /// </summary>
    public void ClearAll()
    {
        IList<Transform> children = GetChildren();

        foreach (Transform child in children)
        {
            // Don't Destroy our scrim!
            if (child != scrim.transform)
            {
                Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Destroys every child with exactly that name, not just the first; when nothing matches,
    /// nothing happens.
    /// </summary>
    public void RemoveChild(string childName)
    {
        IList<Transform> children = GetChildren();
        foreach (Transform child in children)
        {
            if (child.name == childName)
            {
                Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Copies the children into a list so callers loop over a fixed snapshot instead of the live
    /// transform enumeration.
    /// </summary>
    private IList<Transform> GetChildren()
    {
        List<Transform> children = new List<Transform>(transform.childCount);
        foreach (Transform child in transform)
        {
            children.Add(child);
        }

        return children;

    }

    /// <summary>
    /// Each band is a narrow half-open range checked in order, and anything outside every band,
    /// such as 2.16, stays SixteenByNine. Example: 1920 by 1080 gives 1.777..., inside 1.77 to
    /// 1.78; 1080 by 1920 gives 0.5625, the NineBySixteen band. A zero height yields infinity or
    /// NaN, which matches no band.
    /// </summary>
    private AspectRatio GetAspectRatio()
    {
        AspectRatio aspectRatio = AspectRatio.SixteenByNine;
        currentAbsoluteRatio = (float)Screen.width / (float)Screen.height;
        // If we wanted to get super pedantic we could use tolerance at 0.01

        if (currentAbsoluteRatio >= 1.33f && currentAbsoluteRatio < 1.34f)
        {
            aspectRatio = AspectRatio.FourByThree;
        }
        else if (currentAbsoluteRatio >= 1.77f && currentAbsoluteRatio < 1.78f)
        {
            aspectRatio = AspectRatio.SixteenByNine;
        }
        else if (currentAbsoluteRatio >= 1.6f && currentAbsoluteRatio < 1.61f)
        {
            aspectRatio = AspectRatio.SixTeenByTen;
        }
        else if (currentAbsoluteRatio >= 0.74f && currentAbsoluteRatio < 0.76f)
        {
            aspectRatio = AspectRatio.ThreeByFour;
        }
        else if (currentAbsoluteRatio >= 0.55f && currentAbsoluteRatio < 0.57f)
        {
            aspectRatio = AspectRatio.NineBySixteen;
        }
        else if (currentAbsoluteRatio >= 0.625f && currentAbsoluteRatio < 0.626f)
        {
            aspectRatio = AspectRatio.TenBySixteen;
        }

        return aspectRatio;
    }
}

/// <summary>
/// Carries the new orientation, the ratio band and the raw width-to-height ratio to listeners.
/// </summary>
public class UIOrientationChangedEvent : GameEvent
{
    public ScreenOrientation NewOrientation;
    public AspectRatio NewRatio;
    public float NewAbsoulteRatio;
    public UIOrientationChangedEvent(ScreenOrientation newOrientation, AspectRatio ratio, float absoulteRatio)
    {
        NewOrientation = newOrientation;
        NewRatio = ratio;
        NewAbsoulteRatio = absoulteRatio;
    }
}
