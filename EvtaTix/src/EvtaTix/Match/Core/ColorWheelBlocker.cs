/*
 * A board blocker that clears only after each of its colors has been matched once. Init takes the
 * color count from Info.Layer, gives each color's child object its sprite, and marks every color
 * as not yet enabled. Each color match through Matched(BoardPieceColor) enables that color's child
 * and plays its animation. When the count reaches zero, the blocker raises a match event,
 * explodes, and matches every other visible bonus-affected piece with a delay that grows with
 * distance. OnDisable resets the children, the dictionaries and the transform before a later
 * OnEnable and Init.
 */
using EvtaTix.Utilities;
using System.Collections.Generic;
using UnityEngine;
namespace EvtaTix.Match.Core
{
    [RequireComponent(typeof(SpriteRenderer))]
   public class ColorWheelBlocker : BoardBaseObject
   {
        /// <summary>
        /// Colors still to enable: Init sets it from Info.Layer and EnableColor decrements it, so
        /// zero means every color has been matched.
        /// </summary>
        protected int _totalColor;
        Dictionary<BoardPieceColor, bool> _enabledColor;
        Dictionary<BoardPieceColor, GameObject> _colorObjs;
        List<GameObject> _childObjects;
        Animation _animation;


        public Dictionary<BoardPieceColor, bool> EnabledColor
        {
            get { return _enabledColor; }
        }
        void Awake()
        {
            _childObjects = new List<GameObject>();
            _animation = GetComponent<Animation>();

            // Children are collected once here; Init finds each color's child by a name equal to
            // the color's ToString.
            foreach (Transform child in transform)
            {
                _childObjects.Add(child.gameObject);
            }
        }
        protected override void OnEnable()
        {
            // Recreated on every enable because OnDisable sets both to null; Init must run after
            // this, and one Init per enable, since Add throws on a duplicate color.
            _enabledColor = new Dictionary<BoardPieceColor, bool>();
            _colorObjs = new Dictionary<BoardPieceColor, GameObject>();
        }
        public override void Init(Board board,BoardPieceInfo info,bool placeholder = false)
        {
            base.Init(board, info, placeholder);
            _totalColor = Info.Layer;
            List<BoardPieceColor> orders = BoardPieceUtilities.GetColorByOrder(_totalColor);
            foreach (var color in orders)
            {
                string spriteName = string.Format("{0}_{1}", _contentID, color.ToString().ToUpper());
                var sprite = SingletonGameObject<ContentManager>.Instance.GetSprite(spriteName);
                // A missing sprite is only logged, and the null sprite is still assigned below.
                if (sprite == null)
                {
                    DebugLog.LogError("Could not find sprite with name " + spriteName);
                }
                // A child named after each color must exist, or Find returns null and the next
                // line throws.
                var obj = _childObjects.Find(childObj => childObj.name == color.ToString());
                obj.GetComponent<SpriteRenderer>().sprite = sprite;
                _colorObjs.Add(color, obj);
                _enabledColor.Add(color, false);
            }
            string baseSpriteName = string.Format("{0}_BASE", _contentID);
            GetComponent<SpriteRenderer>().sprite = SingletonGameObject<ContentManager>.Instance.GetSprite(baseSpriteName);
           
        }
        public override void Matched(bool isAjacentMatch = false, float visualDelay = 0)
        {
            // Plain matches are ignored unless the blocker is caged, and even then they go to
            // MatchAbovePiece rather than to the colors.
            if (!IsCaged) return;

            MatchAbovePiece(visualDelay);
        }
        public override void Matched(BoardPieceColor color)
        {
            // Skips colors this wheel lacks, colors already enabled, and calls made after
            // OnDisable cleared the dictionary.
            if (_enabledColor == null ||  !_enabledColor.ContainsKey(color) || _enabledColor[color]) return;
            float animationlength = EnableColor(color);

            //visual part
            SingletonGameObject<VFXManager>.Instance.InitColorWheelGlow(transform.position);
            // Only the last color to be enabled triggers the explosion.
            if (_totalColor == 0)
            {
                Events.Instance.Raise(new MatchEvent() { EventType = MatchEvent.Type.RegularBlocker, Multipler = 1 });
                float timeExplosion = SingletonGameObject<VFXManager>.Instance.InitColorWheelExplosion(transform.position, _animation, Info.Layer, animationlength);
                float totalTime = animationlength + timeExplosion;
                base.Matched(false, totalTime);
                RaiseCollectionEvent(totalTime);
                GameBoard.GetSlot(Info.Row, Info.Column).LockSlot(totalTime);


                List<BoardBaseObject> pieces = GameBoard.GetAllVisiblePieces();
                foreach (var piece in pieces)
                {
                    if (piece == this || piece.IsDestroyed || !BoardPieceUtilities.ShouldAffectByBonus(piece.Info.Type)) continue;
                    GameBoard.GetSlot(piece.Info.Row, piece.Info.Column).LockSlot(totalTime);
                    int distance = Mathf.Max(Mathf.Abs(piece.Info.Row - Info.Row), Mathf.Abs(piece.Info.Column - Info.Column));
                    // The delay is a base of ColorWheelExplosionDelay plus a step per ring of
                    // Chebyshev distance. For example, with an explosion time of 1.0, a delay of
                    // 0.2 and 10 visible rows, each step is 0.8/20 = 0.04, so a piece 3 cells away
                    // waits 0.32.
                    float visualDelay = (timeExplosion - Constants.Constants.ColorWheelExplosionDelay) / (2 * Constants.Constants.VisibleBoardRowCount) * distance + Constants.Constants.ColorWheelExplosionDelay;
                    float totalDelay = animationlength + visualDelay;
                    piece.Matched(false, totalDelay);
                }


            }

        }

        /// <summary>
        /// Returns the depth clip's length so that the caller can start the explosion and delays
        /// after the animation has played.
        /// </summary>
        private float EnableColor(BoardPieceColor color)
        {
            _totalColor--;
            _enabledColor[color] = true;
            _colorObjs[color].SetActive(true);
            Animation depthAnimation = _colorObjs[color].GetComponent<Animation>();
            depthAnimation.Play();
            return depthAnimation.clip.length;
        }

        protected override void OnDisable()
        {
            foreach (var child in _childObjects)
            {
                child.SetActive(false);
            }
            _enabledColor = null;
            _colorObjs = null;
            // Restores the scale and rotation that the explosion animation may have changed.
            transform.localScale = new Vector3(1, 1, 1);
            transform.localRotation = Quaternion.identity;
        }

    }
}
