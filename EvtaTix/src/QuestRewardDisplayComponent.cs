using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One reward on a quest card: the item's icon and amount, animated when the quest is claimed.
/// </summary>
public class QuestRewardDisplayComponent : MonoBehaviour {
    [SerializeField] Image _icon;
    [SerializeField] Text _amountText;
    [SerializeField] Animator _animator;
    static readonly string ANIMATOR_TRIGGER_PARAM_CLAIM = "Claim";

    public void Init(Sprite icon, int amount) {
        _icon.sprite = icon;
        _amountText.text = "x" + amount;
    }

    public void PlayClaimAnimation(float delay) {
        StartCoroutine(Claim(delay));
    }

    IEnumerator Claim(float delay) {
        yield return new WaitForSeconds(delay);
        _animator.SetTrigger(ANIMATOR_TRIGGER_PARAM_CLAIM);
    }
}
