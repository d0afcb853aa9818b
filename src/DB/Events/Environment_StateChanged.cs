using LanteTra;

namespace DB.Events
{
    /// <summary>
    /// An environment changed its state (activated, deactivated, scene ready...).
    /// </summary>
    public class Environment_StateChanged : GameEvent
    {
        /// <summary>
        /// The states by name, as some listeners write them: Environment_StateChanged.State.activation.
        /// </summary>
        public static class State
        {
            public const Environment_State activation = Environment_State.activation;
            public const Environment_State deactivation = Environment_State.deactivation;
            public const Environment_State sceneReady = Environment_State.sceneReady;
            public const Environment_State sceneRemove = Environment_State.sceneRemove;
            public const Environment_State remove = Environment_State.remove;
        }

        public readonly LanteTra.Environment environment;
        public readonly Environment_State state;
        public Environment_StateChanged(LanteTra.Environment environment, Environment_State state)
        {
            this.environment = environment;
            this.state = state;
        }
    }
}
