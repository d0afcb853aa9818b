/*
 * Defines a base race event that carries its type and a stop flag that handlers can set with
 * StopPropagation, plus an event raised when a race state completes, carrying that state.
 */
using UnityEngine;

namespace DB.Race.Events
{
    public abstract class Event
    {
        public readonly EventType type;
        private bool _stopped;
        public bool propagationStoped => _stopped;

        public Event(EventType type)
        {
            this.type = type;
        }

        public void StopPropagation()
        {
            _stopped = true;
        }
    }



    public class StateComplited : Event
    {
        public RaceState state;

        public StateComplited(RaceState state) : base (EventType.stateComplited)
        {
            this.state = state;
        }
    }
}
