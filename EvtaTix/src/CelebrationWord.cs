/*
 * Shows one word through up to three TextMeshPro layers (main text, outline, glow) that share
 * text, size and spacing, bends their glyph quads along a curve, and plays either a whole-word
 * Animator trigger or a letter-by-letter trigger sequence. The calls run in order: Init caches
 * components and marks the object in use, SetText fills the layers and places the object, SetVerts
 * bends the vertices and in play mode places one pooled LetterAnimator per main-text character,
 * SetAnimation picks a trigger and delays, and PlayAnimation plays it and calls DeInit once the
 * clip time has passed. While letters animate, Update copies every LetterAnimator's position,
 * rotation and scale onto the glyph vertices each frame. The alpha value reaches each layer's
 * material as "_MasterAlpha".
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class CelebrationWord : MonoBehaviour {
    /// <summary>
    /// Moved by UpdateOrientation to the offset passed to SetText, with z forced to 0.
    /// </summary>
    public Transform OffsetTransform;
    public TMPro.TextMeshPro ThisText;
    public TMPro.TextMeshPro ThisOutline;
    public TMPro.TextMeshPro ThisGlow;

    public string PlayingAnimationName;

    //MasterAlpha Control
    public float MasterAlpha = 1.0f;
	/// <summary>
	/// Last alpha sent to the materials; Update compares it with MasterAlpha and pushes the new
	/// value only when the two differ.
	/// </summary>
	private float _masterAlpha = 1.0f;


    /// <summary>
    /// Set true by Init and false by DeInit; outside code can also set it through InUse.
    /// </summary>
    private bool _inUse = false;
    private Transform _thisTransform;
    private Material _textMaterial;
    private Animator _thisAnim;
    /// <summary>
    /// Animator parameter name chosen by index in SetAnimation; it fires on this Animator or on
    /// every letter's Animator, which run the same controller. Null or empty makes PlayAnimation do
    /// nothing.
    /// </summary>
    private string _currentTrigger;
    /// <summary>
    /// Letter pool; SetText frees every entry and GetAnimatorFromPool hands them out again in list
    /// order, so entry i lines up with character i of the main text.
    /// </summary>
    private List<LetterAnimator> _letterAnimators;
    private bool _isAnimating = false;
    /// <summary>
    /// Gates the per-frame vertex copy in Update; PlaySeperated sets it, Init and DeInit clear it.
    /// </summary>
    private bool _isAnimatingLetters = false;
    /// <summary>
    /// Wait before each letter's trigger, indexed by letter; a missing entry counts as 0.
    /// </summary>
    private List<float> _currentDelays;
    /// <summary>
    /// True sends the trigger to this object's Animator; false starts PlaySeperated instead.
    /// </summary>
    private bool _currentWordSplitAnimation;
    private string _currentWord;
    /// <summary>
    /// Kept between plays, so if no clip is found the previous play's length is reused.
    /// </summary>
    private float _currentAnimationTime;
    /// <summary>
    /// Set once in Init: x is 25 in play mode and 0 in edit mode, and the top and bottom variants
    /// add +2 and -2 on y.
    /// </summary>
    private Vector3 _holdingPos;
    private Vector3 _holdingPosTop;
    private Vector3 _holdingPosBottom;

    #region Properties
    /// <summary>
    /// Null until Init has run.
    /// </summary>
    public Transform CachedTransform
    {
        get { return _thisTransform; }
    }


    public bool InUse 
	{
        get {  return _inUse; }
        set { _inUse = value; }
    }

    public Animator TheAnim
    {
        get { return _thisAnim; }
    }

    public bool IsAnimating
    {
        get { return _isAnimating; }
    }

	/// <summary>
	/// Writes both fields, so Update sees no difference and does not push the same value twice.
	/// </summary>
	public float MasterAlphaControl
	{
		get { return _masterAlpha; }
		set
		{
			_masterAlpha = value;
			MasterAlpha = value;
			UpdateAlphas();
		}
	}
	#endregion

	#region MonoBehaviours

	void Update()
    {
        //small performance gain - only update verticies when animating 
        if (_isAnimatingLetters && _letterAnimators != null && _letterAnimators.Count > 0)
        {
            // The letter positions read below are world positions and get added to the mesh's
            // local vertices, so the object is pinned at the world origin every frame.
            _thisTransform.position = Vector3.zero;
            // These lists are rebuilt every frame: position, euler angles and local scale of each
            // letter, in pool order.
            List<Vector3> zeroPos = new List<Vector3>();
            List<Vector3> zeroRot = new List<Vector3>();
            List<Vector3> zeroScale = new List<Vector3>();
            for (int i = 0; i < _letterAnimators.Count; i++)
            {
                Transform t = _letterAnimators[i].transform;
                zeroPos.Add(t.position);
                zeroRot.Add(t.eulerAngles);
                zeroScale.Add(t.localScale);
            }
            AnimateVerts(zeroPos, zeroRot, zeroScale);
        }

		//Allows the MasterAlpha value to be adjusted from the inspector so it can be used on pre-rendered materials that are accessed from outside script
		if (_masterAlpha != MasterAlpha)
		{
			_masterAlpha = MasterAlpha;
			UpdateAlphas();
		}

	}

    #endregion

    #region Public methods
	/// <summary>
	/// Can be called again: components and the pool are fetched only once, while the flags and the
	/// "Special" bool are reset on each call.
	/// </summary>
	public void Init() 
	{
        // Position and holding points are set only on the first call, so a later Init leaves the
        // object where it is.
        if (_thisTransform == null)
        {
            _thisTransform = GetComponent<Transform>();

            //check if working in game (can't use isPlaying really, but if it's not set till after start, so it will work fine)
            if (Application.isPlaying)
            {
                _holdingPos = new Vector3(25f, 0f, 0f);
                _holdingPosTop = new Vector3(25f, 2f, 0f);
                _holdingPosBottom = new Vector3(25f, -2f, 0f);
            }
            else
            {
                _holdingPos = Vector3.zero;
                _holdingPosTop = new Vector3(0f, 2f, 0f);
                _holdingPosBottom = new Vector3(0f, -2f, 0f);
            }
            _thisTransform.localPosition = _holdingPos;
        }

        if (_textMaterial == null)
        {
            _textMaterial = ThisText.fontMaterial;
        }

        //get children
        if (_thisAnim == null)
        {
            _thisAnim = GetComponent<Animator>();
        }

        if (_letterAnimators == null)
        {
            _letterAnimators = new List<LetterAnimator>();
        }

        _isAnimating = false;
        _isAnimatingLetters = false;
        // LetterAnimator sets "Special" true on its own Animator; here it is cleared on the word's
        // Animator.
        _thisAnim.SetBool("Special", false);
        _inUse = true;
    }

    public void DeInit(GameBoardAnimator gbAnim = null) 
	{
        // Always moves to (25,0,0), the play-mode holding point, in both play and edit mode.
        _thisTransform.localPosition = new Vector3(25f, 0f, 0f);
        // Walks backwards because ReturnToPool with erase removes the entry from this list; a
        // forward loop would skip every other animator.
        for (int i = _letterAnimators.Count - 1; i >= 0; i--)
        {
            ReturnToPool(_letterAnimators[i], true);
        }
        _inUse = false;
        _isAnimating = false;
        _isAnimatingLetters = false;
        _thisAnim.SetBool("Special", false);
        // The callback runs only after the word and its letters have been reset.
        if (gbAnim != null)
        {
            gbAnim.FinishText();
        }
	}

    /// <summary>
    /// trigger is an index into the Animator's parameter list; with 3 parameters an index of 3
    /// fails the check and leaves the previous name in place. The delay list is kept by reference.
    /// </summary>
    public void SetAnimation(int trigger, List<float> delays, bool animateWord)
    {
        if (_thisAnim.parameterCount > trigger)
        {
            _currentTrigger = _thisAnim.GetParameter(trigger).name;
        }
        _currentDelays = delays;
        _currentWordSplitAnimation = animateWord;
    }

    public void PlayAnimation(GameBoardAnimator gbAnim = null)
    {
        if (!string.IsNullOrEmpty(_currentTrigger))
        {
            StartCoroutine(AnimationPlayback(gbAnim));
        }
    }

    /// <summary>
    /// Sets _isAnimating for the whole wait, picks whole-word or per-letter playback, then waits
    /// the clip length and calls DeInit.
    /// </summary>
    IEnumerator AnimationPlayback(GameBoardAnimator gbAnim = null)
    {
        _isAnimating = true;
        //normal trigger
        if (_currentWordSplitAnimation)
        {
            _thisAnim.SetTrigger(_currentTrigger);
        }
        else if (!_currentWordSplitAnimation)
        {
            //animate! letter by letter!
            StartCoroutine(PlaySeperated());
        }

        //animation length/time
        if (_thisAnim.GetCurrentAnimatorClipInfo(0).Length > 0)
        {
            // Reads the first clip on layer 0 in the same frame the trigger was set.
            _currentAnimationTime = _thisAnim.GetCurrentAnimatorClipInfo(0)[0].clip.length;
        }
        //backup if time is 0
        if (_currentAnimationTime < 0.1f)
        {
            _currentAnimationTime = 2.0f;
        }


        //need to wait for clips to finish play before being destroyed
        yield return new WaitForSeconds(_currentAnimationTime);

        //reset text
        DeInit(gbAnim);
    }

    /// <summary>
    /// Runs alongside AnimationPlayback, which calls DeInit after its own wait whether or not every
    /// letter has been triggered.
    /// </summary>
    IEnumerator PlaySeperated()
    {
        //preventing a position error that jitters the text during letter warp
        _isAnimatingLetters = true;
        //prep for letter warp
        _thisAnim.SetBool("Special", true);
        _thisTransform.localPosition = Vector3.zero;

        // Each wait begins after the previous letter fired, so delays add up: [0, 0.1, 0.1] fires
        // the letters at 0, 0.1 and 0.2 seconds.
        for (int i = 0; i < _letterAnimators.Count; i++)
        {
            float delay = 0.0f;
            if (_currentDelays != null && _currentDelays.Count > i)
            {
                delay = _currentDelays[i];
            }

            yield return new WaitForSeconds(delay);
            _letterAnimators[i].TheAnimator.SetTrigger(_currentTrigger);
        }
    }
	#endregion

	#region Private methods
	/// <summary>
	/// Each layer's own material is set through fontMaterial. The main text's sub-meshes are set
	/// through sharedMaterial, so any other text using those materials changes too.
	/// </summary>
	private void UpdateAlphas()
	{
		if (ThisText != null)
		{
			ThisText.fontMaterial.SetFloat("_MasterAlpha", _masterAlpha);

			//Children
			if (ThisText.SubMeshes != null && ThisText.SubMeshes.Length > 0)
			{
				for (int i = 0; i < ThisText.SubMeshes.Length; i++)
				{
					if (ThisText.SubMeshes[i] != null)
					{
						ThisText.SubMeshes[i].sharedMaterial.SetFloat("_MasterAlpha", _masterAlpha);
					}
				}
			}
		}
		
		if (ThisOutline != null)
		{
			ThisOutline.fontMaterial.SetFloat("_MasterAlpha", _masterAlpha);
		}
		if (ThisGlow != null)
		{
			ThisGlow.fontMaterial.SetFloat("_MasterAlpha", _masterAlpha);
		}
	}
    #endregion

    /// <summary>
    /// Needs Init first, because it uses the cached transform and the pool. A fontSize of 0 becomes
    /// 22.
    /// </summary>
    public void SetText(string word, float fontSize, float fontKern, bool isTwoWords, bool isSecond, Vector2 offset, bool useExtra = false)
    {
        _currentWord = word;

        //default size if none given
        if (fontSize == 0)
        {
            fontSize = 22;
        }

        UpdateOrientation(offset);

        //normal setup
        if (useExtra)
        {
            ThisText.text = SetupWord(_currentWord);
            ThisText.fontSize = fontSize;
            ThisText.characterSpacing = fontKern;
            ThisText.renderer.enabled = false;
            ThisText.ForceMeshUpdate();
        }
        else
        {
            //text is what we want to animate once setup (small workaround for text overlapping once moved when towards the middle)
            ThisText.text = _currentWord;
            ThisText.fontSize = fontSize;
            ThisText.characterSpacing = fontKern;
            ThisText.renderer.enabled = true;
            ThisText.ForceMeshUpdate();
        }

        if (ThisOutline != null) 
		{ 
			ThisOutline.text = _currentWord;
            ThisOutline.fontSize = fontSize;
            ThisOutline.characterSpacing = fontKern;
		}

        if (ThisGlow != null)
        {
            ThisGlow.text = _currentWord;
            ThisGlow.fontSize = fontSize;
            // Glow spacing is the kern divided by 4.8; a kern of 9.6 gives the glow 2.
            ThisGlow.characterSpacing = fontKern / 4.8f;
        }

        //taking care of height issue - little brutal
        if (isTwoWords && !Application.isPlaying)
        {
            if (!isSecond)
            {
                _thisTransform.localPosition = _holdingPosBottom;
            }
            else if (isSecond)
            {
                _thisTransform.localPosition = _holdingPosTop;
            }
        }
        else
        {
            //center for standard word screen
            _thisTransform.localPosition = _holdingPos;
        }
        //for now, for safety, we'll just do a quick dump or return to the pool without trying to recycle - 
        //until we want to limit the amount of new animators created
        foreach (LetterAnimator l in _letterAnimators)
        {
            ReturnToPool(l);
        }
    }

    /// <summary>
    /// The same per-character lists go to every layer. Lists are indexed by character, and a list
    /// shorter than the text leaves the later characters unchanged.
    /// </summary>
    public void SetVerts(List<Vector3> spacingAmount, List<Vector3[]> distortions, AnimationCurve curve, float curveAmount, List<Vector3> animations)
    {
        if (ThisText != null) { SetVerticies(ThisText, spacingAmount, distortions, curve, curveAmount, animations); }
        if (ThisOutline != null) { SetVerticies(ThisOutline, spacingAmount, distortions, curve, curveAmount, animations); }
        if (ThisGlow != null) { SetVerticies(ThisGlow, spacingAmount, distortions, curve, curveAmount, animations); }
    }

    /// <summary>
    /// Only letter animation in Update calls this, with lists built in pool order.
    /// </summary>
    void AnimateVerts(List<Vector3> positions, List<Vector3> rotations, List<Vector3> scales)
    {
        if (ThisText != null) { AnimateVerticies(ThisText, positions, rotations, scales); }
        if (ThisOutline != null) { AnimateVerticies(ThisOutline, positions, rotations, scales); }
        if (ThisGlow != null) { AnimateVerticies(ThisGlow, positions, rotations, scales); }
    }

    void SetVerticies(TMPro.TextMeshPro theText, List<Vector3> spacingAmount, List<Vector3[]> distortions, AnimationCurve curve, float curveAmount, List<Vector3> animations)
    {
        // Rebuilding the mesh from the text first means repeated calls start from the plain layout
        // and do not stack their changes.
        theText.ForceMeshUpdate();
        var textInfo = theText.textInfo;

        // The curve is copied with Clamp wrapping so that t values outside 0..1 take the end
        // values.
        AnimationCurve newCurve = new AnimationCurve();
        newCurve.keys = curve.keys;
        newCurve.preWrapMode = WrapMode.Clamp;
        newCurve.postWrapMode = WrapMode.Clamp;

        Matrix4x4 matrix;

        float minX = theText.bounds.min.x;
        float maxX = theText.bounds.max.x;

        Vector3[][] vertices = new Vector3[textInfo.meshInfo.Length][];
        for (int i = 0; i < textInfo.characterInfo.Length; i++)
        {
            if (!textInfo.characterInfo[i].isVisible)
            {
                // A space gets an animator too, so animator i stays character i.
                if (theText == ThisText && Application.isPlaying)
                {
                    GetAnimatorFromPool(textInfo.characterInfo[i].character.ToString());
                }
                continue;
            }

            int vertexIndex = theText.textInfo.characterInfo[i].vertexIndex;
            int matIndex = theText.textInfo.characterInfo[i].materialReferenceIndex;
            // This array is the mesh's own vertex buffer, so every edit below lands in place and
            // UpdateVertexData uploads it.
            vertices[matIndex] = theText.textInfo.meshInfo[matIndex].vertices;

            //get calc center (use X and baseline for center), and move to 0
            float x = (vertices[matIndex][vertexIndex].x + vertices[matIndex][vertexIndex + 2].x) / 2;
            if (float.IsNaN(x))
            {
                x = 0.0f;
            }
            Vector3 offset = new Vector2(x, textInfo.characterInfo[i].baseLine);
            vertices[matIndex][vertexIndex] += -offset;
            vertices[matIndex][vertexIndex + 1] += -offset;
            vertices[matIndex][vertexIndex + 2] += -offset;
            vertices[matIndex][vertexIndex + 3] += -offset;

            // t is where the glyph sits across the text's width: with bounds -5..5 a glyph centred
            // at 0 gives 0.5. With zero width and the centre on the bound, 0/0 is NaN and becomes
            // 0.
            float t = (offset.x - minX) / (maxX - minX);
            if (float.IsNaN(t))
            {
                t = 0.0f;
            }
            float t1 = t + 0.0001f;
            float y = newCurve.Evaluate(t) * curveAmount;
            float y1 = newCurve.Evaluate(t1) * curveAmount;

            Vector3 horizontal = new Vector3(1, 0, 0);
            // The chord from the curve at t to the curve at t+0.0001 approximates the tangent; on
            // a flat curve it points along +x.
            Vector3 normal = new Vector3(t1 * (maxX - minX) + minX, y1) - new Vector3(offset.x, y);

            var dot = Mathf.Acos(Vector3.Dot(horizontal, normal.normalized)) * Mathf.Rad2Deg;
            var cross = Vector3.Cross(horizontal, normal);
            // Acos only gives 0 to 180 degrees, so a tangent sloping down (cross.z of 0 or less)
            // becomes 360 minus it. A 30-degree downward slope gives 330. A flat tangent gives
            // 360, which is the same as no turn.
            float angle = cross.z > 0 ? dot : 360 - dot;

            // The quad is rotated first and then lifted by y, then moved back to its place.
            matrix = Matrix4x4.TRS(new Vector3(0, y, 0), Quaternion.Euler(0, 0, angle), Vector3.one);

            vertices[matIndex][vertexIndex] = matrix.MultiplyPoint3x4(vertices[matIndex][vertexIndex]);
            vertices[matIndex][vertexIndex + 1] = matrix.MultiplyPoint3x4(vertices[matIndex][vertexIndex + 1]);
            vertices[matIndex][vertexIndex + 2] = matrix.MultiplyPoint3x4(vertices[matIndex][vertexIndex + 2]);
            vertices[matIndex][vertexIndex + 3] = matrix.MultiplyPoint3x4(vertices[matIndex][vertexIndex + 3]);

            vertices[matIndex][vertexIndex] += offset;
            vertices[matIndex][vertexIndex + 1] += offset;
            vertices[matIndex][vertexIndex + 2] += offset;
            vertices[matIndex][vertexIndex + 3] += offset;

            if (spacingAmount.Count > i)
            {
                vertices[matIndex][vertexIndex] += spacingAmount[i];
                vertices[matIndex][vertexIndex + 1] += spacingAmount[i];
                vertices[matIndex][vertexIndex + 2] += spacingAmount[i];
                vertices[matIndex][vertexIndex + 3] += spacingAmount[i];
            }
            if (distortions.Count > i)
            {
                // Each distortion array moves the four corners on their own, so it needs at least
                // four entries.
                vertices[matIndex][vertexIndex] += distortions[i][0];
                vertices[matIndex][vertexIndex + 1] += distortions[i][1];
                vertices[matIndex][vertexIndex + 2] += distortions[i][2];
                vertices[matIndex][vertexIndex + 3] += distortions[i][3];
            }

            if (animations.Count > i)
            {
                vertices[matIndex][vertexIndex] += animations[i];
                vertices[matIndex][vertexIndex + 1] += animations[i];
                vertices[matIndex][vertexIndex + 2] += animations[i];
                vertices[matIndex][vertexIndex + 3] += animations[i];
            }

            // Only the main text in play mode takes letters from the pool; the outline and glow
            // only bend.
            if (theText == ThisText && Application.isPlaying)
            {
                LetterAnimator animator = GetAnimatorFromPool(textInfo.characterInfo[i].character.ToString());
                // The letter is placed at the glyph's centre after every offset, averaged from
                // corners 0 and 2, and this value is set as its world position.
                float newX = (vertices[matIndex][vertexIndex].x + vertices[matIndex][vertexIndex + 2].x) / 2;
                float newY = (vertices[matIndex][vertexIndex].y + vertices[matIndex][vertexIndex + 2].y) / 2;
                if (float.IsNaN(newX))
                {
                    newX = 0.0f;
                }
                if (float.IsNaN(newY))
                {
                    newY = 0.0f;
                }
                animator.transform.position = new Vector3(newX, newY, 0);
            }
        }
        theText.UpdateVertexData();
    }

    /// <summary>
    /// Rebuilding the mesh first drops the bend from SetVerts, so during letter animation the plain
    /// layout plus the letter transforms is what shows.
    /// </summary>
    void AnimateVerticies(TMPro.TextMeshPro theText, List<Vector3> positions, List<Vector3> rotations, List<Vector3> scales)
    {
        theText.ForceMeshUpdate();
        var textInfo = theText.textInfo;

        Vector3[][] vertices = new Vector3[textInfo.meshInfo.Length][];
        for (int i = 0; i < textInfo.characterInfo.Length; i++)
        {
            if (!textInfo.characterInfo[i].isVisible)
                continue;

            int vertexIndex = textInfo.characterInfo[i].vertexIndex;
            int matIndex = textInfo.characterInfo[i].materialReferenceIndex;
            vertices[matIndex] = textInfo.meshInfo[matIndex].vertices;

            if (positions.Count > i)
            {
                Debug.Log(positions[i].x);
                vertices[matIndex][vertexIndex] += positions[i];
                vertices[matIndex][vertexIndex + 1] += positions[i];
                vertices[matIndex][vertexIndex + 2] += positions[i];
                vertices[matIndex][vertexIndex + 3] += positions[i];
            }

            // Rotation and scale come after the translation, so they pivot on the mesh origin and
            // not on the glyph. With (0,0,90), a corner at (1,0) moves to (0,1).
            if (rotations.Count > i)
            {
                Quaternion rotation = new Quaternion();
                rotation.eulerAngles = rotations[i];
                vertices[matIndex][vertexIndex] = rotation * vertices[matIndex][vertexIndex];
                vertices[matIndex][vertexIndex + 1] = rotation * vertices[matIndex][vertexIndex + 1];
                vertices[matIndex][vertexIndex + 2] = rotation * vertices[matIndex][vertexIndex + 2];
                vertices[matIndex][vertexIndex + 3] = rotation * vertices[matIndex][vertexIndex + 3];
            }

            if (scales.Count > i)
            {
                vertices[matIndex][vertexIndex].x *= scales[i].x;
                vertices[matIndex][vertexIndex].y *= scales[i].y;
                vertices[matIndex][vertexIndex].z *= scales[i].z;
                vertices[matIndex][vertexIndex + 1].x *= scales[i].x;
                vertices[matIndex][vertexIndex + 1].y *= scales[i].y;
                vertices[matIndex][vertexIndex + 1].z *= scales[i].z;
                vertices[matIndex][vertexIndex + 2].x *= scales[i].x;
                vertices[matIndex][vertexIndex + 2].y *= scales[i].y;
                vertices[matIndex][vertexIndex + 2].z *= scales[i].z;
                vertices[matIndex][vertexIndex + 3].x *= scales[i].x;
                vertices[matIndex][vertexIndex + 3].y *= scales[i].y;
                vertices[matIndex][vertexIndex + 3].z *= scales[i].z;
            }
        }
        theText.UpdateVertexData();
    }

    #region Pool Helpers

    /// <summary>
    /// Linear scan for the first entry that is not in use; it is re-initialised with this word's
    /// controller and renamed. A new entry is made only when none are free.
    /// </summary>
    LetterAnimator GetAnimatorFromPool(string letter)
    {
        LetterAnimator anim = null;
        bool found = false;
        for (int i = 0; i < _letterAnimators.Count; i++)
        {
            if (!_letterAnimators[i].InUse)
            {
                anim = _letterAnimators[i];
                anim.Init(_thisAnim.runtimeAnimatorController);
                anim.gameObject.name = "Animator_" + letter;
                found = true;
                break;
            }
        }
        if (!found)
        {
            anim = AddAnimatorToPool(letter);
        }
        return anim;
    }

    LetterAnimator AddAnimatorToPool(string letter)
    {
        // The new letter object is a sibling of this word, so moving the word does not carry the
        // letters with it.
        GameObject letterAnimGO = new GameObject("Animator_" + letter);
        letterAnimGO.transform.SetParent(_thisTransform.parent);
        LetterAnimator letterAnim = letterAnimGO.AddComponent<LetterAnimator>();
        letterAnim.Init(_thisAnim.runtimeAnimatorController);
        _letterAnimators.Add(letterAnim);
        return letterAnim;
    }

    /// <summary>
    /// Without erase this only marks the letter free. With erase it also removes the letter from
    /// the pool and destroys it at once, which is why callers walking the list go backwards.
    /// </summary>
    void ReturnToPool(LetterAnimator anim, bool erase = false)
    {
        anim.DeInit();
        if (erase)
        {
            _letterAnimators.Remove(anim);
            DestroyImmediate(anim.gameObject);
        }
    }

    #endregion

    #region Orientation Helpers

    public void UpdateOrientation(Vector2 offset)
    {
        OffsetTransform.localPosition = new Vector3(offset.x, offset.y, 0f);
    }

    #endregion

    #region SetUp OLD

    /// <summary>
    /// Wraps each character that is not whitespace in a font tag naming a per-letter material. For
    /// "Hi x" the materials are "Mat_cap_H", "Mat_i" and "Mat_x", and the space is copied as is.
    /// Null or empty input gives an empty string.
    /// </summary>
    string SetupWord(string word)
    {
        string wordToSet = string.Empty;
        if (!string.IsNullOrEmpty(word))
        {
            for (int i = 0; i < word.Length; i++)
            {
                if (char.IsWhiteSpace(word[i]))
                {
                    wordToSet += word[i];
                }
                else
                {
                    string current = "Mat_";
                    if (char.IsUpper(word[i]))
                    {
                        current += "cap_";
                    }

                    current += word[i];
                    wordToSet += "<font=\"" + ThisText.font.name + "\" material=\"" + current + "\">" + word[i] + "</font>";
                }
            }
        }
        return wordToSet;
    }
    #endregion
}
