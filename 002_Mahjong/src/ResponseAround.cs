/*
 * Parses a leaderboard reply into status fields, the player's own entry, and the top and scores
 * lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResponseAround {

    public readonly string cmd;
    public readonly OnlinePlayerData player;
    public readonly OnlinePlayerData[] top;
    public readonly OnlinePlayerData[] scores;

    public readonly string status;
    public readonly string error;

    /// <summary>
    /// Each key is optional, and missing ones leave the field null; player must hold a parsed
    /// dictionary, and top and scores parsed lists.
    /// </summary>
    public ResponseAround(Dictionary<string, object> dict) {
        object value;
        if (dict.TryGetValue("status", out value)) {
            status = (string)value;
        }
        if (dict.TryGetValue("cmd", out value)) {
            cmd = (string)value;
        }
        if (dict.TryGetValue("error", out value)) {
            error = (string)value;
        }
        if (dict.TryGetValue("player", out value)) {
            player = new OnlinePlayerData(value as Dictionary<string, object>);
        }
        if (dict.TryGetValue("top", out value)) {
            top = GetPlayersArray(value as List<object>);
        }
        if (dict.TryGetValue("scores", out value)) {
            scores = GetPlayersArray(value as List<object>);
        }
    }

    /// <summary>
    /// Builds one OnlinePlayerData per element; a null list throws at list.Count, and elements that
    /// are not dictionaries are passed on as null.
    /// </summary>
    private OnlinePlayerData[] GetPlayersArray(List<object> list) {
        OnlinePlayerData[] value = new OnlinePlayerData[list.Count];
        for(int i = 0; i < value.Length; ++i) {
            value[i] = new OnlinePlayerData(list[i] as Dictionary<string, object>);
        }
        return value;
    }

}
