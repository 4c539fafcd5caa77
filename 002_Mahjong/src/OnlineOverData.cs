/// <summary>
/// The end of an online match as the game server tells it: both players' shown data and whether this
/// player won.
/// </summary>
public class OnlineOverData
{
    public OnlinePlayerData PlayerData { get; private set; }
    public OnlinePlayerData RivalData { get; private set; }
    public bool IsWin { get; private set; }

    public OnlineOverData(OnlinePlayerData player, OnlinePlayerData rival, int winnerScore, int looserScore, bool isWin)
    {
        PlayerData = player;
        RivalData = rival;
        IsWin = isWin;
    }
}
