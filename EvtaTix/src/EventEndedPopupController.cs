/// <summary>
/// Tells a guild member on an event map that the guild event has ended; closing it (button or
/// back) leaves for the highest map the player has unlocked.
/// </summary>
public class EventEndedPopupController : PopupController
{
    // Its opener (GuildManager) does not call Init.
    private void Start()
    {
        Init();
    }

    public override void OnCancel()
    {
        ClosePopup(SingletonGameObject<GameSceneManager>.Instance.LoadHighestAvailableMapScene);
    }
}
