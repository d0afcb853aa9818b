/*
 * Runs the client side of an online drag race. Server chunks arrive through the connection's
 * custom-chunk event: race-state chunks drive local state changes, and physics chunks are compared
 * against locally recorded predictions to produce per-member corrections. Whenever the world
 * raises onUpdate, WorldUpdate records a snapshot of both cars into a bounded prediction list and
 * then applies the stored corrections, decaying them. Update sends the local control state to the
 * server at a fixed rate once the client is loaded. SetEnvironment must run first, since it
 * creates the prediction list, the corrections array and both race members.
 */
using System.Collections.Generic;
using UnityEngine;

using DB.Race.Drag;
using DB.Race;
using DB.Physic.Car;
using DB.Race.Online;
using DB.Cars;
using DB.GUI.Cameras;
using DB.Cars.Components;
using DB.Physic;
using DB.GUI.Race.Online;

namespace DB.Race.Scripts.Drag
{
	public class Drag_Online : Drag_Base
	{
		/// <summary>
		/// The same object passed to the base constructor, kept with its online type so
		/// onlineActivity (client index, car definitions) is reachable.
		/// </summary>
		DB.Race.Drag.Drag_Online onlineRace;

		readonly RaceServerConnection liveConnection;
		PlayerReadyState playerReadyState;

		public Drag_Online( DB.Race.Drag.Drag_Online race, RaceServerConnection liveConnection ) : base( race )
		{
			onlineRace = race;

			this.liveConnection = liveConnection;
			// Six bytes match what SendCountrollState writes: ready state 1, heating short 2, gear
			// 1, throttle 1, flags 1.
			sendControllBuffer = new RequestBufferWriter( 6 );
			this.liveConnection.onCustomChankReceived += RaceServerDataReceived;
			
			overrideSemophoreByScript = true;
			
			playerReadyState = PlayerReadyState.notReady;
		}
		
		/// <summary>
		/// Only state and physics chunks are handled. Physics snapshots are dropped while
		/// needSinchPhysic is off, which the heating and start-prepare transitions set.
		/// </summary>
		void RaceServerDataReceived( Chank chank )
		{ 
			RaceStateChankCode chankCode = (RaceStateChankCode)chank.chankType;
			switch( chankCode )
			{
				case RaceStateChankCode.stateSnapshot:
					ParcekRaceStateChank( chank );
					break;
					
				case RaceStateChankCode.physicSnapshot:
					if( needSinchPhysic )
						ParcePhysicShapshotChank( chank );
					break;
			}
		}

		public override void SetEnvironment( DB.Environments.Race environment )
		{
			base.SetEnvironment( environment );

			PreparePredictions();
			
			// Members are registered as server slots 0 and 1. Only the slot equal to clientIndex
			// is flagged as locally controlled, so race.members[i] keeps matching server slot i.
			player = new RaceMember( 0 );
			player.car = new Car( onlineRace.onlineActivity.carDefinition_1, this.environment );
			race.RegisterMember( player, onlineRace.onlineActivity.clientIndex == 0 );
			
			opponent = new RaceMember( 1 );
			opponent.car = new Car( onlineRace.onlineActivity.carDefinition_2, this.environment );
			race.RegisterMember( opponent, onlineRace.onlineActivity.clientIndex == 1 );

			// Only the player/opponent references are swapped. With clientIndex 1, player becomes
			// member 1 driving carDefinition_2, while race.members stays in slot order.
			if( onlineRace.onlineActivity.clientIndex != 0 )
			{
				Debug.Log( "менем игрока" );
				RaceMember sw = player;
				player = opponent;
				opponent = sw;
			}
		}

		public override void EnteryPoint()
		{
			base.EnteryPoint();
			// Reaching connectedAndLoaded is what lets Update start sending control state.
			playerReadyState = PlayerReadyState.connectedAndLoaded;
			Debug.Log( "Online race entery point" );
		}

		#region send controll
		RequestBufferWriter sendControllBuffer;
		/// <summary>
		/// 0.05 s, so about 20 control packets per second.
		/// </summary>
		const float sendControllInterval = 1f / 20f;
		float sendControllDelay = 0f;
		
