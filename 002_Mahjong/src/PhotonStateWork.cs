/// <summary>
/// What the Photon connection is for: nothing, the master (lobby), a game room, or a reconnect
/// to a room.
/// </summary>
public enum PhotonStateWork
{
    None,
    Master,
    Game,
    Reconnect
}
