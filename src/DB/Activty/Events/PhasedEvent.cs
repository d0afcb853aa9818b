using System;
using System.Collections.Generic;
using System.Text;
using LanteTra.Common;
using LanteTra.Tools.Unity;

namespace DB.Activty.Events
{
	/// <summary>
	/// An event raced again and again: each win is a step, and three phases end at their target
	/// steps (counted from the start of the event). Reaching a phase's target makes its reward
	/// ready to take; passing the last one complites the event. Every race gets a new opponent
	/// (InitActivityRace) and pays the current phase's race silver and experience.
	/// </summary>
	public class PhasedEvent : EventActivity
	{
		readonly PhasedRewardInitData initData;
		EventPhaseState[] _phases = new EventPhaseState[0];
		int step;
		int phaseSeed;

		public event Action<PhasedEvent, EventPhase> onPhaseChanged;
		public event Action<PhasedEvent> onProgressChanged;

		public PhasedEvent(PhasedRewardInitData initData, EventActivityType type) : base(type)
		{
			this.initData = initData;
			raceDefinition = RaceDefinition.drag_402;
		}

		/// <summary>
		/// The seed of the current race's opponent.
		/// </summary>
		public int raceRandomSeed
		{
			get { return randomSeed; }
		}

		public EventPhaseState[] phases
		{
			get { return _phases; }
		}

		/// <summary>
		/// The phase whose target is not reached yet, or complited after the last one.
		/// </summary>
		public EventPhase phase
		{
			get
			{
				for (int i = 0; i < _phases.Length; i++)
					if (step < _phases[i].targetStep)
						return (EventPhase)i;
				return EventPhase.complited;
			}
		}

		/// <summary>
		/// Share of the current phase done, 0..1 (1 once every phase is done).
		/// </summary>
		public float currentPhaseProgress
		{
			get
			{
				int index = (int)phase;
				if (index >= _phases.Length)
					return 1f;
				int from = index == 0 ? 0 : _phases[index - 1].targetStep;
				int to = _phases[index].targetStep;
				if (to <= from)
					return 1f;
				return (float)(step - from) / (to - from);
			}
		}

		public bool complitedOrExpired
		{
			get { return complited || timeToExpire <= 0; }
		}

		public override void InitNewEvent()
		{
			phaseSeed = UnityEngine.Random.Range(0, int.MaxValue);
			step = 0;
			BuildPhases();
			InitActivityRace();
		}

		/// <summary>
		/// Draws the phase rewards from the seed, so a loaded event gets the same ones.
		/// </summary>
		void BuildPhases()
		{
			Common.PushRandomState(phaseSeed);
			EventPhaseInitData[] data = { initData.phase1_init_data, initData.phase2_init_data, initData.phase3_init_data };
			_phases = new EventPhaseState[data.Length];
			int offset = 0;
			for (int i = 0; i < data.Length; i++)
			{
				_phases[i] = EventPhaseState.GetRandomVariant(data[i], offset);
				offset = _phases[i].targetStep;
			}
			Common.PopRandomSeed();
			ApplyPhasePay();
		}

		void ApplyPhasePay()
		{
			int index = Math.Min((int)phase, _phases.Length - 1);
			if (index < 0)
				return;
			winMoney = _phases[index].race_silver;
			winExpa = _phases[index].race_exp;
		}

		/// <summary>
		/// Sets up the next race: a new seed for the opponent (subclasses pick the car).
		/// </summary>
		protected virtual void InitActivityRace()
		{
			randomSeed = UnityEngine.Random.Range(0, int.MaxValue);
		}

		public override void RaceEnded(bool win)
		{
			base.RaceEnded(win);
			if (complitedOrExpired)
				return;

			if (win)
			{
				EventPhase before = phase;
				step++;
				for (int i = 0; i < _phases.Length; i++)
					if (step >= _phases[i].targetStep)
						_phases[i].SetReady();
				EventPhase after = phase;
				ApplyPhasePay();
				if (onProgressChanged != null)
					onProgressChanged(this);
				if (after != before && onPhaseChanged != null)
					onPhaseChanged(this, after);
				if (after == EventPhase.complited)
				{
					EventComplited();
					return;
				}
			}
			InitActivityRace();
			RaceRerolled();
		}

		public override void ToJSON(StringBuilder stream)
		{
			base.ToJSON(stream);
			stream.Append(",\"step\":").Append(step);
			stream.Append(",\"pSeed\":").Append(phaseSeed);
			stream.Append(",\"rewards\":[");
			for (int i = 0; i < _phases.Length; i++)
			{
				if (i > 0)
					stream.Append(',');
				stream.Append((int)_phases[i].state);
			}
			stream.Append(']');
		}

		public override void ParceJSON(Dictionary<string, object> root)
		{
			base.ParceJSON(root);
			step = root.GetInt("step", 0);
			phaseSeed = root.GetInt("pSeed", 0);
			BuildPhases();
			List<object> states = root.GetArray("rewards", 3);
			for (int i = 0; i < _phases.Length; i++)
			{
				RewardState state = (RewardState)states.GetInt(i, (int)RewardState.unreached);
				_phases[i].InitState(state);
			}
			InitActivityRace();
		}
	}
}
