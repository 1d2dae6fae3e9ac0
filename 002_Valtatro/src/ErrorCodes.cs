/*
 * Numeric error codes, each member given an explicit integer value.
 */
using UnityEngine;

public enum ErrorCodes
{
    InternalError = 1,
    SessionExpired = 2,
    InvalidParam = 100,
    ServiceTimedOut = 4,
    DoNotHavePermission = 5,
    /// <summary>
    /// Login failures occupy the range 301 to 306.
    /// </summary>
    LoginEmailNotFound  = 301,
    LoginAccountNotActive = 302,
    LoginInvalidPassword = 303,
    LoginAttemptsExceeded = 304,
    LoginAccountBanned = 305,
    LoginEmailInactive = 306,
    ForgotPasswordEmailNotFound = 400
}
