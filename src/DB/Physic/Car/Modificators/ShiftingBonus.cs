/*
 * Temporary car modifier. Once applied, it multiplies every positive engine torque by bonus and
 * puts bonus minus one into a grip slot it claims. On expiry it unhooks the torque handler and
 * zeroes that slot, so ApplayToCar must run before Expire.
 */
using DB.Race;

namespace DB.Physic.Car.Modificators
{
	public class ShiftingBonus:Modificator
	{
		float bonus;
		int gripBonusOffset;
		public ShiftingBonus(float bonus,float time)
		{
			this.bonus = bonus;
			SetTemporary (time);
		}

		override protected void Expire()
		{
			base.Expire ();
			targetCar.engine.onProcessing -= EngineProcessing;
			targetCar.SetGripBonus (0, gripBonusOffset);
		}

		void EngineProcessing(EngineDataStream dataStream)
		{
			if (dataStream.fullTorque > 0)
				dataStream.fullTorque *= bonus;
		}

		public override void ApplayToCar (CarPhysic targetCar,Race.Race race)
		{
			base.ApplayToCar (targetCar,race);
			this.targetCar.engine.onProcessing += EngineProcessing;

			// The car sums grip bonuses from slots; this one holds bonus - 1, so 1.2 adds 0.2.
			gripBonusOffset = this.targetCar.GetGripBonusOffset ();
			this.targetCar.SetGripBonus (bonus - 1f, gripBonusOffset);
		}
	}
}
