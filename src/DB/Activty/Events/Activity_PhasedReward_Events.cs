// using DB.Level; (no such namespace in this version)
using DB.Progress;
using System;
using UnityEngine;
using LanteTra.Common;

namespace DB.Activty.Events
{
	/// <summary>
	/// Configuration of one event phase: the step to reach, silver and exp per race, and the reward
	/// variants one is drawn from.
	/// </summary>
	public struct EventPhaseInitData
	{
		public int targetStep;
		public int race_Silver;
		public int race_Expa;
		public DB.Progress.RewardInitData[] availableRewards;

		public static EventPhaseInitData ParseJSON(System.Collections.Generic.Dictionary<string, object> root)
		{
			var self = new EventPhaseInitData();
			self.targetStep = root.GetInt("length", 0);

			self.race_Silver = root.GetInt("race_silver", 0);
			self.race_Expa = root.GetInt("race_exp", 0);
			var rewardsJSON = root.GetArray("reward", 10);
			// An empty reward list becomes a single default entry, so GetRandomVariant always has
			// at least one variant to pick.
			if (rewardsJSON.Count > 0)
			{
				var rewards = new DB.Progress.RewardInitData[rewardsJSON.Count];
				for (int i = 0; i < rewards.Length; i++)
				{
					var rInitdata = DB.Progress.RewardInitData.ParseJSON(rewardsJSON.GetJSON(i, "{}"));
					rewards[i] = rInitdata;
				}
				self.availableRewards = rewards;
			}
			else
			{
				self.availableRewards = new[] {new DB.Progress.RewardInitData()};
			}
			return self;
		}
	}

	public class PhasedRewardInitData
	{
		public EventPhaseInitData phase1_init_data;
		public EventPhaseInitData phase2_init_data;
		public EventPhaseInitData phase3_init_data;
		
		/// <summary>
		/// Exactly three phases are read by index 0, 1 and 2, each falling back to "{}" when that
		/// entry is missing.
		/// </summary>
		public virtual void ParseJSON(System.Collections.Generic.Dictionary<string, object> root)
		{
			var phasesJSON = root.GetArray("phases", 3);
			this.phase1_init_data = EventPhaseInitData.ParseJSON(phasesJSON.GetJSON(0, "{}"));
			this.phase2_init_data = EventPhaseInitData.ParseJSON(phasesJSON.GetJSON(1, "{}"));
			this.phase3_init_data = EventPhaseInitData.ParseJSON(phasesJSON.GetJSON(2, "{}"));
		}
	}

	/// <summary>
	/// Runtime state of one phase. It moves from unreached to ready to taked, and each of these
	/// transitions fires onStateChanged.
	/// </summary>
	public class EventPhaseState
	{
		public readonly DB.Progress.ProgressReward reward;
		public readonly int targetStep;
		public readonly int race_silver;
		public readonly int race_exp;
		
		private bool stateInited;

		private EventPhaseState(int targetStep, int race_silver, int race_exp, ProgressReward reward)
		{
			this.targetStep = targetStep;
			this.reward = reward;
			this.race_silver = race_silver;
			this.race_exp = race_exp;
		}

		public RewardState state
		{
			get;
			private set;
		}

		public event System.Action<EventPhaseState> onStateChanged;
		/// <summary>
		/// May be called only once and throws on a second call. It sets the restored state without
		/// firing onStateChanged.
		/// </summary>
		public void InitState(RewardState state)
		{
			if(stateInited)
				throw new Exception("Reward state already inited");
			stateInited = true;
			this.state = state;
		}
		/// <summary>
		/// Acts only from unreached; calls in any other state are ignored.
		/// </summary>
		public void SetReady()
		{
			if(state != RewardState.unreached) { return; }
			this.state = RewardState.ready;
			if(onStateChanged != null) { onStateChanged(this);}
		}

		/// <summary>
		/// Acts only from ready. The reward is applied before listeners are notified, so a second
		/// call does nothing.
		/// </summary>
		public void Take()
		{
			if(state != RewardState.ready) { return;}
			this.state = RewardState.taked;
			reward.ApplayReward();
			if(onStateChanged != null) { onStateChanged(this);}
		}

		/// <summary>
		/// Draws a reward variant uniformly at random, since the integer Range excludes its upper
		/// bound, and shifts the target step by stepOffset. If creation throws, the issue is logged
		/// to metrics and a fallback phase is returned: 10 steps plus the offset, 200 silver, 20
		/// exp and a money reward of 150.
		/// </summary>
		public static EventPhaseState GetRandomVariant(EventPhaseInitData initData, int stepOffset)
		{
			try
			{
				var variant = initData.availableRewards[UnityEngine.Random.Range(0, initData.availableRewards.Length)];
				var self = new EventPhaseState(initData.targetStep + stepOffset, initData.race_Silver, initData.race_Expa, ProgressReward.Create(variant.type, variant.count, variant.param));
				return self;
			}
			catch(Exception e)
			{
				Metrics.LogEvent("issue", new MetricEventParam("activity", "rewardCreateException"));
				Metrics.LogError("RandomReward create exception. " + e.Message, e.StackTrace);
				return new EventPhaseState(10 + stepOffset, 200, 20, new DB.Progress.Rewards.Money(150));
			}
		}

	}
}
