/*
 * Drives a Unity button for one booster type: it shows the owned count (or a plus sign), toggles a
 * selected state, and keeps in step with other booster buttons through the global Events bus.
 * Init(type) must run first, because it stores the type, refreshes the count, creates the matching
 * Booster object and subscribes the three event handlers that OnDestroy later removes. A press
 * raises BOOSTER_BUTTON_SELECTED carrying this button's Booster instance, and every listening
 * button compares that instance with its own to decide whether to turn on or off. While level
 * editing is enabled, the balance is treated as 99 instead of being read from the store.
 */
using System;
using EvtaTix.Match.Core;
using EvtaTix.Store;
using UnityEngine;
using UnityEngine.UI;
using EvtaTix.Utilities;

public class BoosterButtonComponent : ComponentController
{
    [SerializeField] Image _itemImage;
    [SerializeField] Image _plusSignImage;
    [SerializeField] Image _numberBackingImage;
    [SerializeField] Text _boosterCountText;

    [SerializeField] GameObject _boosterStateOnObject;
    [SerializeField] GameObject _boosterStateOffObject;

    [SerializeField] Animator _animator;

    [SerializeField] BoosterForceTouchHandler _forceTouchHandler;

    /// <summary>
    /// Created in Init; its reference identity is what BoosterUIEventHandler compares to tell this
    /// button's selections from those of other buttons.
    /// </summary>
    Booster _booster = null;
    Button _button = null;

    enum BoosterButtonAnimationState
    {
        Selected,
        Deselected
    }

    bool _buttonOn = false;
    public bool BoosterStateOn
    {
        get
        {
            return _buttonOn;
        }
        set
        {
            // The animator trigger fires only on a real change, so setting the same value twice
            // does not replay the animation, while the on/off objects are still updated every
            // time.
            if( _buttonOn != value )
            {
                SetAnimatorState( value );
            }

            _buttonOn = value;

            // Both objects must be assigned; if either is null, neither one is toggled.
            if( _boosterStateOnObject != null && _boosterStateOffObject != null )
            {
                _boosterStateOnObject.SetActive( value );
                _boosterStateOffObject.SetActive( !value );
            }

        }
    }

    BoosterType _boosterType;
    public BoosterType BoosterButtonType
    {
        get
        {
            return _boosterType;
        }
    }

    /// <summary>
    /// The type is set before the parameterless Init because Refresh, the booster switch and the
    /// sprite lookup all read _boosterType.
    /// </summary>
    public void Init( BoosterType type )
    {
        _boosterType = type;
        _forceTouchHandler.SetBoosterType( type );
        Init();
    }

    public override void Init()
    {
        // Refresh runs before the Button lookup, so the count display is already updated even if
        // the lookup then throws.
        Refresh();

        _button = gameObject.GetComponent<Button>();
        if( _button == null )
        {
            string errorString = "Unable to get Button component for gameObject: " + gameObject.name;
            DebugLog.LogError( errorString );
            throw new System.Exception( errorString );
        }

        // For a type not listed here, only an error is logged and _booster stays null.
        switch( _boosterType )
        {
            case BoosterType.SINGLE_BREAKER:
                _booster = new SingleBreakerBooster();
                break;
            case BoosterType.ROW_BREAKER:
                _booster = new RowBreakerBooster();
                break;
            case BoosterType.COLUMN_BREAKER:
                _booster = new ColumnBreakerBooster();
                break;
            case BoosterType.PLUS_BREAKER:
                _booster = new PlusBreakerBooster();
                break;
            case BoosterType.FREE_SWAP:
                _booster = new FreeSwapBooster();
                break;
            case BoosterType.COLOR_BREAKER:
                _booster = new ColorBreakerBooster();
                break;
            default:
                DebugLog.LogError( "Unhandled booster type: " + _boosterType.ToString() );
                break;
        }

        // The sprite key is the enum member's name; for example, ROW_BREAKER looks up the sprite
        // "ROW_BREAKER".
        _itemImage.sprite = SingletonGameObject<ContentManager>.Instance.GetSprite( Enum.GetName( typeof( BoosterType ), _boosterType ) );

        BoosterStateOn = false;
        // The button starts non-interactable until an ENABLE_BOOSTER_BUTTONS or matching
        // ENABLE_BOOSTER_BUTTON event arrives.
        EnableButton( false );

        Events.Instance.AddListener<BoosterUIEvent>( BoosterUIEventHandler );
        Events.Instance.AddListener<BoosterEvent>( BoosterEventHandler );
        Events.Instance.AddListener<BoardHUDUpdateEvent>( BoardHUDUpdateEventHandler );
    }

