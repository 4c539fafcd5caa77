/*
 * Records the latest sync reply; the parsed data is not read, and each call replaces Last.
 */
using System;
using System.Collections.Generic;
using Mahjong.Model;

public class ResponseSync {
    private DateTime timeReceipt;
    public static ResponseSync Last;

    public ResponseSync() {
    }

    public static ResponseSync Deserialize(Dictionary<string, object> dict) {
        return Last = new ResponseSync();
    }
}
