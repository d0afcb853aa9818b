/*
 * Shows reward screens one after another inside a shared holder element. Rewards are queued at the
 * back or pushed to the front. ExecuteRewards dequeues one and runs it with a continuation that
 * calls ExecuteRewards again. The chain moves on only when that reward calls Complited, and the
 * final callback runs once the queue is empty. The queue, the last executed action and the
 * rewardAvailable flag are static and shared by all callers.
 */
namespace DB.Activty
{
    using DB.Progress.MetaData;
    using LanteTra;
    using LanteTra.Common;
    using LanteTra.UI;
    using System;
    using System.Collections.Generic;

    public struct AddRewardInfo
    {
        public AddRewardID id;
        public int param;

        public static AddRewardInfo Parse(Dictionary<string, object> json)
        {
            // Null input gives the default value: id 0 and param 0. Missing keys also read as 0.
            if (json == null)
            {
                return new AddRewardInfo();
            }
            AddRewardInfo info = new AddRewardInfo {
                id = (AddRewardID) json.GetInt("type", 0),
                param = json.GetInt("param", 0)
            };
            return info;
        }
    }

    public class RewardAction
    {
        private static RewardAction lastAction = null;
        protected Action onComplited;
        protected LanteTra.UI.Element parentElement;
        private static Queue<RewardAction> actionsQueue = new Queue<RewardAction>(10);

		public RewardAction()
       {      
       }

		/// <summary>
		/// Turns rewards off, drops every pending reward and forgets the last action. The next
		/// ExecuteRewards will therefore empty the holder.
		/// </summary>
		public static void DesableRewards() {
			rewardAvailable = false;
			actionsQueue.Clear();
			lastAction = null;
		}


        public static void AddRewardToBegin(RewardAction reward)
        {
            // Rebuilds the queue so the new reward comes first and the earlier entries keep their
            // order.
            RewardAction[] array = actionsQueue.ToArray();
            actionsQueue.Clear();
            actionsQueue.Enqueue(reward);
            foreach (RewardAction item in array)
            {
                actionsQueue.Enqueue(item);
            }
        }

		/// <summary>
		/// When the previously run action sets this, the holder is not emptied before the next
		/// action, so its UI stays in place.
		/// </summary>
		public bool blockClearing
		{
			get;
			protected set;
		}

		public virtual void Complited()
		{
	       if(onComplited != null)
	         onComplited();
		}

		public static Activty.RewardAction Create(AddRewardInfo reward)
		{						
	      AddRewardID id = reward.id;
			// Only openRegion is mapped, to a RegionOpened screen built from param. Every other id
			// falls through to the exception.
			if (id != AddRewardID.openRegion) {
			   
      } else {
	         return new DB.GUI.Race.RaceEnded.RegionOpened(reward.param);			      
	     }
         throw new Exception("Unknown AditionReward " + reward.id);
		}
	   
		public static void EnableRewards()
		{
			rewardAvailable = true;
		}

		public static void EnqueueRewards(RewardAction reward)
		{
			actionsQueue.Enqueue(reward);
		}

		public static void ExecuteRewards(LanteTra.UI.Element holder, Action onComplited)
		{
	      // lastAction here is the reward that ran before, not the one about to be dequeued.
	      if (lastAction == null || !lastAction.blockClearing)
			   holder.Empty();
			  if(actionsQueue.Count == 0)
			{
			   onComplited();
			   return;
			}
			RewardAction a = actionsQueue.Dequeue();
	        // The recursion goes on only when this reward invokes the continuation. lastAction is
	        // updated after Execute returns.
	        a.Execute(delegate {
				ExecuteRewards(holder, onComplited);
			}, holder);
			lastAction = a;
      }



		protected virtual void Execute(Action onComplited, LanteTra.UI.Element parentElement)
		{
		  // The callback and holder are stored before the one-argument overload runs. Overrides of
		  // that overload can then rely on parentElement.
		  this.onComplited = onComplited;
	     this.parentElement = parentElement;
		  Execute(onComplited);
		}

		/// <summary>
		/// The form older reward screens override (they keep their parent element from their
		/// constructor); the two-argument Execute calls it after storing the holder.
		/// </summary>
		public virtual void Execute(Action onComplited)
		{
		  this.onComplited = onComplited;
		}




		public static bool rewardAvailable
		{
			get;
			private set;
		}

      
   }
}