		void SendCountrollState()
		{
			sendControllBuffer.Clear();

			//тут флаги готовности
			sendControllBuffer.WriteByte( (byte)playerReadyState );
			
			// Heating is sent in thousandths as a short. 0.8736 becomes 874, while the initial -1
			// becomes -999 because the cast truncates toward zero.
			sendControllBuffer.WriteShort( (short)( currentHeating * 1000f + 0.5f ) );
			
			//положение передачи
			int targetGear = player.physic.gearBox.targetGearIndex;
			sendControllBuffer.WriteByte( (byte)(targetGear) );
				
			//положение педали газа ( от 0 до 1 )
			float throttle = player.physic.control.throttle;
			// Throttle 0..1 is mapped to 0..255 and truncated, so 0.5 is sent as 127.
			sendControllBuffer.WriteByte( (byte)( throttle * 255f ) );

			//состояние Нитро
			int flags = 0;
			// Bit 0 of the flags byte carries nitro; the other bits stay zero.
			if( player.physic.control.nitroEnabled )
				flags |= 1;
				
			sendControllBuffer.WriteByte( (byte)flags );
			
			liveConnection.SendRequest( RequestCode.controllState, sendControllBuffer );
		}
		#endregion


		public override void Update( float dT )
		{
			base.Update( dT );

			if( playerReadyState >= PlayerReadyState.connectedAndLoaded )
			{
				// The delay is decremented by the frame time and then raised by the interval
				// rather than reset, which keeps the average rate. At most one packet goes out per
				// Update, so after a long frame it catches up over the following frames.
				sendControllDelay -= dT;
				if( sendControllDelay < 0 )
				{
					sendControllDelay += sendControllInterval;
					SendCountrollState();
				}
			}
			
			RaceState playerState = race.state;
			switch( playerState )
			{
				case RaceState.inProgress:
					if( !endedCameraEnabled )
					{
						// Fires once, when the controlled car is within 0.75 s of travel from the
						// finish. With raceDistance 402 and velocity.z 40, it triggers at z >=
						// 372.
						if( race.playerControllMember.physic.position.z >= raceDistance - race.playerControllMember.physic.velocity.z * 0.75f )
						{
							endedCameraEnabled = true;
							CarFallow.current.SwitchToFinish();
							RemoveDragInterface();
						}
					}
					break;
			}
		}

		public override void Remove()
		{
			base.Remove();

			RaceServerConnection.ReleaseLiveConnection();
		}
		
		
		#region predictions
		/// <summary>
		/// The chunk layout is a member count byte, a 24-bit server step, then one frame per
		/// member.
		/// </summary>
		void ParcePhysicShapshotChank( Chank physicChank )
		{
			if( race.members == null )
				return;
			
			byte membersCount = physicChank.ReadByte();
			
			int serverRaceStep = physicChank.ReadInt24();
			// The largest server-minus-local difference seen so far is kept as the offset. Server
			// step 1000 at local 940 gives 60; a later 1010 at local 955 gives 55, so 60 is kept
			// and the snapshot maps to local step 950.
			int stepOffset = serverRaceStep - race.world.currentStepIndex;
			if( stepOffset > serverStepOffset )
				serverStepOffset = stepOffset;
			
			int localRaceStep = serverRaceStep - serverStepOffset;
						
			PhysicPrediction prediction = GetNearestPrediction( localRaceStep );
			// A step of -1 marks that no stored prediction covers that local step.
			if( prediction.predictionStep == -1 )
			{
				//нет ближайшего предсказания, эта обработка (обновление) одиночка. можно пропустить её.
				Debug.Log( "Skip syck!" );
				return;
			}
			
			for( int i = 0; i < membersCount; i++ )
			{
				// Slot 0 pairs with snapshot_1 and slot 1 with snapshot_2, matching how
				// StorePrediction fills them from race.members.
				PredictionSnapshot snapshot = ( i == 0 ) ? prediction.snapshot_1 : prediction.snapshot_2;
				PredictionSnapshot actualSnapshot = ParceMemberFrame( race.members[i], physicChank );
				PredictionCorrection corr = snapshot.GetCorrection( actualSnapshot );
				// A new correction replaces whatever remained of the previous one for that member.
				corrections[ i ] = corr;
			}
		}
		
