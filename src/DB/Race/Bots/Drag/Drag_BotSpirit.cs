/*
 * Drives a drag race bot by replaying recorded keyframes from a TestDriveSpirit onto its car
 * physics. During the start phases, Update only works the throttle. Once the race is in progress,
 * it interpolates between the two keyframes around the race script's state time and writes the
 * result into the physics. When the keyframes run out, the bot is left to ride free.
 */
using DB.Physic.Car;
using DB.Race.Drag;
using DB.Race.Scripts.Drag.Quests;
using UnityEngine;

namespace DB.Race.Bots.Drag
{
	public class Drag_BotSpirit : Bot
	{
		TestDriveSpirit spirit;
		int currentFrameIndex;
		bool freeRide;
		
		public Drag_BotSpirit(RaceMember member, Drag_Base race, TestDriveSpirit spirit) : base(member, race)
		{
			this.spirit = spirit;
			this.freeRide = false;
		}


		public override void Update()
		{
			base.Update();
			switch (race.state)
			{
				case RaceState.classicStartProcess:
					CarPhysic physic = raceMember.physic;
					// Pulls the throttle toward 85% of the engine's ratio range: at a ratio of 0.5
					// of max it rises by 0.0105 per update, and above 0.85 it falls.
					raceMember.physic.control.throttle += (0.85f - physic.engine.currentRatio / physic.engine.maxRatios) * 0.03f;
					break;
				
				case RaceState.rollonStartProcess:
					physic = raceMember.physic;
					physic.control.throttle = 0f;
					break;
						
				case RaceState.inProgress:
					// если не закончен вывод
					if (!freeRide)
					{
						// есть состояние из файла
						SpiritKeyFrame frameA = spirit.frames[currentFrameIndex];

						// состояние гоночной машины
						float currentDistance = race.script.stateTime;

						// проигрался весь кейфрейм - переход на следующий
						while (frameA.progressNext <= currentDistance)
						{
							currentFrameIndex++;
							// если дошли до конца массива ключевых кадров - то дальше едем без привязки к ним
							if (currentFrameIndex >= spirit.frames.Length - 1)
							{
								freeRide = true;
								return;
							}
							else
							{
								frameA = spirit.frames[currentFrameIndex];
							}
						}
						SpiritKeyFrame frameB = spirit.frames[currentFrameIndex + 1];
						float length = frameB.progress - frameA.progress;
						float local = currentDistance - frameA.progress;
						// A zero span between keyframes would divide by zero, so frameA is used as
						// it is.
						SpiritKeyFrame frame = length != 0 ? SpiritKeyFrame.Lerp(frameA, frameB, local / length) : frameA;

						CarPhysic phys = raceMember.physic;
						// The recorded x coordinate drives the physics z axis.
						phys.position.z = frame.position.x;
						phys.position.y = frame.position.y;
						phys.rotation = frame.rotation;
						phys.velocity = frame.velocity;
						phys.angularVelocity = frame.angularVel;
						// Only upshifts follow the recording; a lower recorded gear causes no
						// downshift.
						if (frameA.gear > phys.gearBox.targetGearIndex)
						{
							// Выставляем переключение, пускай доедет до нужного значения оборотов %)
							phys.gearBox.ChangeUp(false);
						}
						phys.SinchronizeModel();

					}
					break;
			}
		}
    }
}
