/// <summary>
/// Tab button that keeps SocialPanelTabIconButton's behaviour unchanged.
/// </summary>
public class SocialPanelTabIconDefaultButton : SocialPanelTabIconButton {
}
