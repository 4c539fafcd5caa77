/*
 * Holds one room's settings and seat data, filled from a colon-separated list or from creation
 * arguments, with static helpers for game names.
 */
using System;

public class RoomData
{
    string id, name;
    int roomSize, bet, limit, game, roomFilled;


    string roomType;
    string address;
    string nameServer;

    public string[] UserNames, UserAvatars;
    public bool[] Ready;

    public string coords;
    public string tiles;
    public string seed;

    public string index;
    public string step;

    public RoomData() { }
    /// <summary>
    /// Needs at least ten fields, and fields 2 to 6 must be integers, or it throws.
    /// "r1:Room:4:100:6:5:2:host:9000:s1" gives size 4, bet 100, game 6, limit 5, filled 2, address
    /// "host:9000" and server s1; the address is rejoined from fields 7 and 8 because the split
    /// broke it at its own colon.
    /// </summary>
    public RoomData(string data) : this()
    {
        var fields = data.Split(':');
        id = fields[0];
        name = fields[1];
        roomSize = Int32.Parse(fields[2]);
        bet = Int32.Parse(fields[3]);
        game = Int32.Parse(fields[4]);
        limit = Int32.Parse(fields[5]);
        roomFilled = Int32.Parse(fields[6]);
        address = fields[7] + ':' + fields[8];
        nameServer = fields[9];
    }

    public string Id { get { return id; } }
    public string Name { get { return name; } set { name = value; } }
    public int RoomSize { get { return roomSize; } set { roomSize = value; } }
    public int Bet { get { return bet; } set { bet = value; } }
    public int Limit { get { return limit; } set { limit = value; } }
    public int MyIndex { get; set; }
    public int ReadyWait { get; set; }
    public int Game { get { return game; } set { game = value; } }
    public int RoomFilled { get { return roomFilled; } set { roomFilled = value; } }
    public string RoomType { get { return roomType; } set { roomType = value; } }
    public string Address { get { return address; } }
    public string NameServer { get { return nameServer; } }

    /// <summary>
    /// Reads args 2 to 5, so args must hold at least six entries; the creator is counted as the
    /// only occupant.
    /// </summary>
    public void Created(string[] args)
    {
        id = args[2];
        address = args[3];
        nameServer = args[4];
        roomType = args[5];
        roomFilled = 1;
    }

    public static string GetGameTitle(int codeGame)
    {
        return TextManager.GetString(GetGameName(codeGame));
    }

    /// <summary>
    /// Maps the codes shown to text keys for TextManager; any other code gets a label with the
    /// number in it.
    /// </summary>
    public static string GetGameName(int codeGame)
    {
        switch (codeGame)
        {
            case 6: return "mexican";
            case 9: return "draw";
            case 10: return "block";
            case 11: return "muggins";
        }
        return "Unknown (" + codeGame + ')';
    }

    /// <summary>
    /// Builds avatar and name arrays from roomSize and string.Empty, then puts the creator in seat
    /// 0.
    /// </summary>
    public void SetCreateInfo(string avatar, string name)
    {
        UserAvatars = Mahjong.Utils.CreateArray<string>(roomSize, string.Empty);
        UserAvatars[0] = avatar;
        UserNames = Mahjong.Utils.CreateArray<string>(roomSize, string.Empty);
        UserNames[0] = name;
    }
}