		/// <summary>
		/// The frame is read entirely from the chunk in ParceChank order, advancing the chunk's
		/// read position.
		/// </summary>
		PredictionSnapshot ParceMemberFrame( RaceMember member, Chank physicChank )
		{
			PredictionSnapshot snapshot;
			snapshot = new PredictionSnapshot();
			snapshot.ParceChank( physicChank );
			
			return snapshot;
		}

		/// <summary>
		/// Ordered oldest first with ascending steps and capped at 50 entries. It is locked because
		/// the chunk handler and WorldUpdate both touch it.
		/// </summary>
		LinkedList<PhysicPrediction> predictions;
		/// <summary>
		/// Remaining correction per race.members slot, consumed a little on every world update.
		/// </summary>
		PredictionCorrection[] corrections;
		
		void PreparePredictions()
		{
			predictions = new LinkedList<PhysicPrediction>();
			corrections = new PredictionCorrection[ 2 ];
			race.world.onUpdate += WorldUpdate;
		}

		/// <summary>
		/// The snapshot is stored before this update's correction is applied, so it records the
		/// state before the nudge.
		/// </summary>
		void WorldUpdate( float obj )
		{
			StorePrediction();
			ApplayCorrection();
		}
		
		void StorePrediction()
		{
			if( race.members == null || race.members[ 0 ] == null )
				return;
				
			PhysicPrediction prediction;
			prediction = new PhysicPrediction();
			
			prediction.predictionStep = race.world.currentStepIndex;
			prediction.snapshot_1 = new PredictionSnapshot( race.members[ 0 ].physic );
			prediction.snapshot_2 = new PredictionSnapshot( race.members[ 1 ].physic );
			
			lock( predictions )
			{
				predictions.AddLast( prediction );
				// Only the last 50 world steps are kept. A server snapshot mapping to an older
				// step finds no match and is skipped.
				while( predictions.Count > 50 )
					predictions.RemoveFirst();
			}
		}

		/// <summary>
		/// Starting at int.MinValue lets the first received snapshot always set the offset.
		/// </summary>
		int serverStepOffset = int.MinValue;//serverStep - localStep

		/// <summary>
		/// Walks from the oldest entry. An exact step match returns the stored prediction, and a
		/// step strictly between two neighbours returns their interpolation. An empty list, a step
		/// before the first entry, or a step after the last entry returns step -1.
		/// </summary>
		PhysicPrediction GetNearestPrediction( int stepIndex )
		{
			lock( predictions )
			{
				LinkedListNode<PhysicPrediction> next = predictions.First;
				while( next != null )
				{
					LinkedListNode<PhysicPrediction> current = next;
					next = next.Next;
					
					if( current.Value.predictionStep < stepIndex )
					{
						//это ещё не кадр, в котором тлеет нужный снап. Дальше.
						if( next == null )
						{
							Debug.Log( "  Error _1" );
							//то есть у нас нет информации о кадре где мы были СЕйЧАс.
							return new PhysicPrediction( -1 );
						}
						else
						{
							if( next.Value.predictionStep > stepIndex )
							{
								//следующий снап уже в следующем кадре. то есть наш снап где-то в середине, надо интерполировать.
								int offset = next.Value.predictionStep - current.Value.predictionStep;
								// The cast to float keeps the division fractional. Neighbours at
								// 10 and 14 with stepIndex 11 give t = 0.25.
								float t = ( stepIndex - (float)current.Value.predictionStep ) / offset;
											
								PhysicPrediction lerpedSnap = PhysicPrediction.Lerp( current.Value, next.Value, t );
								return lerpedSnap;
							}
						}
					}
					else
					{
						if( current.Value.predictionStep == stepIndex )
						{
							//просто в этот кадр снап соответствует точно.
							return current.Value;
						}
						else
						{
							//это - undefiend. current.Value.predictionStep превысил stepIndex, то есть мы уже в новом кадре.
							if( next == null )
							{
								Debug.Log( "  Error _2" );
								//то есть у нас нет информации о кадре где мы были СЕйЧАС. 
								return new PhysicPrediction( -1 );
							}
						}
					}
				}
			}
			
			Debug.Log( "  Error _3" );
			return new PhysicPrediction( -1 );
		}


