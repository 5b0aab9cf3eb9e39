using UnityEngine;

public class LetterAnimator : MonoBehaviour {

    private bool _inUse = false;
    private Animator _thisAnim;

    #region Properties
    public Animator TheAnimator
    {
        get { return _thisAnim; }
    }

    public bool InUse
    {
        get { return _inUse; }
    }
    #endregion

    /// <summary>
    /// Adds an Animator on the first call and reuses it later; the controller is swapped on every
    /// call.
    /// </summary>
    public void Init(RuntimeAnimatorController controller)
    {
        //get the animator - make one if we need to - it's always trigger based so this has little reliance on existing params
        if (_thisAnim == null)
        {
            _thisAnim = this.gameObject.AddComponent<Animator>();
        }

        _thisAnim.runtimeAnimatorController = controller;
        // Letters always start with the letter-warp flag on.
        _thisAnim.SetBool("Special", true);
        _inUse = true;
    }

    public void DeInit()
    {
        _inUse = false;
    }
}
