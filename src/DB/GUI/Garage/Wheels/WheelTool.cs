namespace DB.GUI.Garage.Wheels
{
	using System;
	using UnityEngine;
	using LanteTra.UI;
	using LanteTra;
	using Tools = LanteTra.Tools;
	using DB.Cars;

	/// <summary>Wheel changer Toolkit</summary>
	public class WheelTool : Toolkit
	{
		/// <summary>Allow to get instsance of WheelTool</summary>
		public static WheelTool current;

		/// <summary>
		/// Built once in the static constructor; a partition's index here is the index used by the
		/// partition selector.
		/// </summary>
		private static WheelsPartition[] partition;
		private static string[] partitionNames;

		/// <summary>Toolkit for success wheels partition</summary>
		private PartitionSelector partitionSelector;

		/// <summary>Toolkit for chose variant of wheel disk</summary>
		private VariantSwitcher diskVariantSwitcher;

		/// <summary>Select back or front wheel</summary>
		private AxisSelector axisSelector;

		/// <summary>Camera controller for wheel changing</summary>
		private DB.GUI.Cameras.WheelsPrewiew wheelPreviewCC;

		/// <summary>Reserv controller for changing back</summary>
		private CameraController oldController;

		/// <summary>User car</summary>
		private Car car;

		#region Position change array
		/// <summary>before</summary> 
		private AnimationCurve oldX;
		/// <summary>before</summary>
		private AnimationCurve oldY;
		/// <summary>before</summary>
		private AnimationCurve oldZ;

		/// <summary>after</summary>
		private AnimationCurve newX;
		/// <summary>after</summary>
		private AnimationCurve newY;
		/// <summary>after</summary>
		private AnimationCurve newZ;
		#endregion

		/// <summary>Current selectedd axis</summary>
		private int selectedAxis;

		/// <summary>Lock controles</summary>
		private bool locked;

		/// <summary>Create toolkit</summary>
		public WheelTool() : base()
		{
			current = this;

			car = Car.selected;
			oldController = Environments.Garage.current.cameraController;
			wheelPreviewCC = new DB.GUI.Cameras.WheelsPrewiew(car);

			Environments.Garage.current.cameraController = wheelPreviewCC;
			// The wheels are kept straight while they are viewed. Remove sets the steer angle back
			// to -0.6.
			car.physic.control.steerAngle = 0f;

			// Create and add toolkit for chose partition of wheels
			Atlas a = Atlas.LockTemporary("texture/gui/atlas/wheels/", "wheels");
			partitionSelector = new PartitionSelector(partitionNames);
			partitionSelector.onPartitionChanged += SetSlot;
			partitionSelector.AppendTo(container);

			// Create and add toolkit for chose variant of wheel disk
			diskVariantSwitcher = new VariantSwitcher(this);
			diskVariantSwitcher.onVariantChanged += VariantChanged;
			diskVariantSwitcher.onVariantAplayed += ApplayDisk;
			diskVariantSwitcher.AppendTo(container);

			// Create and add axis selector
			axisSelector = new AxisSelector(car);
			axisSelector.AppendTo(container);

			// The axis is set before the onChange handler is attached, so this first call does not
			// run SetAxis.
			axisSelector.SetAxis(0, false);
			axisSelector.onChange += SetAxis;
			// Holds on to the old and new disk objects so VariantChanged can animate them. It is
			// released in Remove.
			car.KeepChangedDisk(true);

			#region Initialize transform position change
			oldX = Tools.Unity.Common.CurveDeserealize("0:0:2.43:2.43;0.3:0.3:0:0;1:0.3:0:0");
			oldY = Tools.Unity.Common.CurveDeserealize("0:0:0:0;1:0:0:0");
			oldZ = Tools.Unity.Common.CurveDeserealize("0:0:0:0;0.20:0.039:0:0;1:3:2.03:32.03");
			newX = Tools.Unity.Common.CurveDeserealize("0:0.3:0:0;0.8:0.3:0:0;1:0:-4.18:-4.18");
			newY = Tools.Unity.Common.CurveDeserealize("0:0:0:0;1:0:0:0");
			newZ = Tools.Unity.Common.CurveDeserealize("0:-3:0.17:0.17;0.8:-0.039:0:0;1:0:0:0");
			#endregion

			UpdateSwitchers();
		}

		/// <summary>Initialize wheel partitions and their localized names</summary>
		static WheelTool()
		{
			partition = new WheelsPartition[]{WheelsPartition.standart, WheelsPartition.sport, WheelsPartition.rays};
			partitionNames = new string[partition.Length];
			for(int i = 0; i < partition.Length; i++)
				partitionNames[i] = Localization.GetString("wheels.type." + partition[i]);
		}

		#region Inner Logic ------------------------------------------------
		/// <summary>Callds when axis is changed</summary>
		/// <param name="axis">New axis Id</param>
		private void SetAxis(int axis)
		{
			selectedAxis = axis;
			wheelPreviewCC.SetSlot(axis);
			UpdateSwitchers();
		}

		/// <summary>Reset all switchers corresponding to changed axle</summary>
		private void UpdateSwitchers()
		{
			// Axis 0 maps to wheel2_model and every other axis to wheel_model. The same mapping is
			// used for the tmp fields and for Applay.
			int currentModel = selectedAxis == 0 ? car.wheel2_model : car.wheel_model;
			WheelDescription w = Wheels.GetByID(currentModel);

			for(int i = 0; i < partition.Length; i++)
			{
				// If the wheel's partition is not in the list, neither selector is updated.
				if(partition[i] == w.partition)
				{
					partitionSelector.ChangePartition(i);
					diskVariantSwitcher.ChangeVariantSet(w.partition, w.id);
					break;
				}
			}
		}

		/// <summary>Landing method called to get case - programmer user dont changed axle</summary>
		/// <returns>True if axle changed</returns>
		public bool AxisChanged()
		{
			// A tmp value of -1 means the axle has no pending, unapplied wheel.
			if(selectedAxis == 0)
				return car.wheel2_model_tmp != -1;
			else
				return car.wheel_model_tmp != -1;
		}

		/// <summary>Confirmation changes - called ApplayInGame for axle wheels</summary>
		/// <param name="wheelID">Unused param</param>
		private void ApplayDisk(int wheelID)
		{
			if(selectedAxis == 0) car.ApplayWheel2();
			else car.ApplayWheel();

			axisSelector.UpdateSlotChanging();
			Progress.GameProgress.ForseSave();
		}

		/// <summary>Calls after change variant in partition. Made little bit visual magic (on protected method) and change model (DB.Car method)</summary>
		/// <param name="wheelID">Wheel ID</param>
		private void VariantChanged(int wheelID)
		{
			Transform oldTrans = null;
			Transform newTrans = null;

			// Axis 1 uses suspension entry 1 and any other axis uses entry 3; that entry gives the
			// force point and stiffness.
			int currentAxis = selectedAxis == 1 ? 1 : 3;
			Vector3 forcePoint = car.physic.suspensionPhysic[currentAxis].lastContactPoint;
			// The upward force is five times the suspension's current stiffness. It is applied on
			// every tick of the animation.
			Vector3 force = Vector3.up * car.physic.suspensionPhysic[currentAxis].currentStiffness * 5f;

			UpdatableObject flyawayRoutine = null;
			float progress = 0f;
			bool inited = false;
			flyawayRoutine = new UpdatableObject((dt)=>
			{
				// The first tick only places the disks. After that, progress grows by 2 per
				// second, so the swap takes about half a second.
				if(inited) progress += dt * 2f;
				inited = true;

				oldTrans.localPosition = new Vector3(oldX.Evaluate(progress), oldY.Evaluate(progress), oldZ.Evaluate(progress));
				newTrans.localPosition = new Vector3(newX.Evaluate(progress), newY.Evaluate(progress), newZ.Evaluate(progress));

				car.physic.ApplayForce(force, forcePoint);

				if(progress > 1f)
				{
					newTrans.localPosition = Vector3.zero;
					// changedDisk[1] holds the old disk, which is destroyed only after the fly-out
					// ends; changedDisk[0] is destroyed when the swap starts.
					UnityEngine.Object.Destroy(car.changedDisk[1]);
					LanteTra.Application.RemoveUpdatableObject(flyawayRoutine);

					float pitchPacal = UnityEngine.Random.Range(0.85f, 1.15f);
					LanteTra.UI.SoundManager.PlayIntarface("shared.styling_elementSet_" + UnityEngine.Random.Range(0, 2), UnityEngine.Random.Range(0.2f, 0.3f), false, 0f, pitchPacal, false);

					partitionSelector.locked = false;
					diskVariantSwitcher.locked = false;
					locked = false;
				}
			}, -1f);

			Action<SuspensionVisual> wheelLoaded = null;
			wheelLoaded = (s)=>
			{
				s.onModelReady -= wheelLoaded;
				// The routine starts only once the new disk model exists, so newTrans is set
				// before the routine first uses it.
				flyawayRoutine.Enable();
				newTrans = s.GetDiskGO().transform.Find("hide");
				newTrans.localPosition = new Vector3(newX.Evaluate(0f), newY.Evaluate(0f), newZ.Evaluate(0f));

				float pitchPacal = UnityEngine.Random.Range(0.85f, 1.15f);
				LanteTra.UI.SoundManager.PlayIntarface("shared.styling_elementOut_" + UnityEngine.Random.Range(0, 2), UnityEngine.Random.Range(0.3f, 0.4f), false, 0f, pitchPacal, false);
			};

			// The handler is attached before the tmp model is set, so a model that becomes ready
			// at once is still caught.
			car.suspension[currentAxis].onModelReady += wheelLoaded;
			if(selectedAxis == 0) car.wheel2_model_tmp = wheelID;
			else car.wheel_model_tmp = wheelID;

			// With no kept disk pair nothing can be animated, so the handler is detached and the
			// controls stay unlocked.
			if(car.changedDisk[1] == null || car.changedDisk[0] == null)
			{
				car.suspension[currentAxis].onModelReady -= wheelLoaded;
				return;
			}

			// Controls stay locked until the animation finishes; TryDeactivate also refuses to
			// leave while locked.
			partitionSelector.locked = true;
			diskVariantSwitcher.locked = true;
			locked = true;
			UnityEngine.Object.Destroy(car.changedDisk[0]);

			oldTrans = car.changedDisk[1].transform.Find("hide");
			axisSelector.UpdateSlotChanging();
		}

		/// <summary>Set the wheel partition</summary>
		/// <param name="slotIndex">Toolkit variant id</param>
		public void SetSlot(int slotIndex)
		{
			WheelsPartition p = partition[slotIndex];
			// -1 means no variant is preselected in the new partition.
			diskVariantSwitcher.ChangeVariantSet(p, -1);
		}
		#endregion

		/// <summary>Ignore this</summary>
		public override bool StopRendering()
		{ return false; }

		/// <summary>Ignore this</summary>
		public override void Activation(Action onComplited)
		{
			onComplited();
			base.Activation(onComplited);
		}

		/// <summary>Ignore this</summary>
		public override void Deactivation(Action onComplited)
		{
			onComplited();
			base.Deactivation(onComplited);
		}

		/// <summary>Check ability to leave GameMode/Toolkit</summary>
		/// <returns>Return true than is ok and false if it is not possible to leave</returns>
		public override bool TryDeactivate()
		{
			// Leaving is refused during an animation or while either axle holds an unapplied
			// wheel; the notice number names that axle.
			if(locked) return false;

			if(Car.selected.wheel_model_tmp != -1)	 
			{ new AttentionNotification(0); return false; }

			if(Car.selected.wheel2_model_tmp != -1)	 
			{ new AttentionNotification(1); return false; }

			return true;
		}
		
		/// <summary>Calls after deactivation (after deandection animation complite)</summary>
		public override void Remove()
		{
			base.Remove();
			car.physic.control.steerAngle = -0.6f;
			Atlas.UnlockTemporary("wheels");
			// Releases the kept disks once the toolkit is gone, after the base removal.
			car.KeepChangedDisk(false);

			Environments.Garage.current.cameraController = oldController;
		}
	}
}