		/// <summary>
		/// Runs every world update while syncing. Each member's remaining correction is applied
		/// through a mask that, for the locally controlled member, leaves out gear and velocity,
		/// plus position during the classic start.
		/// </summary>
		void ApplayCorrection()
		{
			if( !needSinchPhysic )
				return;
			
			for( int i = 0; i < corrections.Length; i++ )
			{
				var corr = corrections[ i ];
				CarPhysic phys = race.members[ i ].physic;
				
				CorrectionMask mask = CorrectionMask.every;
				if( i == race.playerControllMember.index )
				{
					mask &= ~CorrectionMask.velocity;
					mask &= ~CorrectionMask.gear;
					
					if( race.state == RaceState.classicStartProcess )
						mask &= ~CorrectionMask.position;
				}

				corr.ApplayTo( phys, mask );
				// PredictionCorrection is a struct, so the copy that ApplayTo decayed must be
				// stored back. Without this the decay and the gear reset would be lost.
				corrections[ i ] = corr;
			}
		}
		#endregion
		
		
		#region race synch
		/// <summary>
		/// The first byte is the server state. A state different from the local one goes to a
		/// transition handler. A repeat of the current state only matters for the start process and
		/// the ended state, and all others are ignored.
		/// </summary>
		void ParcekRaceStateChank( Chank stateChank )
		{
			RaceState eventState = (RaceState)stateChank.ReadByte();
			if( race.state != eventState )
			{
				switch( eventState )
				{
					case RaceState.waitPlayerConnectiong:
						ChangeState_WaitConnectiong( stateChank );
						break;
					
					case RaceState.tireHeating:
						ChangeState_StartHeating( stateChank );
						break;

					case RaceState.tireHeatingEnded:
						ChangeState_HeatingEnded( stateChank );
						break;
					
					case RaceState.startPrepare:
						ChangeState_StartPrepare( stateChank );
						break;
						
					case RaceState.classicStartProcess:
						ChangeState_CheckStartingAllow( stateChank );
						break;

					case RaceState.inProgress:
						Change_ChangeToRaceInProgress( stateChank );
						break;
					
					case RaceState.ended:
						Change_RaceEndedStateChanged( stateChank );
						break;

					
					default:
						Debug.LogWarning( "Unhandled raceEvent transfer to " + eventState);
						break;
				}
			}
			else
			{
				switch( eventState )
				{
					case RaceState.classicStartProcess:
						ChangeState_UpdateStartProcess( stateChank );
						break;
						
					case RaceState.ended:
						ChangeState_UpdateEnding( stateChank );
						break;
				}
			}
			
		}
		
		void ChangeState_WaitConnectiong( Chank stateChank )
		{
			needSinchPhysic = true;
			race.SetState( RaceState.waitPlayerConnectiong );
			
			// The 24-bit value is milliseconds, so 2500 becomes 2.5 s.
			stateTime = stateChank.ReadInt24() * 0.001f;
		}
		
		void ChangeState_StartHeating( Chank stateChank )
		{
			needSinchPhysic = false;
			heating = drag_race.StartHeating( onlineRace.onlineActivity.clientIndex );
			
			stateTime = stateChank.ReadInt24() * 0.001f;
			
			// Completion stores the heating value and sets heatingComplited, which the next
			// control packet reports to the server.
			drag_race.onHeatingComplited += ( float value )=>
			{
				Debug.Log( "Heating complitted " + value );
				currentHeating = value;
				playerReadyState = PlayerReadyState.heatingComplited;
			};
			
			// Elapsed server time decides the start. At 2 s a timer starts heating after 3 s more;
			// at 7 s heating starts at once with ForcedStart(7.5).
			if( stateTime < 5f )
				new LanteTra.Timer( 5f - stateTime, () => { heating.ForcedStart( 0.2f ); }, "Online_ForcedStartHeading", false, null );
			else
				heating.ForcedStart( 14.5f - stateTime );
			
			heatingGUI = heating.gui;
			// Blocking automatic ending leaves the end of heating to the server's tireHeatingEnded
			// chunk.
			heatingGUI.blockAutomateEnding = true;
			heatingGUI.HideSkipButton();
		}
		
