/*
 * Reads a server reply from a string-keyed dictionary into read-only fields. Missing keys leave
 * null or zero, and timeReceipt records the local time when the reply was built.
 */
using System;
using System.Collections.Generic;

public class ResponseReceipt
{
    public readonly string status;
    public readonly int id;
    public readonly string cmd;
    public readonly int balance;
    public readonly int coins;
    public readonly int second_balance;
    public readonly string transactionId;
    public readonly string msg;
    public readonly DateTime timeReceipt;

    public ResponseReceipt(Dictionary<string, object> dict)
    {
        object obj;
        if (dict.TryGetValue("status", out obj))
        {
            status = (string)obj;
        }
        if (dict.TryGetValue("id", out obj))
        {
            // Unboxing needs the value to be a boxed long; a boxed int or double throws
            // InvalidCastException. Values beyond int range wrap in the default unchecked context.
            id = (int)(long)obj;
        }
        if (dict.TryGetValue("cmd", out obj))
        {
            cmd = (string)obj;
        }
        if (dict.TryGetValue("balance", out obj))
        {
            balance = (int)(long)obj;
        }
        if (dict.TryGetValue("second_balance", out obj))
        {
            second_balance = (int)(long)obj;
        }
        if (dict.TryGetValue("coins", out obj))
        {
            coins = (int)(long)obj;
        }
        if (dict.TryGetValue("transactionId", out obj))
        {
            transactionId = (string)obj;
        }
        if (dict.TryGetValue("msg", out obj))
        {
            msg = (string)obj;
        }
        timeReceipt = DateTime.Now;
    }
}
