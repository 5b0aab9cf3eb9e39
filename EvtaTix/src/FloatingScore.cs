/*
 * Sets the score text, then hands the object and the length of the Animator's current layer-0
 * state to GameObjectExtension.Destroy.
 */
using UnityEngine;

public class FloatingScore : MonoBehaviour 
{
    #region Private fields
    [SerializeField]
    private TMPro.TextMeshPro _scoreText;

    [SerializeField]
    private Animator _animator;

    private float _clipLength;
    #endregion
    
    #region Public methods
    public void Init(string text)
    {
        _scoreText.SetText(text);
        // The length is of whatever state layer 0 is in at the moment Init runs.
        _clipLength = _animator.GetCurrentAnimatorStateInfo(0).length;
        GameObjectExtension.Destroy(gameObject, _clipLength);
    }

    #endregion
}
