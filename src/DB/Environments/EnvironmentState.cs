namespace DB.Environments
{
    /// <summary>
    /// The names scripts compare an Environment_StateChanged state with: loaded is the moment the
    /// environment's scene is ready, activated the moment it becomes current.
    /// </summary>
    public static class EnvironmentState
    {
        public const LanteTra.Environment_State loaded = LanteTra.Environment_State.sceneReady;
        public const LanteTra.Environment_State activated = LanteTra.Environment_State.activation;
    }
}
