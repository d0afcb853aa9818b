/*
 * Base for quests shown to the player, each supplying an icon name and BeginExecution. Completing
 * one opens the QuestComplited popup unless a static lock count is above zero. Callers pair
 * LockComplitingWindow with UnlockComplitingWindow, and may then call CheckComplitedQuests to show
 * a completed active quest. Helpers clear the garage toolkit stack or push a city map.
 */
using DB.Environments;
using DB.GUI.Popup;

namespace DB.Progress.Quests {
    public abstract class VisibleQuest : Quest {

        /// <summary>
        /// Shared by all visible quests and counted rather than flagged, so overlapping locks each
        /// need their own unlock.
        /// </summary>
        private static int complitedWindowLockingCount;

        public VisibleQuest(QuestID id, QuestType type) : base(id, type, false) {
        }

        public abstract string iconName { get; }

        public virtual bool executingAllow { get { return true; } }

        public abstract void BeginExecution();

        public override void Complite() {
            base.Complite();
            TryShowComplitedWindow();
        }

        protected void ReturnToGarage(System.Action onComplited = null) {
            OwnerGarage garage = LanteTra.Environment.current as OwnerGarage;
            // Outside the garage nothing runs, including onComplited.
            if (garage != null)
                garage.garageGUI.ClearToolkitStack(() => {
                    if (onComplited != null)
                        onComplited();
                });
        }

        protected void GoToCitymap() {
            ReturnToGarage();
            LanteTra.Environment.PushEnvironment(new MapViewNew());
        }

        public static void LockComplitingWindow() {
            complitedWindowLockingCount++;
        }

        public static void UnlockComplitingWindow() {
            complitedWindowLockingCount--;
        }

        public static void CheckComplitedQuests() {
            foreach (Quest q in activeQuests) {
                VisibleQuest vq = q as VisibleQuest;
                if (vq == null)
                    continue;
                if (vq.state == QuestState.complited) {
                    QuestComplited.Open(vq);
                    // Only the first completed visible quest gets a popup per call; others wait
                    // for a later call.
                    return;
                }
            }
        }

        private void TryShowComplitedWindow() {
            if (complitedWindowLockingCount > 0)
                return;
            QuestComplited.Open(this);
        }
    }
}
