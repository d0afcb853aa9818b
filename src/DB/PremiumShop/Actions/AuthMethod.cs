namespace DB.PremiumShop.Actions
{
    /// <summary>
    /// Sign-in outcomes as the start screen checks them. AuthenticationManager reports a sign-in
    /// that did not happen (failed or declined) with AuthType.none, so fail is that value.
    /// </summary>
    public static class AuthMethod
    {
        public const AuthType fail = AuthType.none;
    }
}
