/*
 * Transaction error event with a message, status code and context, all fixed at construction.
 */
using I2.Loc;

public class TransactionErrorEvent : GameEvent
{
    /// <summary>
    /// The default message is the localized generic network error text; as in the one-argument
    /// form, StatusCode stays 0 and Context keeps its default.
    /// </summary>
    public TransactionErrorEvent()
    {
        this.Message = ScriptLocalization.Get("Generic_Network_Error");
    }

    public TransactionErrorEvent(string message)
    {
        this.Message = message;
    }

    public TransactionErrorEvent(string message, int statusCode, ErrorContext context)
    {
        this.Message = message;
        this.StatusCode = statusCode;
        this.Context = context;
    }

    public string Message { get; private set; }
    public int StatusCode { get; private set; }
    public ErrorContext Context { get; private set; }
}
