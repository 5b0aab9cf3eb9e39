/*
 * Builds one or two on-screen celebration words from per-game settings stored as JSON text assets,
 * and keeps them placed for the current screen orientation. Setup makes a holder transform and a
 * pool of word objects instantiated from the selected prefab, then loads a table that holds, for
 * each game ID, one CelebrationData per GameFeedbackTextOptions value. GenerateWord looks up the
 * entry for the current game and selection and passes its text, animation, per-letter spacing,
 * offsets and vertex distortion to a pooled word. It repeats this for a second word when the entry
 * asks for two. The Data table is shared state: GenerateWord and the orientation handler both
 * index it by the position ConvertFeeback returns. SaveData writes the edited table back into the
 * Resources folder under Application.dataPath, merging it with the entries already stored there.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The hidden serialized fields below are saved with the object, so a later Setup can find the
/// existing holder and pooled words instead of starting from nothing.
/// </summary>
public class CelebrationTextSystem : SingletonGameObject<CelebrationTextSystem> {
   /// <summary>
   /// AddObjToPool indexes this list by CurrentFont, and each prefab must carry a CelebrationWord
   /// component.
   /// </summary>
   public List<GameObject> WordPrefabs;

   /// <summary>
   /// Guards Setup so that the pool and the data are built once; OnEnable and ReloadSystem clear it
   /// to force a rebuild.
   /// </summary>
   [HideInInspector][SerializeField]
   private bool _isSetup = false;
   public bool IsSetup { get { return _isSetup; } }

   [HideInInspector][SerializeField]private int _poolMinSize;
   /// <summary>
   /// Parent transform for every pooled word; Setup recreates it whenever the reference is lost.
   /// </summary>
   [HideInInspector][SerializeField]private Transform _holder;
   [HideInInspector][SerializeField]
   private List<CelebrationWord> _pool;

   /// <summary>
   /// The first word shown; it is taken from the pool by GenerateWord and cleared by ResetWord.
   /// </summary>
   private CelebrationWord _currentWord{ get; set; }
   public CelebrationWord CurrentWord { get { return _currentWord; } }
   /// <summary>
   /// The second word, taken from the pool only when the selected entry has Use2Words set.
   /// </summary>
   private CelebrationWord _currentWord2;

   public GameFeedbackTextOptions CurrentWordSelection;
   /// <summary>
   /// The key is a game ID, and the list position is ConvertFeeback(option); LoadData fills each
   /// list in enum order so that these positions line up.
   /// </summary>
   public Dictionary<string, List<CelebrationData>> Data;
	/// <summary>
	/// While true, Update rebuilds the word every frame, which is what makes the Time.time-based
	/// SineWave offsets move.
	/// </summary>
	public bool AnimateWord;
   /// <summary>
   /// Filled from the word animator's parameter names on the first GenerateWord after it is null;
   /// the loop starts at index 1, so slot 0 stays null.
   /// </summary>
   public string[] AnimationIDs;
   /// <summary>
   /// Also indexes GameIDs in SwapFonts, so one number selects both the prefab and the game's data
   /// set.
   /// </summary>
   public int CurrentFont;
   /// <summary>
   /// Each ID must have a matching CelebrationData_&lt;ID&gt; text asset under Resources, which
   /// LoadData and SaveData both load.
   /// </summary>
   public string[] GameIDs;
   private string _currentGameID;
   private bool _isLandscape;

   private float _masterAlphaControl = 1f;
   public float MasterAlphaControl {
      get { return _masterAlphaControl; }
      // The value is pushed to any words that exist now; words taken from the pool later are not
      // given it here.
      set {
         _masterAlphaControl = value;
         if (_currentWord != null) {
            _currentWord.MasterAlphaControl = _masterAlphaControl;
         }
         if (_currentWord2 != null) {
            _currentWord2.MasterAlphaControl = _masterAlphaControl;
         }
      }
   }

   /// <summary>
   /// Clearing _isSetup makes GenerateWord's Setup rebuild the pool and reload the data. The
   /// ResetWord that follows then destroys every pooled word, so the pool is left empty and no word
   /// is shown until the next GenerateWord.
   /// </summary>
   private void OnEnable() {
      _isSetup = false;
      // Subscribes so that live words move to their landscape or portrait offsets; OnDestroy
      // removes the listener.
      Events.Instance.AddListener<UIOrientationChangedEvent>(HandleOrientationChange, false);
      GenerateWord ();
      ResetWord ();
   }

   private void OnDestroy() {
      Events.Instance.RemoveListener<UIOrientationChangedEvent>(HandleOrientationChange);
   }

   public void Setup () {
      // Orientation is re-read on every call, even when setup is already done, and only
      // LandscapeLeft counts as landscape. With no GameCanvas, the previous value is kept.
      if (GameCanvas.Exists) {
         _isLandscape =
            GameCanvas.Instance.CurrentOrientation == ScreenOrientation.LandscapeLeft;
      }

      if (!_isSetup) {

         // A stray child named Holder is destroyed before a new one is made, so a lost reference
         // does not leave duplicate holders.
         if (_holder == null) {
            if (transform.Find ("Holder") != null)
               DestroyImmediate (transform.Find ("Holder").gameObject);
            _holder = new GameObject ("Holder").transform;
            _holder.SetParent (transform);
            _holder.localPosition = Vector3.zero;
            _holder.localScale = Vector3.one;
         }

         // Falls back to two built-in IDs when none are configured, so that GameIDs[0] below and
         // the data loops have something to use.
         if (GameIDs == null || GameIDs.Length < 1) {
            GameIDs = new string[] { "Pantheon", "TravelBlast"};
         }

         // Only chooses the first ID when none is selected yet; SwapFonts sets a different one.
         if (string.IsNullOrEmpty (_currentGameID)) {
            _currentGameID = GameIDs [0];
         }	

         // The pool is rebuilt before the data is loaded, and _isSetup is set last, so an
         // exception in either step leaves the next call to retry.
         GeneratePool ();
         LoadData ();
         _isSetup = true;
      }
   }

   void Update () {
      if (AnimateWord) {
         GenerateWord ();
      }
   }

   /// <summary>
   /// Plays the animation on whichever words currently exist and passes gbAnim, possibly null,
   /// through to each.
   /// </summary>
   public void AnimateGeneratedWords (GameBoardAnimator gbAnim = null) {
      if (_currentWord != null) {
         _currentWord.PlayAnimation (gbAnim);
      }

      if (_currentWord2 != null) {
         _currentWord2.PlayAnimation (gbAnim);
      }
   }

   /// <summary>
   /// Each call first destroys the previous words through ResetWord and then takes a fresh word
   /// from the now empty pool, so nothing is reused across calls. Every value below comes from the
   /// same entry, Data[_currentGameID][ConvertFeeback(CurrentWordSelection)], with landscape
   /// variants chosen by _isLandscape.
   /// </summary>
   public void GenerateWord () {
      Setup ();
      ResetWord ();
      _currentWord = GetObjFromPool ();

      // Runs once per reset of AnimationIDs, using the animator of the word just taken.
      if (AnimationIDs == null) {
         AnimationIDs = new string[_currentWord.TheAnim.parameterCount];
         for (int i = 1; i < AnimationIDs.Length; i++) {
            AnimationIDs [i] = _currentWord.TheAnim.GetParameter (i).name;
         }
      }
	  
      // When there is no entry, the word has already been taken from the pool but gets no text,
      // animation or layout.
      if (Data == null || Data[_currentGameID] == null || Data[_currentGameID][ConvertFeeback(CurrentWordSelection)] == null) {
         return;
      }
      // Animation is configured before the text is set.
      _currentWord.SetAnimation (Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].AnimationID, Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].AnimationDelays, Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].AnimateWord);
      // The fifth argument is false for the first word and true for the second one further down;
      // the offset vector chooses the landscape or portrait master offsets.
      _currentWord.SetText (Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].Word, _isLandscape ? Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].FontSizeLandscape : Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].FontSize, _isLandscape ? Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].FontKernLandscape : Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].FontKern, Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].Use2Words, false, new Vector2 (_isLandscape ? Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].MasterOffsetXLandscape : Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].MasterOffsetX,
                                                                                 _isLandscape ? Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].MasterOffsetYLandscape : Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].MasterOffsetY), true);
      List<Vector3> spacings = new List<Vector3> ();
      List<Vector3> offsets = new List<Vector3> ();
      List<Vector3[]> distortions = new List<Vector3[]> ();
      AnimationCurve curve = null;
      // With SineWave, letter i is raised by sin(i * Time.time). For example, at Time.time 2,
      // letter 0 stays at 0 and letter 1 gets about 0.909. Every other animation type gives each
      // letter a zero offset.
      for (int i = 0; i < Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].Word.Length; i++) {
         switch (Data[_currentGameID] [ConvertFeeback (CurrentWordSelection)].Animations) {
         case LetterAnimations.SineWave:
            offsets.Add (new Vector3 (0, Mathf.Sin (i * Time.time), 0));
            break;
         default:
            offsets.Add (new Vector3 (0, 0, 0));
            break;
         }
      }

      // With UniversalSpacing, every letter gets 0 extra x spacing. Without it, Spacings[i] is
      // read for each letter, so Spacings needs at least Word.Length values.
      for (int i = 0; i < Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].Word.Length; i++) {
         spacings.Add (new Vector3 (Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].UniversalSpacing ? 0 :                                        Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].Spacings [i], 0, 0));
      }

      // Text bounds are read after SetText, so the distortion scales with the rendered height of
      // the new word.
      float height = _currentWord.ThisText.bounds.size.y;
      float distortion = height * Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].DistortionAmount;
      for (int i = 0; i < Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].Word.Length; i++) {
         // place runs from 0 toward 1 across the word. For Word.Length 4 and distortion 2, letter
         // 1 has place 0.25, so posDist = 2*0.25/4 = 0.125 and negDist = 2*0.75/4 = 0.375.
         float place = i / (float)Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].Word.Length;
         float leftPlace = 1 - place;
         float posDist = (distortion * place) / Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].Word.Length;
         float negDist = (distortion * leftPlace) / Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].Word.Length;
         // Each letter gets four vertex y offsets in the pattern +d, -d, -d, +d. The SkewLeft pair
         // uses negDist, which shrinks along the word, and the SkewRight pair uses posDist, which
         // grows. The Jitter pair switches halfway, and every other layout gets zeros.
         switch (Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].LayoutType) {
         case LetterLayoutType.SkewLeft:
         case LetterLayoutType.Alternating:
            distortions.Add (new Vector3[] {
               new Vector3 (0, negDist, 0),
               new Vector3 (0, -negDist, 0),
               new Vector3 (0, -negDist, 0),
               new Vector3 (0, negDist, 0),
			});
            break;
         case LetterLayoutType.SkewRight:
         case LetterLayoutType.AntiAlternating:
            distortions.Add (new Vector3[] {
               new Vector3 (0, posDist, 0),
               new Vector3 (0, -posDist, 0),
               new Vector3 (0, -posDist, 0),
               new Vector3 (0, posDist, 0),
			});
            break;
         case LetterLayoutType.Jitter:
         case LetterLayoutType.Wave:
            // For a 5-letter word, letters 3 and 4 (place 0.6 and 0.8) take posDist, while letters
            // 0 to 2 take negDist.
            if (place >= 0.5f) {
               distortions.Add (new Vector3[] {
                  new Vector3 (0, posDist, 0),
                  new Vector3 (0, -posDist, 0),
                  new Vector3 (0, -posDist, 0),
                  new Vector3 (0, posDist, 0),
					});
            } else if (place < 0.5f) {
               distortions.Add (new Vector3[] {
                  new Vector3 (0, negDist, 0),
                  new Vector3 (0, -negDist, 0),
                  new Vector3 (0, -negDist, 0),
                  new Vector3 (0, negDist, 0),
					});
            }
            break;
         default:
            distortions.Add (new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero });
            break;
         }
      }

      // Only these four layouts bend with the entry's stored Curve; every other layout gets a flat
      // curve that is zero at both ends.
      switch (Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].LayoutType) {
      case LetterLayoutType.Jitter:
      case LetterLayoutType.Curved:
      case LetterLayoutType.Alternating:
      case LetterLayoutType.AntiAlternating:
         curve = Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].Curve;
         break;
      default:
         curve = new AnimationCurve (new Keyframe (0f, 0f), new Keyframe (1, 0f));
         break;
      }
	  
      // Spacings, distortions and offsets each hold one element per letter, in letter order.
      _currentWord.SetVerts (spacings,
                             distortions,
                             curve,
                             Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].CurveAmount, offsets);
      // The second word repeats the same steps with the entry's "2" fields and takes another word
      // from the pool.
      if (Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].Use2Words) {
         _currentWord2 = GetObjFromPool ();
         _currentWord2.SetAnimation (Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].AnimationID2, Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].AnimationDelays2, Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].AnimateWord2);
         _currentWord2.SetText (Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].Word2, _isLandscape ? Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].FontSize2Landscape : Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].FontSize2, _isLandscape ? Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].FontKern2Landscape : Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].FontKern2, Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].Use2Words, true, new Vector2 (_isLandscape ? Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].MasterOffsetX2Landscape : Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].MasterOffsetX2,
                                                                                  _isLandscape ? Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].MasterOffsetY2Landscape : Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].MasterOffsetY2), true);

         List<Vector3> spacings2 = new List<Vector3> ();
         List<Vector3> offsets2 = new List<Vector3> ();
         List<Vector3[]> distortions2 = new List<Vector3[]> ();
         AnimationCurve curve2 = null;
         // A null Word2 skips the per-letter loops, so SetVerts below receives empty lists.
         if (Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].Word2 != null)
         {
            for (int i = 0; i < Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].Word2.Length; i++) {
               switch (Data[_currentGameID] [ConvertFeeback (CurrentWordSelection)].Animations2) {
               case LetterAnimations.SineWave:
                  offsets2.Add (new Vector3 (0, Mathf.Sin (i * Time.time), 0));
                  break;
               default:
                  offsets2.Add (new Vector3 (0, 0, 0));
                  break;
               }
            }

            for (int i = 0; i < Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].Word2.Length; i++) {
               spacings2.Add (new Vector3 (Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].UniversalSpacing2 ? 0 :                                             Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].Spacings2 [i], 0, 0));
            }

            float height2 = _currentWord2.ThisText.bounds.size.y;
            float distortion2 = height2 * Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].DistortionAmount2;
            for (int i = 0; i < Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].Word2.Length; i++) {
               float place = i / (float)Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].Word2.Length;
               float leftPlace = 1 - place;
               float posDist = (distortion2 * place) / Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].Word2.Length;
               float negDist = (distortion2 * leftPlace) / Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].Word2.Length;
               switch (Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].LayoutType2) {
               case LetterLayoutType.SkewLeft:
               case LetterLayoutType.Alternating:
                  distortions2.Add (new Vector3[] {
                     new Vector3 (0, negDist, 0),
                     new Vector3 (0, -negDist, 0),
                     new Vector3 (0, -negDist, 0),
                     new Vector3 (0, negDist, 0),
					});
                  break;
               case LetterLayoutType.SkewRight:
               case LetterLayoutType.AntiAlternating:
                  distortions2.Add (new Vector3[] {
                     new Vector3 (0, posDist, 0),
                     new Vector3 (0, -posDist, 0),
                     new Vector3 (0, -posDist, 0),
                     new Vector3 (0, posDist, 0),
					});
                  break;
               case LetterLayoutType.Jitter:
               case LetterLayoutType.Wave:
                  if (place >= 0.5f) {
                     distortions2.Add (new Vector3[] {
                        new Vector3 (0, posDist, 0),
                        new Vector3 (0, -posDist, 0),
                        new Vector3 (0, -posDist, 0),
                        new Vector3 (0, posDist, 0),
						});
                  } else if (place < 0.5f) {
                     distortions2.Add (new Vector3[] {
                        new Vector3 (0, negDist, 0),
                        new Vector3 (0, -negDist, 0),
                        new Vector3 (0, -negDist, 0),
                        new Vector3 (0, negDist, 0),
						});
                  }
                  break;
               default:
                  distortions2.Add (new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero });
                  break;
               }
            }
         }

         // The same curve rule as for the first word, driven by LayoutType2.
         switch (Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].LayoutType2) {
         case LetterLayoutType.Jitter:
         case LetterLayoutType.Curved:
         case LetterLayoutType.Alternating:
         case LetterLayoutType.AntiAlternating:
            curve2 = Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].Curve2;
            break;
         default:
            curve2 = new AnimationCurve (new Keyframe (0f, 0f), new Keyframe (1f, 0f));
            break;
         }

         _currentWord2.SetVerts (spacings2, distortions2, curve2, Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].CurveAmount2, offsets2);
      }
   }

   /// <summary>
   /// Deinitialises and then destroys every pooled word and clears both current references;
   /// GenerateWord and GeneratePool rely on this to start from an empty pool.
   /// </summary>
   private void ResetWord() {
      if (_pool != null) {
         for (int i = 0; i < _pool.Count; i++) {
            if (_pool [i] != null) {
               _pool [i].DeInit (null);
            }
         }
      }
      _currentWord = null;
      _currentWord2 = null;

      CleanPool ();
   }

   /// <summary>
   /// DestroyImmediate is used so that the words are removed at once, including when this runs
   /// outside play mode.
   /// </summary>
   private void CleanPool () {
      for (int i = 0; i < _pool.Count; i++) {
         if (_pool [i] != null) {
            DestroyImmediate (_pool [i].gameObject);
         }
      }
      _pool.Clear ();
   }

   /// <summary>
   /// Always resets the pool to exactly two fresh, deinitialised words, after destroying the words
   /// of the earlier pool.
   /// </summary>
   private void GeneratePool () {
      _poolMinSize = 2;
      ResetWord ();
      _pool = new List<CelebrationWord> ();
      for (int i = 0; i < _poolMinSize; i++) {
         AddObjToPool ().DeInit (null);
      }
   }

   /// <summary>
   /// Returns the first non-null entry whose InUse is false, after calling Init on it. If there is
   /// none, the pool grows by one through AddObjToPool, so a word is always returned.
   /// </summary>
   private CelebrationWord GetObjFromPool () {
      CelebrationWord retObj = null;
      for (int i = 0; i < _pool.Count; i++) {
         if (_pool [i] != null && !_pool [i].InUse) {
            retObj = _pool [i];
            _pool [i].Init ();
            break;
         }
      }

      if (retObj == null) {
         retObj = AddObjToPool ();
      }
      return retObj;
   }

   /// <summary>
   /// Only deinitialises the word; it stays in the list for reuse.
   /// </summary>
   private void ReturnObjToPool (CelebrationWord obj) {
      obj.DeInit (null);
   }

   /// <summary>
   /// The new word is created from the prefab chosen by CurrentFont, initialised, parented under
   /// the holder and appended to the pool.
   /// </summary>
   private CelebrationWord AddObjToPool () {
      var obj = Instantiate (WordPrefabs [CurrentFont], Vector3.zero, Quaternion.identity);
      CelebrationWord newObj = obj.GetComponent<CelebrationWord> ();
      newObj.Init ();
      newObj.CachedTransform.SetParent (_holder);
      _pool.Add (newObj);
      return newObj;
   }

#region Editor Support
   /// <summary>
   /// Destroys the pooled words and clears AnimationIDs so that the next GenerateWord re-reads the
   /// parameter names. It then forces Setup, which rebuilds the pool and reloads Data from the
   /// assets, discarding any unsaved edits in Data.
   /// </summary>
   public void ReloadSystem () {
      CleanPool ();
      AnimationIDs = null;
      _isSetup = false;
      Setup ();
   }

   /// <summary>
   /// Uses CurrentFont as an index into GameIDs. For example, CurrentFont 1 selects the second game
   /// ID as well as the second prefab, and the chosen ID is returned.
   /// </summary>
   public string SwapFonts () {
      if (!_isSetup)
         Setup ();
      _currentGameID = GameIDs [CurrentFont];
      ReloadSystem ();
      return _currentGameID;
   }

   /// <summary>
   /// Returns the option's position in Enum.GetValues order, which is sorted by underlying value,
   /// and 0 when it is not found. LoadData builds each list with Enum.GetNames, which uses the same
   /// order, so the position matches the list index.
   /// </summary>
   public int ConvertFeeback (GameFeedbackTextOptions item) {
      int retInt = 0;
      GameFeedbackTextOptions[] items = (GameFeedbackTextOptions[])Enum.GetValues (typeof(GameFeedbackTextOptions));

      for (int i = 0; i < items.Length; i++) {
         if (items [i] == item) {
            retInt = i; break;
         }
      }
      return retInt;
   }

	/// <summary>
	/// For each game ID, the stored JSON is read, the entries from Data are written over it by ID,
	/// keys that are not in Data are kept, and the result is written to the .txt file in the
	/// project's Resources folder.
	/// </summary>
	public void SaveData() {
		for (int j = 0; j < GameIDs.Length; j++) {
			var loadedData = Resources.Load ("Redemption/CelebrationText/CelebrationData_" + GameIDs [j]) as TextAsset;
			var storedEntries = JsonConvert.DeserializeObject<Dictionary<string, object>> (loadedData.text);

			// An asset whose JSON deserializes to null starts a new dictionary. Add throws there
			// on a repeated ID, while the other branch's indexer keeps the last value.
			if (storedEntries == null) {
				storedEntries = new Dictionary<string, object> ();
				for (int i = 0; i < Data [GameIDs [j]].Count; i++) {
					storedEntries.Add (Data [GameIDs [j]] [i].ID, Data [GameIDs [j]] [i]);
				}
			} else {
				for (int i = 0; i < Data [GameIDs [j]].Count; i++) {
					storedEntries [Data [GameIDs [j]] [i].ID] = Data [GameIDs [j]] [i];
				}
			}
			string text = JsonConvert.SerializeObject (storedEntries);
			File.WriteAllText (Application.dataPath + "/Resources/Redemption/CelebrationText/CelebrationData_" + GameIDs [j] + ".txt", text);
		}
	}

	/// <summary>
	/// Each game first gets one default entry per enum name, in enum order, so every selection has
	/// an entry. Stored entries then replace the default whose ID equals their key, and stored keys
	/// with no matching name are ignored.
	/// </summary>
	private void LoadData() {
		if (Data == null) {
			Data = new Dictionary<string, List<CelebrationData>> ();
		}
		Data.Clear ();
		var names = Enum.GetNames(typeof(GameFeedbackTextOptions));

		for (int j = 0; j < GameIDs.Length; j++) {
			Data.Add (GameIDs [j], new List<CelebrationData> ());
			for (int i = 0; i < names.Length; i++) {
				Data [GameIDs [j]].Add (new CelebrationData (names[i]));
			}
		}

		for (int j = 0; j < GameIDs.Length; j++) {
			var loadedData = Resources.Load ("Redemption/CelebrationText/CelebrationData_" + GameIDs [j]) as TextAsset;
			var storedEntries = JsonConvert.DeserializeObject<Dictionary<string, object>> (loadedData.text);

			if (storedEntries != null) {
				foreach (string key in storedEntries.Keys) {
					// Each stored value is turned back into JSON text and parsed into a plain
					// dictionary before PrirodorDeserializer reads its fields.
					var d = PrirodorDeserializer (JsonConvert.DeserializeObject<Dictionary<string, object>> (storedEntries [key].ToString ()));
					for (int i = 0; i < Data [GameIDs [j]].Count; i++) {
						if (Data [GameIDs [j]] [i].ID == key) {
							Data [GameIDs [j]] [i] = new CelebrationData (d, key);
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Use2Words is optional and defaults to false. Every other key read here must be present,
	/// because the dictionary indexer throws for a missing key.
	/// </summary>
	private CelebrationData PrirodorDeserializer(Dictionary<string, object> data) {
		bool use2words = false;
		if (data.ContainsKey ("Use2Words")) {
			use2words = Convert.ToBoolean (data ["Use2Words"]);
		}
		var word = Convert.ToString (data ["Word"]);
		var word2 = Convert.ToString (data ["Word2"]);

		var fontsize = Convert.ToSingle (data ["FontSize"]);
		var fontsize2 = Convert.ToSingle (data ["FontSize2"]);
		var fontsizelandscape = Convert.ToSingle (data ["FontSizeLandscape"]);
		var fontsize2landscape = Convert.ToSingle (data ["FontSize2Landscape"]);

		var fontkern = Convert.ToSingle (data ["FontKern"]);
		var fontkern2 = Convert.ToSingle (data ["FontKern2"]);
		var fontkernlandscape = Convert.ToSingle (data ["FontKernLandscape"]);
		var fontkern2landscape = Convert.ToSingle (data ["FontKern2Landscape"]);

		var universalspacing = Convert.ToBoolean (data ["UniversalSpacing"]);
		var universalspacing2 = Convert.ToBoolean (data ["UniversalSpacing2"]);
		List<float> spacings = new List<float> ();
		// A JSON null leaves an empty list; otherwise the array text is parsed into floats. The
		// same rule applies to Spacings2 and both delay lists.
		if (data ["Spacings"] != null) {
			spacings = JsonConvert.DeserializeObject<List<float>> (data ["Spacings"].ToString());
		}
		List<float> spacings2 = new List<float> ();
		if (data ["Spacings2"] != null) {
			spacings2 = JsonConvert.DeserializeObject<List<float>> (data ["Spacings2"].ToString());
		}

		// Layout and animation types are stored as integers and cast without a range check.
		var layouttype = (LetterLayoutType)Convert.ToInt32 (data ["LayoutType"]);
		var layouttype2 = (LetterLayoutType)Convert.ToInt32 (data ["LayoutType2"]);
		var distortionamount = Convert.ToSingle (data ["DistortionAmount"]);
		var distortionamount2 = Convert.ToSingle (data ["DistortionAmount2"]);
		// Without a stored curve, the entry gets a curve that has no keys.
		AnimationCurve curve = new AnimationCurve ();
		if (data ["Curve"] != null) {
			curve = GetCurve (JsonConvert.DeserializeObject<Dictionary<string, object>> (data ["Curve"].ToString()));
		}
		AnimationCurve curve2 = new AnimationCurve ();
		if (data ["Curve2"] != null) {
			curve2 = GetCurve (JsonConvert.DeserializeObject<Dictionary<string, object>> (data ["Curve2"].ToString()));
		}

		var curveamount = Convert.ToSingle (data ["CurveAmount"]);
		var curveamount2 = Convert.ToSingle (data ["CurveAmount2"]);
		var animations = (LetterAnimations)Convert.ToInt32 (data ["Animations"]);
		var animations2 = (LetterAnimations)Convert.ToInt32 (data ["Animations2"]);

		var animationid = Convert.ToInt32 (data ["AnimationID"]);
		var animationid2 = Convert.ToInt32 (data ["AnimationID2"]);
		List<float> animationdelays = new List<float> ();
		if (data ["AnimationDelays"] != null) {
			animationdelays = JsonConvert.DeserializeObject<List<float>> (data ["AnimationDelays"].ToString());
		}
		List<float> animationdelays2 = new List<float> ();
		if (data ["AnimationDelays2"] != null) {
			animationdelays2 = JsonConvert.DeserializeObject<List<float>> (data ["AnimationDelays2"].ToString());
		}	
		var animatetoggle = Convert.ToBoolean (data ["AnimateWord"]);
		var animatetoggle2 = Convert.ToBoolean (data ["AnimateWord2"]);

		var masterOffsetX = Convert.ToSingle (data ["MasterOffsetX"]);
		var masterOffsetX2 = Convert.ToSingle (data ["MasterOffsetX2"]);
		var masterOffsetXLandscape = Convert.ToSingle (data ["MasterOffsetXLandscape"]);
		var masterOffsetX2Landscape = Convert.ToSingle (data ["MasterOffsetX2Landscape"]);

		var masterOffsetY = Convert.ToSingle (data ["MasterOffsetY"]);
		var masterOffsetY2 = Convert.ToSingle (data ["MasterOffsetY2"]);
		var masterOffsetYLandscape = Convert.ToSingle (data ["MasterOffsetYLandscape"]);
		var masterOffsetY2Landscape = Convert.ToSingle (data ["MasterOffsetY2Landscape"]);

		return new CelebrationData ()
		{
			Use2Words = use2words, Word = word, Word2 = word2,
			FontSize = fontsize, FontSize2 = fontsize2, FontSizeLandscape = fontsizelandscape, FontSize2Landscape = fontsize2landscape,
			FontKern = fontkern, FontKern2 = fontkern2, FontKernLandscape = fontkernlandscape, FontKern2Landscape = fontkern2landscape,
			UniversalSpacing = universalspacing, UniversalSpacing2 = universalspacing2, Spacings = spacings, Spacings2 = spacings2,
			LayoutType = layouttype, LayoutType2 = layouttype2, DistortionAmount = distortionamount, DistortionAmount2 = distortionamount2,
			Curve = curve, Curve2 = curve2, CurveAmount = curveamount, CurveAmount2 = curveamount2, 
			Animations = animations, Animations2 = animations2,
			AnimationID = animationid, AnimationID2 = animationid2,
			AnimationDelays = animationdelays, AnimationDelays2 = animationdelays2,
			AnimateWord = animatetoggle, AnimateWord2 = animatetoggle2,
			MasterOffsetX = masterOffsetX, MasterOffsetX2 = masterOffsetX2, MasterOffsetXLandscape = masterOffsetXLandscape, MasterOffsetX2Landscape = masterOffsetX2Landscape, 
			MasterOffsetY = masterOffsetY, MasterOffsetY2 = masterOffsetY2, MasterOffsetYLandscape = masterOffsetYLandscape, MasterOffsetY2Landscape = masterOffsetY2Landscape
		};
	}

	/// <summary>
	/// Reads the "keys" array and builds one Keyframe from each object's time, value, inTangent and
	/// outTangent; any other fields in a key object are ignored.
	/// </summary>
	private AnimationCurve GetCurve(Dictionary<string,object> data) {
		List<Dictionary<string,object>> keyframes = JsonConvert.DeserializeObject<List<Dictionary<string,object>>>(data["keys"].ToString ());
		Keyframe[] keys = new Keyframe[keyframes.Count];
		for (int i = 0; i < keyframes.Count; i++) {
			Keyframe key = new Keyframe (Convert.ToSingle (keyframes [i] ["time"]), 
										Convert.ToSingle (keyframes [i] ["value"]),
										Convert.ToSingle (keyframes [i] ["inTangent"]),
										Convert.ToSingle (keyframes [i] ["outTangent"]));
			keys [i] = key;
		}
		return new AnimationCurve (keys);
	}
#endregion

	/// <summary>
	/// Only LandscapeLeft counts as landscape. Existing words are moved to the matching master
	/// offsets without being rebuilt, so font size and kerning keep the values chosen at the last
	/// GenerateWord.
	/// </summary>
	void HandleOrientationChange (UIOrientationChangedEvent evt)
	{
      _isLandscape = evt.NewOrientation == ScreenOrientation.LandscapeLeft;
      if (Data == null || Data[_currentGameID] == null || Data[_currentGameID][ConvertFeeback(CurrentWordSelection)] == null) {
         return;
      }

      if (_currentWord != null) {
         _currentWord.UpdateOrientation(new Vector2(_isLandscape ? Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].MasterOffsetXLandscape : Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].MasterOffsetX,
                                                     _isLandscape ? Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].MasterOffsetYLandscape : Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].MasterOffsetY));

         // _currentWord2 is built only if GenerateWord ran with a selection that has Use2Words set.
         if (Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].Use2Words && _currentWord2 != null) {
            _currentWord2.UpdateOrientation (new Vector2 (_isLandscape ? Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].MasterOffsetX2Landscape : Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].MasterOffsetX2,
                                                           _isLandscape ? Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].MasterOffsetY2Landscape : Data [_currentGameID] [ConvertFeeback (CurrentWordSelection)].MasterOffsetY2));
         }
      }
   }
}
