/// <summary>
/// Which part of the game a TransactionErrorEvent comes from. None is first so that errors raised
/// without a context do not count as any part's.
/// </summary>
public enum ErrorContext
{
    None,
    Guild,
}
