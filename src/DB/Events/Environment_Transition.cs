namespace DB.Events
{
    /// <summary>
    /// The stack is returning from one environment to the one below it. Listeners may change where
    /// it goes: ReplaceTagretEnvironment drops the target and goes to the given environment (or,
    /// with null, to the next one on the stack); InsertEnvironment shows the given environment
    /// first and keeps the target on the stack under it.
    /// </summary>
    public class Environment_Transition : GameEvent
    {
        public readonly LanteTra.Environment from;
        public readonly LanteTra.Environment to;

        public bool canceled { get; private set; }
        public bool removeTarget { get; private set; }
        public LanteTra.Environment replaced { get; private set; }

        public Environment_Transition(LanteTra.Environment from, LanteTra.Environment to)
        {
            this.from = from;
            this.to = to;
        }

        public void ReplaceTagretEnvironment(LanteTra.Environment environment)
        {
            canceled = true;
            removeTarget = true;
            replaced = environment;
        }

        public void InsertEnvironment(LanteTra.Environment environment)
        {
            canceled = true;
            removeTarget = false;
            replaced = environment;
        }
    }
}
