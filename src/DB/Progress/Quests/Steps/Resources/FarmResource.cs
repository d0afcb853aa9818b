/*
 * Adds each positive change in a chosen resource's count to the step's progress. FarmResource
 * subscribes to the resource-changed event when bound and unsubscribes when unbound. Events for
 * other resources, events with a zero or negative delta, and all events after the step is
 * complited are ignored.
 */
using System;
using UnityEngine;

namespace DB.Progress.Quests.Steps.Resources
{
    public class FarmResource : Incremental
    {

        public readonly ResourceID resource;
        public FarmResource(Quest quest, ResourceID resource, int needCount, int skipPrice) : base(quest, needCount, skipPrice)
        {
            this.resource = resource;
            // The resource is appended to className, so steps for different resources get distinct
            // class names.
            className = "FarmResource_"+ resource;
            // The resource's display name is looked up by its integer enum value and formatted
            // into the step name.
            name = LanteTra.Localization.GetFormatetString("quest.step.name.farmResource", LanteTra.Localization.GetString("resource.name." + (int)resource));

        }
        public override void BindEvents()
        {
            base.BindEvents();
            Events.Manager.onResource_CountChanged += ResourceChanged;
        }



        void ResourceChanged(Events.Resource_CountChanging evnt)
        {
            // Stops counting once complited, even if the handler is still bound.
            if (complited)
                return;
            if (evnt.resource == resource)
                if (evnt.delta > 0)
                    IncrementCount(evnt.delta);
        }

        public override void UnbindEvents()
        {
            base.UnbindEvents();
            Events.Manager.onResource_CountChanged -= ResourceChanged;

        }

    }
}
