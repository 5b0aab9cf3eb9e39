using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loading overlay. Both images share the wipe shader and fade with the loading text over 0.75
/// seconds of unscaled time.
/// </summary>
public class TransitionScreenUI : SingletonGameObject<TransitionScreenUI> {
	[SerializeField]
	private LandingScreenTransition _transitionScreen;
	/// <summary>
	/// Darker background colour that appears under hint image.
	/// </summary>
	[SerializeField]
	private Image _backingImage;
	/// <summary>
	/// The loading hint image.
	/// </summary>
	[SerializeField]
	private Image _hintImage;
	/// <summary>
	/// "Loading" text object.
	/// </summary>
	[SerializeField]
	private Text _loadingText;
	/// <summary>
	/// The default loading hint image.
	/// </summary>
	[SerializeField]
	private Sprite _defaultHintSprite;
	/// <summary>
	/// Set which shader to use for fade/wipe effect.
	/// </summary>
	[SerializeField]
	private Shader _wipeShader;
	/// <summary>
	/// Materials used for fade/wipe effect.
	/// </summary>
	private List<Material> _theMats = null;
	/// <summary>
	/// Length of time the fade/wipe will take.
	/// </summary>
	private float _duration;
	private bool _isShowing = false;
	private bool _isLoading = false;
	/// <summary>
	/// The fade tyle.
	/// 0 = None.
	/// 1 = Gradient;
	/// 2 = Gradient to colour.
	/// </summary>
	private int fadeStyle = 0;
	/// <summary>
	/// The wipe Direction.
	/// 0 = Left to Right.
	/// 1 = Right to Left.
	/// </summary>
	private int wipeStyle = 0;

	public bool IsLoading { get { return _isLoading; } }
	/// <summary>
	/// Setup the initial screen.
	/// </summary>
	void Awake ()
	{
		_isShowing = false;
		_isLoading = false;
		_duration = 0.75f;
		fadeStyle = 0;
		wipeStyle = 0;
		// Materials must exist before any Fade call, because UpdateMat writes _WipePos on them.
		SetupMaterials ();

		// Everything starts hidden, so the first ShowLoadingScreen fades in from nothing.
		_loadingText.color = Color.clear;
		_backingImage.enabled = false;
		_hintImage.enabled = false;
		_loadingText.enabled = false;
		ChangeHintImage(null);
	}

	/// <summary>
	/// Shows the loading screen. OPTIONAL: Add action to execute on completion.
	/// </summary>
	/// <param name="endFunc">End func.</param>
	public void ShowLoadingScreen(Action endFunc = null, float delay = 0f) {
		// _isShowing only changes when a fade ends. A call made during a fade waits for it to end.
		if (!_isShowing || _isLoading) {
			StartCoroutine (Fade (true, endFunc, delay));
		} else if(_isShowing && endFunc != null) {
			// When the screen is already in the requested state, the callback still runs right
			// away, so callers can rely on it.
			endFunc.Invoke ();
		}
	}
	/// <summary>
	/// Hides the loading screen. OPTIONAL: Add action to execute on completion.
	/// </summary>
	/// <param name="endFunc">End func.</param>
	public void HideLoadingScreen(Action endFunc = null, float delay = 0f) {
		if (_isShowing || _isLoading) {
			StartCoroutine (Fade (false, endFunc, delay));
		} else if(!_isShowing && endFunc != null) {
			endFunc.Invoke ();
		}
	}
	/// <summary>
	/// Changes the hint image. OPTIONAL: Supply in a sprite. Otherwise restores to default.
	/// </summary>
	/// <param name="sprite">Sprite.</param>
	public void ChangeHintImage(Sprite sprite = null) {
		// A null sprite restores the default image, sized by the landing transition rather than to
		// its native size.
		if(sprite == null) {
			_hintImage.sprite = _defaultHintSprite;
            _transitionScreen.SizeImage();
        } else {
			_hintImage.sprite = sprite;
			_hintImage.SetNativeSize ();
			_hintImage.transform.localPosition = Vector3.zero;
		}
	}

