/*
 * Shows a friend's picture in an Image. Awake remembers the Image's starting sprite, and SetImage
 * restores it for a null or empty id. Otherwise SetImage asks SocialManager for the friend's
 * texture and wraps the whole texture in a centre-pivot sprite. The file's state machine behaviour
 * raises an AnimatorEvent on each state enter and exit, which QuestItemComponent filters by
 * animator and state name.
 */
using UnityEngine;
using EvtaTix.Utilities;
using UnityEngine.UI;

public class SocialImageComponent : MonoBehaviour {
    [SerializeField] Image _image = null;
    Sprite _originalSprite = null;

    void Awake() {
        if (_image == null) {
            DebugLog.LogError("No Image defined");
            return;
        }

        // Only the first sprite seen is kept, so later Awake calls can't replace the fallback with
        // a friend picture.
        if (_originalSprite == null) {
            _originalSprite = _image.sprite;
        }
    }

    public void SetImage(string socialId) {
        if (string.IsNullOrEmpty(socialId)) {
            ResetImage();
            return;
        }
        SingletonGameObject<SocialManager>.Instance.GetFriendTexture(socialId, (Texture2D texture) => {
            var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            SetImageSprite(sprite);
        });
    }

    void SetImageSprite(Sprite sprite) {
        if (sprite == null) {
            ResetImage();
            return;
        }

        _image.sprite = sprite;
    }

    /// <summary>
    /// Without a remembered sprite, the current picture stays.
    /// </summary>
    void ResetImage() {
        if (_originalSprite == null) {
            return;
        }
        _image.sprite = _originalSprite;
    }
}

public class UISequenceItemStateBehaviour : StateMachineBehaviour {
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// Carries the animator, state info and layer so listeners can tell which animator and
		// state the event came from.
		Events.Instance.Raise(new AnimatorEvent {
            Event = AnimatorEvent.EventType.STATE_ENTER,
            SourceAnimator = animator,
            SourceStateInfo = stateInfo,
            SourceLayerIndex = layerIndex
		});
		base.OnStateEnter(animator, stateInfo, layerIndex);
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		Events.Instance.Raise(new AnimatorEvent {
            Event = AnimatorEvent.EventType.STATE_EXIT,
            SourceAnimator = animator,
            SourceStateInfo = stateInfo,
            SourceLayerIndex = layerIndex
		});
		base.OnStateExit(animator, stateInfo, layerIndex);
	}
}
