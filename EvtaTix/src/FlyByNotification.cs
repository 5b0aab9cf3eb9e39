/*
 * Fills a text label from a localized fly-by message, moves the label from its offscreen spot to a
 * destination object's position with a LeanTween move, then snaps it back offscreen. Show
 * localizes the template and substitutes the player name plus either a level number or a
 * buildable's localized name. It returns without moving anything when the region or data
 * parameters are missing.
 */
using EvtaTix.Constants;
using EvtaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

public class FlyByNotification : MonoBehaviour
{
    [SerializeField]
    private Text _text;
    [SerializeField]
    private float _moveSpeed;
    [SerializeField]
    private Vector3 _offscreenAnchoredPosition;
    [SerializeField]
    private GameObject _destination;

    /// <summary>
    /// Parks the label offscreen before any Show call, so it starts out of view.
    /// </summary>
    private void Start()
    {
        SetToOffscreenPosition();
    }

    public void Show(FlyByNotificationEvent message)
    {
        string textToDisplay =
            I2.Loc.ScriptLocalization.Get(message.MessageTemplate.TemplateId);

        string region;
        string data;
        // Both the region and the data parameter must exist for every notification type, even
        // LevelNumber, which uses only data.
        if (!message.MessageTemplate.Parameters.TryGetValue(PlayerPersistenceManager.NOTIFICATION_REGION_KEY, out region) ||
            !message.MessageTemplate.Parameters.TryGetValue(PlayerPersistenceManager.NOTIFICATION_DATA_KEY, out data))
        {
            DebugLog.LogError("Bad data received for fly by notification - no valid region or marker data");
            return;
        }
        else
        {
            RegionMarkerData markerData;
            RegionData regionData;
            // Types other than the three handled below show the localized template with no
            // substitutions.
            if (message.NotificationType == FlyByNotificationEvent.Type.LevelNumber)
            {
                textToDisplay = textToDisplay.Replace(Constants.PLAYER_NAME_TOKEN, message.PlayerName);
                textToDisplay = textToDisplay.Replace(Constants.LEVEL_TOKEN, data);
            }
            else if (message.NotificationType == FlyByNotificationEvent.Type.CommonBuildable ||
                message.NotificationType == FlyByNotificationEvent.Type.LastBuildable)
            {

                // Region and data are parsed as integers, so a non-numeric value makes int.Parse
                // throw rather than reach the error log.
                regionData = SingletonGameObject<GameManager>.Instance.RegionDataManager.GetDataById(int.Parse(region));
                markerData = regionData.MarkerDataById[int.Parse(data)] as BuildableMarkerData;

                // The as cast yields null for a marker of any other type, so this test also
                // rejects those.
                if (!(markerData is BuildableMarkerData))
                {
                    DebugLog.LogError("Bad data received for fly by notification - no valid marker data");
                    return;
                }

                textToDisplay = textToDisplay.Replace(Constants.PLAYER_NAME_TOKEN, message.PlayerName);
                textToDisplay = textToDisplay.Replace(
                    Constants.BUILDABLE_TOKEN,
                    I2.Loc.ScriptLocalization.Get(((BuildableMarkerData)markerData).LocalizedNameKey));
            }


        }

        _text.text = textToDisplay;

        // Duration is distance over speed, so the label moves at a constant rate: 600 units at a
        // _moveSpeed of 300 takes 2 seconds.
        float timeToTarget =
            (_destination.transform.position - this.transform.position).magnitude / _moveSpeed;

        // Tweens the world position but resets the anchored position on completion, leaving the
        // label ready for the next Show.
        LeanTween.move(this.gameObject, _destination.transform.position, timeToTarget).
            setOnComplete(SetToOffscreenPosition);
    }

    private void SetToOffscreenPosition()
    {
        (gameObject.transform as RectTransform).anchoredPosition = _offscreenAnchoredPosition;
    }
}