	public void ChangeHintImageToMap()
    {
        bool fallback = false;
        Sprite toSet = ContentManager.Instance.GetSprite("HINT_IMAGE_R" + PlayerPersistenceManager.Instance.CurrentRegion.DataId, out fallback);
        // If the region has no hint image of its own, the content fallback is dropped and the
        // default sprite is used.
        if (fallback)
        {
            toSet = null;
        }
        ChangeHintImage(toSet);
    }
	/// <summary>
	/// Controller for Coroutine that fades in/out the loading screen.
	/// </summary>
	/// <returns>The fade.</returns>
	/// <param name="fadeIn">If set to <c>true</c> fade in otherwise <c>false</c> fade out.</param>
	/// <param name="endFunc">End func.</param>
	private IEnumerator Fade(bool fadeIn, Action endFunc = null, float delay = 0f)
	{
		while (_isLoading) {
			yield return null;
		}
		// The fade waited for may have left the screen where this one goes.
		if (_isShowing == fadeIn) {
			if (endFunc != null) {
				endFunc.Invoke ();
			}
			yield break;
		}
		// The fade position runs from 0 (hidden) to 1 (shown). The images are enabled first, so a
		// fade-out is visible from its start.
		float i = fadeIn ? 0f : 1f;

		UpdateMat (i);
		_loadingText.color = new Color (1f, 1f, 1f, i);
		_backingImage.enabled = true;
		_hintImage.enabled = true;
		_loadingText.enabled = true;
		_isLoading = true;

		// Input to the overlay is enabled during the delay, and _isLoading is already true.
		yield return new WaitForSecondsRealtime (delay);
		while (fadeIn ? i < 1f : i > 0f) {
			yield return null;
			if (fadeIn) {
				// Unscaled time keeps the fade running while timeScale is 0. At 60 fps each step
				// adds about 0.022.
				i += Time.unscaledDeltaTime / _duration;
			} else if (!fadeIn) {
				i -= Time.unscaledDeltaTime / _duration;
			}

			UpdateMat (i);
			_loadingText.color = new Color (1f, 1f, 1f, i);
		}
		
		// The loop can overshoot past 0 or 1, so the end values are set exactly here.
		if (fadeIn) {
			UpdateMat (1f);
			_loadingText.color = Color.white;
		} else if (!fadeIn) {
			UpdateMat (0f);
			_loadingText.color = Color.clear;
			_loadingText.enabled = false;
			_backingImage.enabled = false;
			_hintImage.enabled = false;
		}

		// State flips only after the fade ends, just before the callback.
		_isShowing = fadeIn;
		_isLoading = false;
		if (endFunc != null) {
			endFunc.Invoke ();
		}
	}

	/// <summary>
	/// Sets the material value.
	/// </summary>
	/// <param name="val">Value for the shader.</param>
	private void UpdateMat(float val) {
		// This guards against calls made before Awake has run.
		if (_theMats == null) {
			SetupMaterials ();
		}
		for(int i = 0; i < _theMats.Count; i++) {
			_theMats [i].SetFloat ("_WipePos", val);
		}
	}
	/// <summary>
	/// Setup the UI images with the proper shader materials.
	/// </summary>
	private void SetupMaterials() {
		// New material instances keep the wipe values of these images apart from other users of
		// the shader.
		_backingImage.material = new Material (_wipeShader);
		_hintImage.material = new Material (_wipeShader);
		_theMats = new List<Material> ();
		_theMats.Add (_backingImage.material);
		_theMats.Add (_hintImage.material);
		for(int i = 0; i < _theMats.Count; i++) {
			_theMats [i].SetFloat ("_FadeOrWipe", fadeStyle);
			_theMats [i].SetFloat ("_WipeDir", wipeStyle);
			_theMats [i].SetFloat ("_WipePos", 0f);
		}
	}
}