		void ChangeState_HeatingEnded( Chank stateChank )
		{
			if( heatingGUI != null )
			{
				// Unfinished heating is completed through Skip plus one Update before the screen
				// fades.
				if( !heating.complited )
				{
					heating.Skip();
					heating.Update();
				}
				heatingGUI.DetachCarAndFadeScreen();
				race.SetState( RaceState.tireHeatingEnded );
			}
		}
		
		void ChangeState_StartPrepare( Chank stateChank )
		{
			needSinchPhysic = false;
			if( heatingGUI != null )
			{
				Debug.Log( "Надо бы удалять ГУИ!" );
				heatingGUI.Remove();
				heatingGUI = null;
			}
			
			race.SetState( RaceState.startPrepare );
		}
		
		void ShowWaitPlayerLabel()
		{
			WaitConnection gui = new WaitConnection( this );
			Handled cameraController = new Handled( "online.WaitOpponent" );
			cameraController.cameraPosition = new Vector3( -5.4f, 3.46f, -6.9f );
			cameraController.cameraRotation = Quaternion.Euler( 13.7f, 33.45f, 0f );
			environment.cameraController = cameraController;
		}
		
		/// <summary>
		/// Only marks readiness, which is sent to the server; the actual start waits for a
		/// classicStartProcess chunk.
		/// </summary>
		public override void BeginStartProcess()
		{
			playerReadyState = PlayerReadyState.startPrepared;			
		}
		
		void ChangeState_CheckStartingAllow( Chank stateChank )
		{
			float time = stateChank.ReadInt24() * 0.001f;
			SemophoreState semophoreState = (SemophoreState)stateChank.ReadByte();
			
			// A client not yet prepared ignores the chunk while the semaphore is still none; local
			// state is unchanged, so the next chunk is tried again as a transition. Once lights
			// are shown, the camera animation is finished to catch up.
			if( playerReadyState < PlayerReadyState.startPrepared )
			{
				if( semophoreState == SemophoreState.none )
					return;
				
				currentCameraAnimation.Complite();
			}
			
			race.SetState( RaceState.classicStartProcess );
			stateTime = time;
			needSinchPhysic = true;
			
			race.semophoreState = semophoreState;
		}
		
		void Change_ChangeToRaceInProgress( Chank stateChank )
		{
			needSinchPhysic = true;
			race.semophoreState = SemophoreState.go;
			race.SetState( RaceState.inProgress );
		}
		
		void ChangeState_UpdateStartProcess( Chank stateChank )
		{
			// The time is read to keep the chunk position aligned with the semaphore byte that
			// follows.
			float time = stateChank.ReadInt24() * 0.001f;
			SemophoreState semophoreState = (SemophoreState)stateChank.ReadByte();
			
			race.semophoreState = semophoreState;
		}
		
		void Change_RaceEndedStateChanged( Chank stateChank )
		{
			float time = stateChank.ReadInt24() * 0.001f;
			
			// The chunk is acted on only once the car is 70 past the finish or slower than 3.
			// Until then the local state stays unchanged, so later ended chunks come through here
			// again.
			if( race.playerControllMember.physic.position.z > raceDistance + 70f || race.playerControllMember.physic.velocity.z < 3f )
			{
				for( int i = 0; i < 2; i++ )
				{
					// A byte above 10 marks that progress data for this slot follows in the chunk.
					bool isNext = stateChank.ReadByte() > 10;
					if( !isNext ) continue;
					
					race.members[ i ].progress.ParseFromChank( stateChank );
				}
				
				race.EndRace( true );
				LanteTra.UI.MusicManager.Disable( true );
			}
		}
		
		void ChangeState_UpdateEnding( Chank stateChank )
		{
			float time = stateChank.ReadInt24() * 0.001f;

			for( int i = 0; i < 2; i++ )
			{
				bool isNext = stateChank.ReadByte() > 10;
				if( !isNext ) continue;
				
				race.members[ i ].progress.ParseFromChank( stateChank );
			}
		}
			
		#endregion

