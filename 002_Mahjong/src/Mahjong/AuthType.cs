namespace Mahjong
{
    /// <summary>
    /// The stored sign-in type; None (-1) is what Settings.Social.AuthType reads when nothing is
    /// stored.
    /// </summary>
    public enum AuthType
    {
        None = -1,
        Self,
        Facebook,
        Vkontakte
    }
}
