/*
 * Plain event pairing a Type kind with an Info string; the constructor sets nothing, so both start
 * at their defaults.
 */
using System;

public class AuthEvent : GameEvent
{
    public enum Type
    {
        CognitoAuthError,
        CognitoAuthComplete,
        FBLoginRequested,
        FBLoginRequestComplete,
        IdentityChanged,
    }

    public Type EventType;
    public string Info;

    public AuthEvent()
    {
    }
}
