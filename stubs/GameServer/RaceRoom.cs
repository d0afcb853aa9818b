// Stands in for the game's server: one online drag race on the race server (stages, a drag model of both cars driven by the controls the clients send, results).
using System;
using System.Net;
using System.Text.Json.Nodes;

namespace GameServer
{
	/// <summary>One racer: the controls it last sent and its car on the server's drag model.</summary>
	public sealed class RaceMember
	{
		public PlayerState player;
		public int index;
		public JsonNode carDef;
		public int clientID;
		public IPEndPoint endPoint;
		public bool authorized;

		// controls, as the last control-state datagram gave them
		public ReadyState ready;
		public float heating = -1f;
		public int gear;
		public float throttle;
		public bool nitro;
		public double lastInputTime = -1;

		// drag model
		public double bestTime;	// the car's best 402 m time from its stats, seconds
		public double vmax, a0;
		public double distance, velocity;
		public int lastGear;
		public bool finished;
		public double raceTime = -1, reaction = -1, rollout = -1, to100 = -1, finishSpeed = -1;
		public int shiftingGood, shiftingBest;
		public bool winner;

		public void SetupModel()
		{
			bestTime = 14.0;
			JsonArray drag = carDef?["stats"]?["drag"] as JsonArray;
			if (drag != null)
			{
				double best = double.MaxValue;
				foreach (JsonNode n in drag)
				{
					double t;
					if (n != null && double.TryParse(n.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out t) && t > 0 && t < best)
						best = t;
				}
				if (best != double.MaxValue) bestTime = best;
			}
			bestTime = Math.Max(6.0, Math.Min(40.0, bestTime));
			// v = vmax (1 - e^(-t/tau)) with tau = T/3 covers 402.34 m in T seconds.
			double tau = bestTime / 3.0;
			vmax = RaceRoom.Distance / (bestTime * (1.0 - (1.0 - Math.Exp(-3.0)) / 3.0));
			a0 = vmax / tau;
		}
	}

	public sealed class RaceRoom
	{
		public const double Distance = 402.34;	// drag_402, as Drag_Base sets it
		public const double StepTime = 0.003;	// DB.Physic.World.stepTime: snapshots carry the step index
		public const int Gears = 5;
		/// <summary>Lanes of the online map (region_1_Illegal): member 0 at x = 2.11, member 1 at x = -2.11; cars start at y 0.5.</summary>
		public static readonly float[] LaneX = { 2.11f, -2.11f };
		public const float StartY = 0.5f;

		public int id;
		public int secretCode;
		public readonly RaceMember[] members = new RaceMember[2];
		public RaceStage stage = RaceStage.waitPlayerConnectiong;
		public double created;	// server clock, seconds
		public double stageStart;
		public double goTime = -1;
		public double endTime = -1;
		public double claimAcceptAt, beginAt;
		public bool claimSent, beginSent;
		public bool resultsApplied;
		public bool closed;
		double lastStateSend = -1, lastPhysicSend = -1, lastSimTime = -1;

		public const double WaitTimeout = 60, HeatingTimeout = 17, HeatingEndedTime = 1.5, StartPrepareTimeout = 10,
			LightsTime = 2.5, RaceTimeout = 90, AfterFirstFinishTimeout = 20, EndedKeep = 15;

		public RaceMember MemberByClientID(int clientID)
		{
			foreach (RaceMember m in members)
				if (m != null && m.authorized && m.clientID == clientID) return m;
			return null;
		}

		public void SetStage(RaceStage newStage, double now)
		{
			stage = newStage;
			stageStart = now;
			lastStateSend = -1;
		}

		bool All(Func<RaceMember, bool> test)
		{
			return test(members[0]) && test(members[1]);
		}

