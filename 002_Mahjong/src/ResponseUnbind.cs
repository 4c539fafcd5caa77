/*
 * Copies the string entries of a reply dictionary into read-only fields. A missing key leaves
 * null, and a value that isn't a string throws on the cast.
 */
using System.Collections.Generic;

public class ResponseUnbind
{
    public readonly string cmd;
    public readonly string username;
    public readonly string avatar;
    public readonly string status;
    public readonly string error;

    public ResponseUnbind(Dictionary<string, object> dict)
    {
        object obj;
        if (dict.TryGetValue("status", out obj))
        {
            status = (string)obj;
        }
        if (dict.TryGetValue("cmd", out obj))
        {
            cmd = (string)obj;
        }
        if (dict.TryGetValue("error", out obj))
        {
            error = (string)obj;
        }
        if (dict.TryGetValue("username", out obj))
        {
            username = (string)obj;
        }
        if (dict.TryGetValue("avatar", out obj))
        {
            avatar = (string)obj;
        }
    }
}
