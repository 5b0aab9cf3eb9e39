/// <summary>
/// The feedback effects shown over the game board.
/// </summary>
public enum GameFeedbackTextOptions
{
    MatchFeedback_Collectible,
    MatchFeedback_HiddenObjects,
    MatchFeedback_Ticket,
    MatchFeedback_Shuffle,
}