    public void OnBoosterButtonPressed()
    {
        string itemId;
        long itemCount = 0;
        var boardManager = SingletonGameObject<BoardManager>.Instance;

        if( !boardManager.CurrentSession.LevelEditingEnabled )
        {
            itemId = GameStoreUtils.GetItemIdForBoosterType( _boosterType );
            itemCount = GameStoreData.Instance.GetItemBalance( itemId );
        }
        else
        {
            itemCount = 99;
        }

        // The state toggles only when the count is positive; with a count of zero the event still
        // goes out with Enabled false, so listening buttons with other boosters switch off.
        Events.Instance.Raise<BoosterUIEvent>( new BoosterUIEvent()
        {
            Event = BoosterUIEvent.UpdateEvent.BOOSTER_BUTTON_SELECTED,
            Booster = _boosterType,
            SelectedBooster = _booster,
            Enabled = ( itemCount > 0 ? ToggleBoosterState() : false ),
        } );

        // With no boosters left, a purchase popup for this type opens instead of a selection.
        if( itemCount <= 0 )
        {
            SingletonGameObject<UIManager>.Instance.OpenPopup<BoosterPurchasePopupController>().Init( _boosterType );
        }
    }

    public void OnDestroy()
    {
        // Removes the same three listeners that Init added, in reverse order.
        Events.Instance.RemoveListener<BoardHUDUpdateEvent>( BoardHUDUpdateEventHandler );
        Events.Instance.RemoveListener<BoosterEvent>( BoosterEventHandler );
        Events.Instance.RemoveListener<BoosterUIEvent>( BoosterUIEventHandler );
        _booster = null;

        _button = null;
        _buttonOn = false;
    }

    public void Refresh()
    {
        // A button whose type is INVALID only logs an error and leaves the count display
        // unchanged.
        if( _boosterType == BoosterType.INVALID )
        {
            DebugLog.LogError( "Bad booster type on button: " + gameObject.name );
            return;
        }

        string itemId = GameStoreUtils.GetItemIdForBoosterType( _boosterType );

        long balance = 0;
        var boardManager = SingletonGameObject<BoardManager>.Instance;
        if( boardManager.CurrentSession.LevelEditingEnabled )
        {
            balance = 99;
        }
        else
        {
            balance = GameStoreData.Instance.GetItemBalance( itemId );
        }

        // A positive balance shows the number on its backing; zero or less hides it and shows the
        // plus sign with empty text.
        if( balance > 0 )
        {
            _numberBackingImage.gameObject.SetActive( true );
            _plusSignImage.gameObject.SetActive( false );
            _boosterCountText.text = balance.ToString();
        }
        else
        {
            _numberBackingImage.gameObject.SetActive( false );
            _plusSignImage.gameObject.SetActive( true );
            _boosterCountText.text = string.Empty;
        }
    }

    public bool ToggleBoosterState()
    {
        BoosterStateOn = !BoosterStateOn;
        // Returns the new state so the caller can put it straight into the event.
        return BoosterStateOn;
    }

    void EnableButton( bool enable )
    {
        _button.interactable = enable;
    }

    void BoosterUIEventHandler( BoosterUIEvent msg )
    {
        switch( msg.Event )
        {
            case BoosterUIEvent.UpdateEvent.BOOSTER_BUTTON_SELECTED:
                // Reference comparison: only the button that owns the raised Booster takes
                // msg.Enabled, and every other listening button turns itself off.
                if( msg.SelectedBooster == _booster )
                {
                    BoosterStateOn = msg.Enabled;
                }
                else
                {
                    BoosterStateOn = false;
                }
                break;
            // This event targets a single booster type, unlike BoardHUDUpdateEvent, which enables
            // or disables all buttons at once.
            case BoosterUIEvent.UpdateEvent.ENABLE_BOOSTER_BUTTON:
                if( msg.Booster == _boosterType )
                {
                    EnableButton( true );
                }
                break;
            default:
                break;
        }
    }

    void BoosterEventHandler( BoosterEvent msg )
    {
        // Events for other booster types are ignored.
        if( msg.BoosterEventType != _boosterType )
        {
            return;
        }

        if( msg.Event == BoosterEvent.EventType.DEACTIVATE_BOOSTER )
        {
            BoosterStateOn = false;
        }
    }


    void BoardHUDUpdateEventHandler( BoardHUDUpdateEvent msg )
    {
        switch( msg.Event )
        {
            case BoardHUDUpdateEvent.UpdateEvent.ENABLE_BOOSTER_BUTTONS:
                EnableButton( true );
                break;
            case BoardHUDUpdateEvent.UpdateEvent.DISABLE_BOOSTER_BUTTONS:
                EnableButton( false );
                break;
            default:
                break;
        }
    }

    void SetAnimatorState( bool selected )
    {
        if( _animator == null )
        {
            return;
        }

        // The trigger name comes from the enum's ToString, so the animator needs triggers named
        // exactly "Selected" and "Deselected".
        BoosterButtonAnimationState state = ( selected == true ? BoosterButtonAnimationState.Selected : BoosterButtonAnimationState.Deselected );
        _animator.SetTrigger( state.ToString() );
    }
}
