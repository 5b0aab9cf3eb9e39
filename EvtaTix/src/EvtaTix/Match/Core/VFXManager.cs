using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EvtaTix.Match.Core
{
    /// <summary>
    /// The board's visual effects: moves of pieces and of the board, hints, and short-lived
    /// effect objects (named after the effect) that remove themselves. Durations follow the
    /// board's timing constants, so the game waits for them as it would for the art.
    /// </summary>
    public class VFXManager : SingletonGameObject<VFXManager>
    {
        const float EffectLifetime = 1f;
        const float BonusIntroDuration = 0.5f;
        const float ColorWheelExplosionDuration = 0.5f;
        const float ObjectiveSplineDuration = 0.6f;

        readonly List<GameObject> _hints = new List<GameObject>();

        #region Board and piece moves
        /// <summary>
        /// Moves obj through the positions, each over its duration, then calls onComplete.
        /// </summary>
        public IEnumerator ScrollTo(GameObject obj, List<Vector3> positions, List<float> durations, Action onComplete)
        {
            for (int i = 0; i < positions.Count; i++)
            {
                float duration = i < durations.Count ? durations[i] : 0f;
                LeanTween.move(obj, positions[i], duration).setEase(LeanTweenType.easeInOutCubic);
                yield return new WaitForSeconds(duration);
            }
            if (onComplete != null)
            {
                onComplete();
            }
        }

        public void ScrollTo(GameObject obj, Vector3 position, float duration, Action onComplete)
        {
            LTDescr tween = LeanTween.move(obj, position, duration).setEase(LeanTweenType.easeInOutCubic);
            if (onComplete != null)
            {
                tween.setOnComplete(onComplete);
            }
        }

        /// <summary>
        /// Each piece moves to the other's place; reversed, they go there and back again.
        /// </summary>
        public IEnumerator SwapPiece(GameObject first, GameObject second, bool reverse)
        {
            Vector3 firstPosition = first.transform.position;
            Vector3 secondPosition = second.transform.position;
            float duration = Constants.Constants.MoveDuration;

            LeanTween.move(first, secondPosition, duration).setEase(LeanTweenType.easeOutSine);
            LeanTween.move(second, firstPosition, duration).setEase(LeanTweenType.easeOutSine);
            yield return new WaitForSeconds(duration);

            if (reverse)
            {
                LeanTween.move(first, firstPosition, duration).setEase(LeanTweenType.easeOutSine);
                LeanTween.move(second, secondPosition, duration).setEase(LeanTweenType.easeOutSine);
                yield return new WaitForSeconds(duration);
            }

            SettleInSlot(first);
            SettleInSlot(second);
        }

        /// <summary>
        /// The free swap booster's swap: the two pieces change places, however far apart.
        /// </summary>
        public IEnumerator FreeSwapItem(BoardBaseObject first, BoardBaseObject second)
        {
            yield return StartCoroutine(SwapPiece(first.gameObject, second.gameObject, false));
        }

        /// <summary>
        /// Moves every shuffled piece to its new slot, then calls onComplete.
        /// </summary>
        public IEnumerator ShufflePieces(Dictionary<BoardBaseObject, Slot> pieceSlots, Action onComplete)
        {
            float duration = Constants.Constants.MoveDuration * 2f;
            foreach (KeyValuePair<BoardBaseObject, Slot> pair in pieceSlots)
            {
                if (pair.Key != null && pair.Value != null)
                {
                    LeanTween.move(pair.Key.gameObject, pair.Value.transform.position, duration).setEase(LeanTweenType.easeInOutCubic);
                }
            }
            yield return new WaitForSeconds(duration);

            foreach (KeyValuePair<BoardBaseObject, Slot> pair in pieceSlots)
            {
                if (pair.Key != null && pair.Value != null)
                {
                    pair.Key.transform.SetParent(pair.Value.transform, true);
                }
            }
            if (onComplete != null)
            {
                onComplete();
            }
        }

        public void MovePieceTo(GameObject piece, Vector3 from, Vector3 to)
        {
            piece.transform.position = from;
            LeanTween.move(piece, to, Constants.Constants.MoveDuration).setEase(LeanTweenType.easeOutCubic);
        }
        #endregion

        #region Piece effects
        public GameObject InitBonusCreationEffect(Vector3 position, GameObject piece, int label)
        {
            return SpawnEffect("BonusCreationEffect" + label, position, EffectLifetime);
        }

        /// <summary>
        /// Plays the new bonus piece's intro; returns how long it lasts.
        /// </summary>
        public float BonusIntro(GameObject piece)
        {
            PlayAnimation(piece);
            return BonusIntroDuration;
        }

        public void InitSlotActivationFlash(List<Vector3> positions)
        {
            foreach (Vector3 position in positions)
            {
                SpawnEffect("SlotActivationFlash", position, EffectLifetime);
            }
        }

        public void ActivateMatchSix(GameObject piece)
        {
            PlayAnimation(piece);
        }

        public void ActivatePiece(GameObject piece)
        {
            PlayAnimation(piece);
        }

        public void InitTransformationFlash(Vector3 position, float delay)
        {
            StartCoroutine(SpawnEffectLater("TransformationFlash", position, delay));
        }

        /// <summary>
        /// A trail from the moves label to a piece that turns into a bonus after a win.
        /// </summary>
        public void InitPostLevelWinTrail(Vector3 from, Vector3 to)
        {
            float duration = Constants.Constants.PostLevelTrailDuration;
            GameObject trail = SpawnEffect("PostLevelWinTrail", from, duration);
            LeanTween.move(trail, to, duration).setEase(LeanTweenType.easeOutSine);
        }

        public void InitColorWheelGlow(Vector3 position)
        {
            SpawnEffect("ColorWheelGlow", position, EffectLifetime);
        }

        /// <summary>
        /// Plays the wheel's explosion after delay; returns how long the explosion lasts.
        /// </summary>
        public float InitColorWheelExplosion(Vector3 position, Animation animation, int layer, float delay)
        {
            StartCoroutine(PlayAfter(animation, delay));
            StartCoroutine(SpawnEffectLater("ColorWheelExplosion" + layer, position, delay));
            return ColorWheelExplosionDuration;
        }

        public void InitScoringTextEffect(string text, BoardPieceColor color, Vector3 position)
        {
            GameObject effect = SpawnEffect("ScoringText_" + color, position, EffectLifetime);
            TMPro.TextMeshPro label = effect.AddComponent<TMPro.TextMeshPro>();
            label.SetText(text);
        }
        #endregion

        #region Hints
        /// <summary>
        /// Marks a piece of the hinted move: a mover with the way it moves, or a piece it matches.
        /// </summary>
        public void HintPiece(GameObject piece, bool mover, Gravity direction, bool highlight)
        {
            GameObject hint = new GameObject((mover ? "HintMover" + direction : "HintReceiver") + (highlight ? "Highlight" : string.Empty));
            hint.transform.SetParent(piece.transform, false);
            hint.AddComponent<SpriteRenderer>();
            _hints.Add(hint);
        }

        public void StopHintPieces()
        {
            foreach (GameObject hint in _hints)
            {
                if (hint != null)
                {
                    Destroy(hint);
                }
            }
            _hints.Clear();
        }

        /// <summary>
        /// Shows the gravity arrow of a slot after delay.
        /// </summary>
        public void InitGravityNotifications(Transform slot, Gravity gravity, float delay)
        {
            StartCoroutine(ShowGravityArrow(slot, gravity, delay));
        }
        #endregion

        #region Board effects
        /// <summary>
        /// A feedback effect over the board (at position, or at the board's centre): the option's
        /// celebration word, with the collectible or hidden-object trail for those options;
        /// onComplete is called when the word has finished or a newer word has taken its place.
        /// </summary>
        public GameObject InitGameboardAnimationEffect(GameFeedbackTextOptions option, Action onComplete, Vector3 position, bool centered, Sprite sprite = null)
        {
            Vector3 effectPosition = centered && BoardManager.Exists ? BoardManager.Instance.BoardCenterPosition : position;
            GameObject effect = new GameObject(option.ToString());
            effect.transform.position = effectPosition;

            if (option == GameFeedbackTextOptions.MatchFeedback_Collectible ||
                option == GameFeedbackTextOptions.MatchFeedback_HiddenObjects ||
                option == GameFeedbackTextOptions.MatchFeedback_Ticket)
            {
                GameObject trail = new GameObject("Trail");
                trail.transform.SetParent(effect.transform, false);
                if (sprite != null)
                {
                    trail.AddComponent<SpriteRenderer>().sprite = sprite;
                }
                if (option == GameFeedbackTextOptions.MatchFeedback_Collectible)
                {
                    trail.AddComponent<CollectibleTrail>();
                }
                else
                {
                    trail.AddComponent<HiddenObjectTrail>();
                }
            }

            GameBoardAnimator animator = effect.AddComponent<GameBoardAnimator>();
            CelebrationTextSystem words = SingletonGameObject<CelebrationTextSystem>.Instance;
            words.CurrentWordSelection = option;
            words.GenerateWord();
            words.AnimateGeneratedWords(animator);
            StartCoroutine(EndEffect(effect, animator, words.CurrentWord, onComplete));
            return effect;
        }

        public void InitShuffleWindStorm()
        {
            Vector3 center = BoardManager.Exists ? BoardManager.Instance.BoardCenterPosition : Vector3.zero;
            SpawnEffect("ShuffleWindStorm", center, Constants.Constants.MoveDuration * 2f);
        }

        /// <summary>
        /// A piece flying from the board to its objective tile along a curve bent by curvature;
        /// IsEndReached tells when it has arrived.
        /// </summary>
        public ObjectiveSplineController InitPieceObjectiveSpline(Vector3 from, Vector3 to, float curvature, string pieceId)
        {
            GameObject spline = new GameObject("ObjectiveSpline_" + pieceId);
            ObjectiveSplineController controller = spline.AddComponent<ObjectiveSplineController>();
            controller.Init(from, to, curvature, ObjectiveSplineDuration);
            return controller;
        }

        public void InitRocketHUDBurst(Vector3 position, string pieceId)
        {
            SpawnEffect("RocketHUDBurst_" + pieceId, position, EffectLifetime);
        }

        public void InitUIObjectiveBurst(Vector3 position)
        {
            SpawnEffect("UIObjectiveBurst", position, EffectLifetime);
        }
        #endregion

        #region Helpers
        GameObject SpawnEffect(string effectName, Vector3 position, float lifetime)
        {
            GameObject effect = new GameObject(effectName);
            effect.transform.SetParent(transform, false);
            effect.transform.position = position;
            Destroy(effect, lifetime);
            return effect;
        }

        IEnumerator SpawnEffectLater(string effectName, Vector3 position, float delay)
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }
            SpawnEffect(effectName, position, EffectLifetime);
        }

        IEnumerator ShowGravityArrow(Transform slot, Gravity gravity, float delay)
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }
            if (slot != null)
            {
                GameObject arrow = new GameObject("GravityArrow" + gravity);
                arrow.transform.SetParent(slot, false);
                arrow.AddComponent<SpriteRenderer>();
                Destroy(arrow, Constants.Constants.GravityNotificationDelayPerIndex * 10f);
            }
        }

        IEnumerator EndEffect(GameObject effect, GameBoardAnimator animator, CelebrationWord word, Action onComplete)
        {
            while (!animator.IsTextFinished && word != null)
            {
                yield return null;
            }
            if (onComplete != null)
            {
                onComplete();
            }
            if (effect != null)
            {
                Destroy(effect);
            }
        }

        static IEnumerator PlayAfter(Animation animation, float delay)
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }
            if (animation != null)
            {
                animation.Play();
            }
        }

        static void PlayAnimation(GameObject piece)
        {
            Animation animation = piece != null ? piece.GetComponent<Animation>() : null;
            if (animation != null)
            {
                animation.Play();
            }
        }

        /// <summary>
        /// Makes a swapped piece the child of the slot its info now names.
        /// </summary>
        static void SettleInSlot(GameObject obj)
        {
            BoardBaseObject piece = obj != null ? obj.GetComponent<BoardBaseObject>() : null;
            if (piece == null || piece.IsDestroyed || piece.GameBoard == null)
            {
                return;
            }
            Slot slot = piece.GameBoard.GetSlot(piece.Info.Row, piece.Info.Column);
            if (slot != null)
            {
                obj.transform.SetParent(slot.transform, true);
                obj.transform.position = slot.transform.position;
            }
        }
        #endregion
    }
}