		int maxServerStep = 0;
		bool needSinchPhysic = false;

		/// <summary>
		/// The handled flag is set for the states handled here and passed on to the base
		/// implementation.
		/// </summary>
		public override void RaceStateChanged( RaceState oldState, RaceState newState, bool handled )
		{
			var members = race.members;
			switch( newState )
			{
				case RaceState.waitPlayerConnectiong:
					ShowWaitPlayerLabel();
					handled = true;
					break;

				case RaceState.tireHeatingEnded:
					handled = true;
					break;
					

				case RaceState.ended:
					DB.Events.Manager.Race_Ended( race, player.progress );

					this.activity.RaceEnded( player.progress.winner );
					RemoveDragInterface();
					CreateComplitedGUI();
					handled = true;
					break;
			}
			
			base.RaceStateChanged( oldState, newState, handled );
		}
		
		
		
		#region heating synch
		bool endedCameraEnabled = false;

		/// <summary>
		/// Stays -1 until the heating completion event supplies a value.
		/// </summary>
		float currentHeating = -1f;
		DB.GUI.Race.Heating.TireHeating heatingGUI;
		DB.Physic.Car.TireHeating heating;
		#endregion
		
		
		const float raceEndingForcedEnd = 3f;

	}
	
	/// <summary>
	/// Both cars' physics state at one local world step; step -1 marks "not found".
	/// </summary>
	public struct PhysicPrediction
	{
		public int predictionStep;
		
		public PredictionSnapshot snapshot_1;
		public PredictionSnapshot snapshot_2;
		
		
		public PhysicPrediction( int predictionStep ) : this()
		{
			this.predictionStep = predictionStep;
		}

		public void ApplayCorrection( PredictionCorrection correction )
		{
			
		}

		/// <summary>
		/// The step is truncated after interpolation, while the snapshots are interpolated field by
		/// field.
		/// </summary>
		public static PhysicPrediction Lerp( PhysicPrediction a, PhysicPrediction b, float t )
		{
			return new PhysicPrediction()
			{
				predictionStep = (int)( a.predictionStep + ( b.predictionStep - a.predictionStep ) * t ),
				snapshot_1 = PredictionSnapshot.Lerp( a.snapshot_1, b.snapshot_1, t ),
				snapshot_2 = PredictionSnapshot.Lerp( a.snapshot_2, b.snapshot_2, t )
			};
		}
	}

	/// <summary>
	/// Predicted minus server state for one car, bled into the physics gradually by ApplayTo.
	/// </summary>
	public struct PredictionCorrection
	{
		public int stepsCount;
		
		public Vector3 position;
		internal Vector3 velocity;
		internal Vector3 angularVelocity;
		
		public NitroStateCorrection nitroState;
		public GearboxStateCorrection gearState;
		public int RPM;


		
		/// <summary>
		/// Position, velocity and angular velocity move by 5% of the remaining error per call, and
		/// the remainder shrinks to 93%. From a 1 m error the first call moves 0.05 m, and the
		/// total moved approaches 0.05/0.07, about 0.71 m.
		/// </summary>
		internal void ApplayTo( CarPhysic phys, CorrectionMask mask )
		{
			phys.position -= position * 0.05f;
			position *= 0.93f;

			phys.velocity -= velocity * 0.05f;
			velocity *= 0.93f;
			
			phys.angularVelocity -= angularVelocity * 0.05f;
			angularVelocity *= 0.93f;
			
			// An RPM error of 200 adjusts by (int)(-9.5) = -9. The remaining RPM error decays only
			// when the rpm bit is in the mask.
			phys.engine.CurrectRPM( (int)( RPM * -0.05f + 0.5f ) );
			if( (mask & CorrectionMask.rpm) != 0 )
				RPM = (int)( RPM * 0.93f );
			
			if( (mask & CorrectionMask.nitro) != 0 )
			{
				switch( nitroState )
				{
					case NitroStateCorrection.needEnable:
						phys.engine.EnableNitro();
						break;

					case NitroStateCorrection.needDisable:
						phys.engine.DisableNitro();
						break;
				}
			}

			// The gear is stepped once toward the server's gear, then reset so later calls do not
			// repeat the change.
			if( (mask & CorrectionMask.gear) != 0 )
			{
				switch( gearState )
				{
					case GearboxStateCorrection.switchUp:
						phys.gearBox.ChangeUp( false );
						break;

					case GearboxStateCorrection.switchDown:
						phys.gearBox.ChangeDown();
						break;
				}
				gearState = GearboxStateCorrection.noChange;
			}
		}
		
