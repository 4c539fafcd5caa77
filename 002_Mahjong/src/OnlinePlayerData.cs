/*
 * Immutable player record for leaderboard data, built either from values or from a parsed JSON
 * object.
 */
using System.Collections.Generic;

public class OnlinePlayerData {
    public readonly string username;
    public readonly string avatar;
    public readonly int score;

    public readonly int rank;
    public readonly int games;

    /// <summary>
    /// Rank and games default to -1 here.
    /// </summary>
    public OnlinePlayerData(string username, string avatar, int score)
        : this(username, avatar, score, -1, -1) {
    }

    public OnlinePlayerData(string username, string avatar, int score, int rank, int games) {
        this.username = username;
        this.avatar = avatar;
        this.score = score;
        this.rank = rank;
        this.games = games;
    }

    /// <summary>
    /// Missing keys leave their field at null or 0, so rank and games become 0 here rather than -1.
    /// Numbers are unboxed as long, so a value boxed as another numeric type throws
    /// InvalidCastException.
    /// </summary>
    public OnlinePlayerData(Dictionary<string, object> dict) {
        object value;
        if (dict.TryGetValue("username", out value)) {
            username = (string)value;
        }
        if (dict.TryGetValue("avatar", out value)) {
            avatar = (string)value;
        }
        if (dict.TryGetValue("score", out value)) {
            score = (int)(long)value;
        }
        if (dict.TryGetValue("rank", out value)) {
            rank = (int)(long)value;
        }
        if (dict.TryGetValue("games", out value)) {
            games = (int)(long)value;
        }
    }
}
