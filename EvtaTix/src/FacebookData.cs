/// <summary>
/// A friend's Facebook user in the social graph.
/// </summary>
public class FacebookData
{
    public string FacebookId;
}