		/// <summary>
		/// Only the continuous fields are summed; nitro, gear and stepsCount start at their
		/// defaults.
		/// </summary>
		public static PredictionCorrection operator + ( PredictionCorrection a, PredictionCorrection b )
		{
			return new PredictionCorrection()
			{
				position  =  a.position + b.position ,
				velocity  =  a.velocity + b.velocity ,
				angularVelocity  =  a.angularVelocity + b.angularVelocity ,
				RPM  =  a.RPM + b.RPM 
			};
		}
	}


	public struct PredictionSnapshot
	{
		public Vector3 position;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public int currentRPM;

		public int targetGear;
		public bool nitroEnabled;
		

		public PredictionSnapshot( CarPhysic physic ) : this()
		{
			position = physic.position;
			velocity = physic.velocity;
			angularVelocity = physic.angularVelocity;
			// RPM is truncated to an int when captured.
			currentRPM = (int)physic.engine.currentRPM;
			
			nitroEnabled = physic.engine.nitroEnabled;
			targetGear = physic.gearBox.targetGearIndex;
		}
		
		public static PredictionSnapshot Lerp( PredictionSnapshot a, PredictionSnapshot b, float t )
		{
			return new PredictionSnapshot()
			{
				position = Vector3.Lerp( a.position, b.position, t ),
				velocity = Vector3.Lerp( a.velocity, b.velocity, t ),
				angularVelocity = Vector3.Lerp( a.angularVelocity, b.angularVelocity, t ),
				
				currentRPM = (int)( Mathf.Lerp( a.currentRPM, b.currentRPM, t ) + 0.5f ),
				
				nitroEnabled = Mathf.Lerp( a.nitroEnabled ? 1 : 0, b.nitroEnabled ? 1 : 0, t ) >= 0.5f,
				targetGear = (int)( Mathf.Lerp( a.targetGear, b.targetGear, t ) + 0.5f )
			};
		}

		/// <summary>
		/// This instance is the prediction and fact is the server state. The differences are
		/// prediction minus fact, so ApplayTo subtracting them moves toward the server.
		/// </summary>
		public PredictionCorrection GetCorrection( PredictionSnapshot fact )
		{
			PredictionCorrection res;
			res = new PredictionCorrection();
			
			res.position = position - fact.position;
			res.velocity = velocity - fact.velocity;
			res.angularVelocity = angularVelocity - fact.angularVelocity;

			res.RPM = currentRPM - fact.currentRPM;
			
			if( fact.nitroEnabled != nitroEnabled )
				res.nitroState = fact.nitroEnabled ? NitroStateCorrection.needEnable : NitroStateCorrection.needDisable;
			
			else
				res.nitroState = NitroStateCorrection.noChange;
			
			if( fact.targetGear != targetGear )
			{
				if( fact.targetGear < targetGear )
					res.gearState = GearboxStateCorrection.switchDown;
					
				else
					res.gearState = GearboxStateCorrection.switchUp;
			}
			else
				res.gearState = GearboxStateCorrection.noChange;
			
			return res;
		}

		/// <summary>
		/// Must read in the server's order: three fixed-point vectors, an RPM short, then a flags
		/// byte.
		/// </summary>
		internal void ParceChank( Chank physicChank )
		{
			position = physicChank.ReadFixedVector3();
		
			velocity = physicChank.ReadFixedVector3();
			
			angularVelocity = physicChank.ReadFixedVector3();
			
			currentRPM = physicChank.ReadShort();
			
			byte flag = physicChank.ReadByte();
			nitroEnabled = ( flag & 1 ) == 0 ? false : true;
			// Bit 0 is nitro and bits 1-3 are the gear, 0..7. A flag of 11 gives nitro on and gear
			// 5.
			targetGear = ( flag >> 1 ) & 7;
		}
	}
}
