/// <summary>
/// The game server connection. Ok is Connected. The default is Connected, not Connecting, so
/// that a client's first Connect raises its change.
/// </summary>
public enum PhotonStateConnect
{
    Connected,
    Ok = Connected,
    Connecting,
    Disconnected
}
