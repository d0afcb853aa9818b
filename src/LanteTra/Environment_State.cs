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
        remove,
        /// <summary>The map view entered its build mode.</summary>
        buildModeOn,
        /// <summary>Older name of activation.</summary>
        active = activation
    }
}