		/// <summary>Advances the race and returns the datagram for each member to send now (null: nothing).</summary>
		public byte[][] Tick(double now)
		{
			double inStage = now - stageStart;
			switch (stage)
			{
				case RaceStage.waitPlayerConnectiong:
					if (All(m => m.authorized && m.ready >= ReadyState.connectedAndLoaded))
						SetStage(RaceStage.tireHeating, now);
					else if (now - created > WaitTimeout)
						End(now);
					break;
				case RaceStage.tireHeating:
					if (All(m => m.ready >= ReadyState.heatingComplited) || inStage > HeatingTimeout)
						SetStage(RaceStage.tireHeatingEnded, now);
					break;
				case RaceStage.tireHeatingEnded:
					if (inStage > HeatingEndedTime)
						SetStage(RaceStage.startPrepare, now);
					break;
				case RaceStage.startPrepare:
					if (All(m => m.ready >= ReadyState.startPrepared) || inStage > StartPrepareTimeout)
						SetStage(RaceStage.classicStartProcess, now);
					break;
				case RaceStage.classicStartProcess:
					if (inStage >= LightsTime)
					{
						goTime = now;
						lastSimTime = now;
						SetStage(RaceStage.inProgress, now);
					}
					break;
				case RaceStage.inProgress:
					Simulate(now);
					bool anyFinished = members[0].finished || members[1].finished;
					double firstFinish = Math.Min(members[0].finished ? members[0].raceTime : double.MaxValue, members[1].finished ? members[1].raceTime : double.MaxValue);
					if (All(m => m.finished) || now - goTime > RaceTimeout || (anyFinished && now - goTime - firstFinish > AfterFirstFinishTimeout))
						End(now);
					break;
				case RaceStage.ended:
					Simulate(now);
					if (inStage > EndedKeep) closed = true;
					break;
			}

			bool sendState = lastStateSend < 0 || now - lastStateSend >= (stage == RaceStage.classicStartProcess ? 0.1 : 0.2);
			bool sendPhysic = (stage == RaceStage.inProgress || stage == RaceStage.ended) && (lastPhysicSend < 0 || now - lastPhysicSend >= 0.05);
			if (!sendState && !sendPhysic) return null;

			ChunkWriter w = new ChunkWriter();
			if (sendPhysic)
			{
				lastPhysicSend = now;
				WritePhysic(w, now);
			}
			if (sendState)
			{
				lastStateSend = now;
				WriteState(w, now);
			}
			byte[] datagram = w.ToArray();
			return new byte[][] { members[0].authorized ? datagram : null, members[1].authorized ? datagram : null };
		}

		void End(double now)
		{
			endTime = now;
			// Lower time wins; a member that did not finish loses; nobody wins when neither finished.
			RaceMember a = members[0], b = members[1];
			if (a.finished && (!b.finished || a.raceTime <= b.raceTime)) a.winner = true;
			else if (b.finished) b.winner = true;
			SetStage(RaceStage.ended, now);
		}

		void WriteState(ChunkWriter w, double now)
		{
			int ms = (int)Math.Min(0xFFFFFF, Math.Max(0, (now - stageStart) * 1000));
			w.Begin(RaceChunkType.stateSnapshot).Byte((int)stage);
			switch (stage)
			{
				case RaceStage.waitPlayerConnectiong:
				case RaceStage.tireHeating:
					w.Int24(ms);
					break;
				case RaceStage.classicStartProcess:
					w.Int24(ms).Byte((int)LightsAt(now - stageStart));
					break;
				case RaceStage.ended:
					w.Int24(ms);
					foreach (RaceMember m in members)
					{
						// a byte above 10 announces a result record for that member
						w.Byte(11);
						w.Byte(m.finished ? 1 : 0).Byte(m.winner ? 1 : 0)
							.Byte(Math.Min(255, m.shiftingGood)).Byte(Math.Min(255, m.shiftingBest)).Byte(StartingTier(m))
							.Fixed((float)m.raceTime).Fixed((float)m.to100).Fixed((float)m.reaction).Fixed((float)m.rollout)
							.Fixed((float)m.finishSpeed).Fixed(m.heating);
					}
					break;
			}
			w.End();
		}

