using System.Collections.Generic;
using EvtaTix.Match.Core;
using EvtaTix.Store;
using UnityEngine;
using UnityEngine.UI;

namespace EvtaTix.Match.UI
{
    /// <summary>
    /// UI element the displays active boosters for player to use. It creates a BoosterButtonComponent for each active booster. This also subscribes to events to refresh the component when the inventory is updated.
    /// </summary>
    public class BoosterSetWidget : MonoBehaviour
    {
        [SerializeField] private GridLayoutGroup _layout;
        [SerializeField] private Image _backing;

        private List<BoosterButtonComponent> _boosterButtonComponents;

        /// <summary>
        /// This creates one button for each booster the BoardManager reports active. Enum.GetValues
        /// yields them in ascending enum value order, which sets the button order in the grid.
        /// </summary>
        public void Init()
        {
            _boosterButtonComponents = new List<BoosterButtonComponent>();

            foreach (BoosterType type in System.Enum.GetValues(typeof(BoosterType)))
            {
                if (!SingletonGameObject<BoardManager>.Instance.IsBoosterActive(type))
                    continue;
                
                BoosterButtonComponent boosterButton = SingletonGameObject<UIManager>.Instance.AddComponent<BoosterButtonComponent>(_layout.gameObject);
                boosterButton.Init(type);

                _boosterButtonComponents.Add(boosterButton);
            }

            // With no active boosters, the empty backing is hidden; with some it shows again.
            if (_boosterButtonComponents.Count == 0)
            {
                // if there are no boosters active for this board, do not display the backing
                _backing.gameObject.SetActive(false);
            }
            else
            {
                _backing.gameObject.SetActive(true);
            }

            // This listener is removed in ButtonCleanup. Each Init must be matched by one cleanup,
            // or inventory updates refresh the buttons more than once.
            Events.Instance.AddListener<PlayerInventoryUpdatedEvent>(OnPlayerInventoryUpdated);
        }

        /// <summary>
        /// This destroys the buttons and drops the list. Init must run again before the widget is
        /// used.
        /// </summary>
        public void ButtonCleanup()
        {
            Events.Instance.RemoveListener<PlayerInventoryUpdatedEvent>(OnPlayerInventoryUpdated);

            foreach (BoosterButtonComponent button in _boosterButtonComponents)
            {
                Destroy(button.gameObject);
            }
            _boosterButtonComponents = null;
        }

        private void OnPlayerInventoryUpdated(PlayerInventoryUpdatedEvent inventoryEvent)
        {
            foreach (BoosterButtonComponent button in _boosterButtonComponents)
            {
                button.Refresh();
            }
        }

        /// <summary>
        /// This returns the first button of that type, or null when that booster is not active.
        /// </summary>
        public BoosterButtonComponent GetBoosterButtonComponent(BoosterType type)
        {
            foreach (BoosterButtonComponent button in _boosterButtonComponents)
            {
                if (button.BoosterButtonType == type)
                    return button;
            }
            
            return null;
        }
    }
}
