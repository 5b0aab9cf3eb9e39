using EvtaTix.Match.Core;
using EvtaTix.Store;
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace EvtaTix.Match.UI
{
    /// <summary>
    /// UI component that displays a booster image. Optionally also displays booster count with the provided prefix string.
    /// </summary>
    public class BoosterImageComponent : MonoBehaviour
    {
        /// <summary>
        /// UI image element for the booster icon.
        /// </summary>
        [SerializeField] private Image _boosterImage;

        /// <summary>
        /// UI text element for the booster count.
        /// </summary>
        [SerializeField] private Text _boostCountTextBox;

        /// <summary>
        /// Shows why the booster image is being displayed. If this is null, don't display the booster count
        /// </summary>
        [SerializeField] private string _boosterCountPrefixString;

        /// <summary>
        /// The count shows the inventory balance at the time of the call. It changes only when
        /// SetImage is called again.
        /// </summary>
        public void SetImage(BoosterType type)
        {
            if (_boosterImage == null)
            {
                DebugLog.LogError("No Booster Image defined");
                return;
            }

            // Update the count to match the current inventory amount
            if (_boostCountTextBox != null)
            {
                var itemId = GameStoreUtils.GetItemIdForBoosterType(type);
                var count = GameStoreData.Instance.GetItemBalance(itemId);
                // A null prefix shows the bare count. Otherwise the prefix comes first, so prefix
                // "x" with a balance of 3 shows "x3".
                if (_boosterCountPrefixString != null)
                {
                    _boostCountTextBox.text = _boosterCountPrefixString + count;
                }
                else
                {
                    _boostCountTextBox.text = count.ToString();
                }
            }

            // The sprite is looked up by the enum member's name, so the content sprite must carry
            // exactly that name.
            _boosterImage.sprite = SingletonGameObject<ContentManager>.Instance.GetSprite(System.Enum.GetName(typeof(BoosterType), type));
        }
    }
}
