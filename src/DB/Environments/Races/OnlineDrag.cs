/*
 * A race environment for online drags that holds the online GUI atlas for its whole life: the
 * constructor locks it, and Remove unlocks it after the base teardown.
 */
namespace DB.Environments.Races
{
    public class OnlineDrag : Race
    {
        public OnlineDrag(DB.Race.Race race) : base(race)
        {
            onlineAtlas = LanteTra.UI.Atlas.LockTemporary("texture/gui/atlas/online/", "online");

			UnityEngine.Debug.LogWarning("Ololo! Online race env!");
        }

        public override void Update()
        {
            base.Update();
        }

        public override void Remove()
        {
            base.Remove();
            LanteTra.UI.Atlas.UnlockTemporary("online");
        }
        LanteTra.UI.Atlas onlineAtlas;
    }
}
