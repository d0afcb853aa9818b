namespace DB
{
    /// <summary>
    /// How the player signed in: none (no sign-in yet), a local profile on this device, Google
    /// Play Games or Game Center.
    /// </summary>
    public enum AuthType
    {
        none,
        local,
        playService,
        gameCenter
    }
}
