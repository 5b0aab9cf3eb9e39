/*
 * Sets up one difficulty card for a level: a difficulty icon and diamonds, an active glow or
 * gray-out, and either a completed checkmark or the level's reward with up to four collectible
 * target icons. Init(levelId, difficulty, active, completed) stores the state and calls Init(),
 * which builds the visuals. When the level was just completed, the win animation hides the rewards
 * and OnWinAnimationComplete shows them again with a sparkle effect. Locked cards, those neither
 * active nor completed, get semi-transparent reward images.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using EvtaTix.Match.Core;
using EvtaTix.Store;
using EvtaTix.Utilities;
using EvtaTix.Enumerations;
using EvtaTix.Constants;

public class StarElementComponent : ComponentController
{
    /// <summary>
    /// Only the Win name is used, as the name of the animator's integer parameter.
    /// </summary>
    enum CardAnimationState
    {
        Idle = 0,
        Win = 1
    }

    //=================================================
    [SerializeField]
    private GameObject[] _difficultyIconsOn;
    [SerializeField]
    private GameObject[] _difficultyIconsLocked;
    [SerializeField]
    private GameObject[] _diamondIcons;
    [SerializeField]
    private GameObject _completedCheckmark;
    [SerializeField]
    private GameObject _collectiblesSet;

    [SerializeField]
    private GameObject _rewardCoinOnlyRoot;
    [SerializeField]
    private Text _coinOnlyNum;

    [SerializeField]
    private GameObject _rewardCoinPlusItemRoot;
    [SerializeField]
    private Text _coinPlusItemNum;
    [SerializeField]
    private Image _coinPlusItemIcon;

    [SerializeField]
    private GameObject _rewardItemOnlyRoot;
    [SerializeField]
    private Image _itemOnlyIcon;

    [SerializeField]
    private GameObject _glow;
    [SerializeField]
    private GameObject _sparkleEffect;

    [SerializeField]
    private GameObject _glitterEffect;

    [SerializeField]
    private GameObject _confettiEffect;

    [SerializeField]
    private GameObject _grayOutObject;

    /// <summary>
    /// Scale applied to an active card; the two-argument Vector3 sets z to 0.
    /// </summary>
    [SerializeField]
    private float _activeScaleFactor;

    /// <summary>
    /// Alpha given to every reward image on a locked card.
    /// </summary>
    [SerializeField]
    private float _lockedAlphaVal;

    private int _levelId;
    private int _difficulty;
    private bool _completed;
    private bool _active;
    private bool _locked;
    private Animator _animator;

    /// <summary>
    /// Reward roots and collectible objects set up by InitRewards, hidden and shown again around
    /// the win animation.
    /// </summary>
    private List<GameObject> _initializedRewards;
    /// <summary>
    /// Particle objects spawned when the win animation completes, destroyed by ResetAnimation.
    /// </summary>
    private List<GameObject> _instantiatedParticles;
    //=================================================================

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        _initializedRewards = new List<GameObject>();
        _instantiatedParticles = new List<GameObject>();
    }

    /// <summary>
    /// Reads the fields set by the parameterized Init, so that overload must run first; if an icon
    /// array has the wrong count, it returns before base.Init.
    /// </summary>
    public override void Init()
    {
        if (_difficultyIconsOn.Length != Constants.DifficultyLevelCount ||
            _difficultyIconsLocked.Length != Constants.DifficultyLevelCount)
        {
            DebugLog.LogError("Star element does not define difficulty icons");
            return;
        }

        // Difficulty is 1-based: difficulty 2 lights only icon index 1 and the first two diamonds.
        for (int i = 1; i <= Constants.DifficultyLevelCount; i++)
        {
            if (_difficulty == i)
            {
                if (_locked)
                {
                    _difficultyIconsLocked[i - 1].SetActive(true);
                }
                else
                {
                    _difficultyIconsOn[i - 1].SetActive(true);
                }
            }
        }

        for (int j = 0; j < _difficulty; j++)
        {
            _diamondIcons[j].SetActive(true);
        }

        _glow.SetActive(_active);
        _grayOutObject.SetActive(!_active);

        // Completed cards show the checkmark and no reward or collectibles.
        if (_completed)
        {
            _completedCheckmark.SetActive(true);
        }
        else
        {
            // Get and parse level reward for initializing star element
            string rewardBundleId = GameStoreUtils.GetBundleIdForLevelReward(_levelId, _difficulty);
            SingleLevelProfile levelProfile = SingletonGameObject<LevelManager>.Instance.GetLevelProfile(_levelId, _difficulty);
            InitRewards(rewardBundleId, levelProfile.GetTotalTargets());
        }

        if (_active)
        {
            transform.localScale = new Vector3(_activeScaleFactor, _activeScaleFactor);
        }

        base.Init();
    }

    /// <summary>
    /// justCompleted starts the win animation after the visuals are built, so the rewards it hides
    /// already exist.
    /// </summary>
    public void Init(int levelId, int difficulty, bool active, bool completed, bool justCompleted = false)
    {
        _levelId = levelId;
        _difficulty = difficulty;
        _active = active;
        _completed = completed;

        // A card is locked only when it is neither active nor completed.
        if (!_active && !_completed)
        {
            _locked = true;
        }
        else
        {
            _locked = false;
        }

        Init();

        if (justCompleted)
        {
            InitWinAnimation();
        }
    }

    /// <summary>
    /// Splits the reward bundle into a hard currency amount and at most one displayable item, shows
    /// the matching reward layout, then adds icons for displayable level targets.
    /// </summary>
    private void InitRewards(string rewardBundleId, Dictionary<string, int> targets)
    {
        // Get Reward virtual items from Bundle
        Dictionary<string, int> coinAndItem = GameStoreUtils.GetRewardMapForVirtualItem(rewardBundleId);

        int coinAmount = 0;
        string rewardItemId = null;
        foreach (KeyValuePair<string, int> content in coinAndItem)
        {
            if (content.Key == Constants.HardCurrencyItemID)
            {
                coinAmount = content.Value;
                continue;
            }

            if (!SingletonGameObject<GameManager>.Instance.DisplayInventoryManager.ItemHasTag(content.Key, InventoryItem.Tag.DISPLAYABLE))
            {
                continue;
            }

            // With several displayable items a warning is logged and the last one enumerated is
            // used.
            if (!string.IsNullOrEmpty(rewardItemId))
            {
                DebugLog.LogWarning("Level reward specifies more than one extra reward item - UI does not support this: " + rewardBundleId);
            }
            rewardItemId = content.Key;
        }

        // Must have coin or reward item
        if (coinAmount == 0 && string.IsNullOrEmpty(rewardItemId))
        {
            // With neither coin nor item, it logs an error and returns before any collectibles are
            // added.
            DebugLog.LogError("Reward bundle does not specify either hard currency or extra item: " + rewardBundleId);
            return;
        }
        else if (coinAmount != 0 && string.IsNullOrEmpty(rewardItemId))
        {
            InitRewardCoinOnly(coinAmount);
        }
        else if (coinAmount != 0 && !string.IsNullOrEmpty(rewardItemId))
        {
            InitRewardCoinPlusItem(coinAmount, rewardItemId);
        }
        else if (coinAmount == 0 && !string.IsNullOrEmpty(rewardItemId))
        {
            InitRewardItemOnly(rewardItemId);
        }

        // Get Collectibles from target
        int iRewardIndex = 1;
        foreach (KeyValuePair<string, int> target in targets)
        {
            if (!SingletonGameObject<GameManager>.Instance.DisplayInventoryManager.ItemHasTag(target.Key, InventoryItem.Tag.DISPLAYABLE))
            {
                continue;
            }

            // The child count includes any children already under the set, so no more than four
            // collectibles show in total.
            if (_collectiblesSet.transform.childCount >= 4)
            {
                break;
            }

            RewardComponent rewardComponent = SingletonGameObject<UIManager>.Instance.AddComponent<RewardComponent>(_collectiblesSet);
            // Each instance is suffixed with its order among added collectibles, giving "_1", then
            // "_2".
            rewardComponent.name = rewardComponent.name.Replace("(Clone)", ("_" + iRewardIndex));
            Sprite targetSprite = SingletonGameObject<ContentManager>.Instance.GetSprite(target.Key);
            rewardComponent.Init(targetSprite);
            _initializedRewards.Add(rewardComponent.gameObject);

            iRewardIndex++;
        }

        if (_locked)
        {
            SetTransparency(_collectiblesSet);
        }
    }

    private void InitRewardCoinOnly(int coinAmount)
    {
        _rewardCoinOnlyRoot.SetActive(true);
        _coinOnlyNum.text = coinAmount.ToString();
        _initializedRewards.Add(_rewardCoinOnlyRoot);

        if (_locked)
        {
            SetTransparency(_rewardCoinOnlyRoot);
        }
    }

    private void InitRewardCoinPlusItem(int coinAmount, string itemId)
    {
        _rewardCoinPlusItemRoot.SetActive(true);
        _coinPlusItemNum.text = coinAmount.ToString();
        _coinPlusItemIcon.sprite = SingletonGameObject<ContentManager>.Instance.GetSprite(itemId);
        _initializedRewards.Add(_rewardCoinPlusItemRoot);

        if (_locked)
        {
            SetTransparency(_rewardCoinPlusItemRoot);
        }
    }

    private void InitRewardItemOnly(string itemId)
    {
        _rewardItemOnlyRoot.SetActive(true);
        _itemOnlyIcon.sprite = SingletonGameObject<ContentManager>.Instance.GetSprite(itemId);
        _initializedRewards.Add(_rewardItemOnlyRoot);

        if (_locked)
        {
            SetTransparency(_rewardItemOnlyRoot);
        }
    }

    private void SetTransparency(GameObject root)
    {
        // Only Image components under the root are faded; their RGB values stay unchanged.
        Image[] renderers = root.GetComponentsInChildren<Image>();
        foreach (Image comp in renderers)
        {
            Color col = comp.color;
            comp.color = new Color(col.r, col.g, col.b, _lockedAlphaVal);
        }
    }

    public void OnWinAnimationComplete()
    {
        // Places the sparkle at the first difficulty icon's position, then reveals every reward
        // hidden by InitWinAnimation.
        _instantiatedParticles.Add(Instantiate(_sparkleEffect, _difficultyIconsOn[0].transform.position, Quaternion.identity));

        foreach (GameObject obj in _initializedRewards)
        {
            obj.SetActive(true);
        }
    }

    private void InitWinAnimation()
    {
        // Hide all rewards initially
        foreach (GameObject obj in _initializedRewards)
        {
            obj.SetActive(false);
        }

        // Rebind returns the animator to its default state before the Win integer is set to the
        // difficulty; ResetAnimation sets it back to 0.
        _animator.Rebind();
        _animator.SetInteger(CardAnimationState.Win.ToString(), _difficulty);
    }

    /// <summary>
    /// Relies on a difficulty of at least 1; difficulty 3 plays the value two after
    /// WIN_STAR_ELEMENT_CAR.
    /// </summary>
    public void PlayRewardAnimationSound()
    {
        // Collect sounds are consecutive enum values: difficulty 1 plays WIN_STAR_ELEMENT_CAR,
        // and difficulty 2 plays the value after it.
        AudioManager.Instance.PlaySound((AudioIdentifier)((int)AudioIdentifier.WIN_STAR_ELEMENT_CAR + _difficulty - 1));
    }

    public void ResetAnimation()
    {
        if (_instantiatedParticles != null)
        {
            foreach (GameObject particle in _instantiatedParticles)
            {
                Destroy(particle);
            }
        }

        _animator.SetInteger(CardAnimationState.Win.ToString(), 0);
    }
}
