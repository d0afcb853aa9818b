namespace LanteTra
{
    /// <summary>
    /// activation is 0 and is the default state.
    /// </summary>
    public enum Environment_State
    {
        activation,
        deactivation,
        sceneReady,
        sceneRemove,
        remove
    }
}
