/*
 * Dispatches error reports by location name; the two-argument form forwards an empty exception
 * message, and both listed locations currently take no action.
 */
using UnityEngine;

public static class GameExceptionEvents 
{
    internal static void Send(string location, string message) 
    {
        GameExceptionEvents.Send(location, message, string.Empty);
    }

    internal static void Send(string location, string message, string exceptionMessage) 
    {
        switch (location)
        {
        case "ErrorEncryptByKey":
            break;

        case "ErrorDecryptByKey":
            break;
        }
    }
}