		public static Lights LightsAt(double t)
		{
			if (t < 1.0) return Lights.stady;
			if (t < 1.5) return Lights.ready_1;
			if (t < 2.0) return Lights.ready_2;
			if (t < LightsTime) return Lights.ready_3;
			return Lights.go;
		}

		static int StartingTier(RaceMember m)
		{
			if (m.reaction < 0) return 0;
			if (m.reaction < 0.2) return 3;
			if (m.reaction < 0.4) return 2;
			if (m.reaction < 0.7) return 1;
			return 0;
		}

		void WritePhysic(ChunkWriter w, double now)
		{
			int step = (int)((now - created) / StepTime) & 0xFFFFFF;
			w.Begin(RaceChunkType.physicSnapshot).Byte(2).Int24(step);
			foreach (RaceMember m in members)
			{
				w.Fixed(LaneX[m.index]).Fixed(StartY).Fixed((float)m.distance);
				w.Fixed(0f).Fixed(0f).Fixed((float)m.velocity);
				w.Fixed(0f).Fixed(0f).Fixed(0f);
				w.Short(Rpm(m));
				int g = m.gear < 0 ? 0 : Math.Min(7, m.gear);
				w.Byte((m.nitro ? 1 : 0) | (g << 1));
			}
			w.End();
		}

		static int Rpm(RaceMember m)
		{
			if (m.gear <= 0) return (int)(1000 + 6000 * m.throttle);
			double top = GearTop(m, m.gear);
			return (int)(1000 + 6000 * Math.Min(1.0, m.velocity / top));
		}

		static double GearTop(RaceMember m, int gear)
		{
			return m.vmax * Math.Min(gear, Gears) / Gears;
		}

		/// <summary>Integrates both cars from the last tick to now in 10 ms steps.</summary>
		void Simulate(double now)
		{
			if (lastSimTime < 0) lastSimTime = now;
			while (lastSimTime + 0.01 <= now)
			{
				lastSimTime += 0.01;
				foreach (RaceMember m in members)
					Step(m, 0.01, lastSimTime - goTime);
			}
		}

		void Step(RaceMember m, double dt, double t)
		{
			if (m.gear > m.lastGear && m.lastGear >= 1 && !m.finished)
			{
				double frac = m.velocity / GearTop(m, m.lastGear);
				if (frac >= 0.9) { m.shiftingBest++; m.shiftingGood++; }
				else if (frac >= 0.75) m.shiftingGood++;
			}
			m.lastGear = m.gear;

			double a;
			if (m.finished || stage == RaceStage.ended)
			{
				a = m.velocity > 0 ? -8.0 : 0;
			}
			else if (m.gear <= 0 || m.throttle <= 0.01f)
			{
				a = m.velocity > 0 ? -0.8 : 0;
			}
			else
			{
				if (m.reaction < 0) m.reaction = t;
				double top = GearTop(m, m.gear);
				double low = m.vmax * (m.gear - 1) / Gears;
				double gearFactor = m.velocity < low * 0.8 ? 0.5 : 1.0;
				double heatFactor = 0.9 + 0.1 * Math.Max(0, Math.Min(1, m.heating));
				a = m.a0 * m.throttle * (1.0 - m.velocity / m.vmax) * gearFactor * heatFactor * (m.nitro ? 1.3 : 1.0);
				if (m.velocity >= top) a = Math.Min(a, 0);
			}

			double before = m.distance;
			m.velocity = Math.Max(0, m.velocity + a * dt);
			m.distance += m.velocity * dt;

			if (!m.finished && stage == RaceStage.inProgress)
			{
				if (m.rollout < 0 && m.distance >= 0.3) m.rollout = t;
				if (m.to100 < 0 && m.velocity >= 100 / 3.6) m.to100 = t;
				if (m.distance >= Distance)
				{
					double part = m.distance > before ? (Distance - before) / (m.distance - before) : 1;
					m.raceTime = t - dt + dt * part;
					m.finishSpeed = m.velocity * 3.6;
					m.finished = true;
				}
			}
		}
	}
}
