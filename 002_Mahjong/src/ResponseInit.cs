using System.Collections.Generic;

public class ResponseInit
{
    public readonly string username;
    public readonly int balance;

    /// <summary>
    /// A missing key leaves its field at null or 0; the balance must arrive boxed as long.
    /// </summary>
    public ResponseInit(Dictionary<string, object> dict)
    {
        object obj;
        if (dict.TryGetValue("username", out obj))
        {
            username = (string)obj;
        }
        if (dict.TryGetValue("balance", out obj))
        {
            balance = (int)(long)obj;
        }
    }
}
