/*
 * Garage toolkit for choosing wheel disks for each axle. It swaps the garage camera for a wheel
 * preview, straightens the steering, locks the "wheels" atlas and wires partition, variant and
 * axis selectors to the selected axle's wheel model. Previewing a variant stores a temporary model
 * and runs a per-frame animation that swaps the old and new disks while the selectors are locked.
 * Applying commits the model and saves progress. Deactivation is refused while the animation runs
 * or while a preview is unapplied.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DB.GUI;
using LanteTra;
using DB.GUI.Cameras;
using DB.Environments;
using DB.Progress;
using DB.Tools;
using DB.Cars;
using DB.Progress.MetaData;
using DB.GUI.Tutorial.Features;

namespace DB.GUI.Garage.Wheels
{
	public class WheelTB:Toolkit
	{
		public static WheelTB current;
		/// <summary>
		/// The order of this array defines the indices used by the partition selector and by
		/// partitionNames.
		/// </summary>
		static WheelsPartition[] partition = new WheelsPartition[]{WheelsPartition.standart, WheelsPartition.sport, WheelsPartition.rays};
		static string[] partitionNames;
		/// <summary>
		/// Fills the localized names in the same order as partition, using the key "wheels.type."
		/// followed by the enum name.
		/// </summary>
		static WheelTB()
		{
			partitionNames = new string[partition.Length];
			for(int i = 0; i < partition.Length; i++)
			{
				partitionNames[i] = LanteTra.Localization.GetString("wheels.type."+partition[i]);
			}
		}

		public PartitionSelector partitionSelector;
		public VariantSwitcher diskVariantSwitcher;
		public AxisSelector axisSelector;
		WheelsPrewiew wheelPreviewCC;
		LanteTra.UI.CameraController oldController;
		Car car;

		/// <summary>
		/// These curves give the local positions of the old and new disks over an animation
		/// progress that runs from 0 to 1.
		/// </summary>
		AnimationCurve oldX;
		AnimationCurve oldY;
		AnimationCurve oldZ;
		AnimationCurve newX;
		AnimationCurve newY;
		AnimationCurve newZ;

		int selectedAxis;

		public WheelTB()
		{
			current = this;
			car = Car.selected;
			oldController = Environments.Garage.current.cameraController;

			wheelPreviewCC = new WheelsPrewiew(car, 0);
			Environments.Garage.current.cameraController = wheelPreviewCC;
			car.physic.control.steerAngle = 0.0f;

			LanteTra.UI.Atlas atlas = LanteTra.UI.Atlas.LockTemporary("texture/gui/atlas/wheels/", "wheels");

			partitionSelector = new PartitionSelector(partitionNames);
			partitionSelector.onPartitionChanged += SetSlot;
			partitionSelector.AppendTo(container);

			diskVariantSwitcher = new VariantSwitcher(this);
			diskVariantSwitcher.onVariantChanged += VariantChanged;
			diskVariantSwitcher.onVariantAplayed += ApplayDisk;
			diskVariantSwitcher.AppendTo(container);

			axisSelector = new AxisSelector(car);
			axisSelector.AppendTo(container);
			// Axis 0 is set before onChange is subscribed, so this initial choice does not call
			// SetAxis; selectedAxis already defaults to 0.
			axisSelector.SetAxis(0, false);
			axisSelector.onChange += SetAxis;

			car.KeepChangedDisk(true);

			oldX = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0:2.43:2.43;0.3:0.3:0:0;1:0.3:0:0");
			oldY = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0:0:0;1:0:0:0");
			oldZ = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0:0:0;0.20:0.039:0:0;1:3:2.03:32.03");

			newX = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0.3:0:0;0.8:0.3:0:0;1:0:-4.18:-4.18");
			newY = LanteTra.Tools.Unity.Common.CurveDeserealize("0:0:0:0;1:0:0:0");
			newZ = LanteTra.Tools.Unity.Common.CurveDeserealize("0:-3:0.17:0.17;0.8:-0.039:0:0;1:0:0:0");

			UpdateSwitchers();

			if(GameMetaData.featureReference.NeedReference(GameFeature.stylingPartition))
			{
				new DB.GUI.Tutorial.Features.Wheels(this);
			}
		}

		void SetAxis(int axis)
		{
			selectedAxis = axis;
			wheelPreviewCC.SetSlot(axis);
			UpdateSwitchers();
		}

		void UpdateSwitchers()
		{
			// Axis 0 maps to wheel2_model and axis 1 to wheel_model. AxisChanged, ApplayDisk and
			// VariantChanged use the same mapping. A partition that is not in the array leaves the
			// selectors unchanged.
			int wheelID = selectedAxis == 0 ? car.wheel2_model : car.wheel_model;
			WheelDescription e = DB.Cars.Wheels.GetByID(wheelID);

			for(int i = 0; i < partition.Length; i++)
			{
				if(partition[i] == e.partition)
				{
					partitionSelector.ChangePartition(i);
					diskVariantSwitcher.ChangeVariantSet(e.partition, e.id);
					break;
				}
			}
		}

		public bool AxisChanged()
		{
			if(selectedAxis == 0)
			{
				// A temporary model other than -1 marks a disk that has been previewed but not yet
				// applied.
				return (car.wheel2_model_tmp != -1);
			}
			else
			{
				return (car.wheel_model_tmp != -1);
			}
		}

		void ApplayDisk(int wheelID)
		{
			if(selectedAxis == 0)
			{
				car.ApplayWheel2();
			}
			else
			{
				car.ApplayWheel();
			}

			// After the car commits the selected axle's wheel, the axis selector is refreshed and
			// progress is saved at once.
			axisSelector.UpdateSlotChanging();
			GameProgress.ForseSave();
		}

		bool _locked = false;

		public bool locked
		{
			get
			{
				return _locked;
			}
		}

		private void VariantChanged(int wheelID)
		{
			Transform oldTrans = null;
			Transform newTrans = null;

			// Axis 1 animates suspension 1 and axis 0 animates suspension 3. The same index
			// selects the model-ready event.
			int suspensionIndex = selectedAxis == 1 ? 1 : 3;

			var forcePoint = car.physic.suspensionPhysic[suspensionIndex].lastContactPoint;
			// This upward force comes from that suspension's stiffness and is applied at its last
			// contact point on every animation tick.
			var force = Vector3.up * car.physic.suspensionPhysic[suspensionIndex].currentStiffness * 5.0f;
			LanteTra.UpdatableObject flyawayRoutine = null;

			bool inited = false;
			float progress = 0.0f;
			// The routine is enabled from wheelLoaded. Each tick ends it if either disk transform
			// is missing. Progress grows by 2 per second after the first tick, so it passes 1
			// after about half a second.
			flyawayRoutine = new LanteTra.UpdatableObject((float dt)=>
			{
				if(inited)
					progress += dt * 2.0f;

				if(newTrans == null || oldTrans == null)
				{
					LanteTra.Application.RemoveUpdatableObject(flyawayRoutine);
					return;
				}

				inited = true;

				oldTrans.localPosition = new Vector3(oldX.Evaluate(progress), oldY.Evaluate(progress), oldZ.Evaluate(progress));
				newTrans.localPosition = new Vector3(newX.Evaluate(progress), newY.Evaluate(progress), newZ.Evaluate(progress));
				car.physic.ApplayForce(force, forcePoint);

				if(progress > 1.0f)
				{
					// When the animation ends, the new disk rests at zero, the old disk is
					// destroyed, a random sound plays and the selectors unlock.
					newTrans.localPosition = Vector3.zero;
					UnityEngine.Object.Destroy(car.changedDisk[1]);
					LanteTra.Application.RemoveUpdatableObject(flyawayRoutine);

					string s = "shared.styling_elementSet_"+UnityEngine.Random.Range(0, 2);
					float vol = UnityEngine.Random.Range(0.2f, 0.3f);
					float pitch = UnityEngine.Random.Range(0.85f, 1.15f);
					LanteTra.UI.SoundManager.PlayIntarface(s, vol, false, 0, pitch, false);

					partitionSelector.locked = false;
					diskVariantSwitcher.locked = false;
					_locked = false;
				}
			}, -1.0f);

			Action<SuspensionVisual> wheelLoaded = null;

			wheelLoaded = (SuspensionVisual s)=>
			{
				// Once the toolkit is removed, this returns before unsubscribing. Otherwise it
				// unsubscribes itself, starts the routine and places the new disk's "hide" child
				// at the curves' start.
				if(removed)
					return;
				
				s.onModelReady -= wheelLoaded;
				flyawayRoutine.Enable();

				newTrans = s.GetDiskGO().transform.Find("hide");
				newTrans.localPosition = new Vector3(newX.Evaluate(0.0f), newY.Evaluate(0.0f), newZ.Evaluate(0.0f));

				string s1 = "shared.styling_elementOut_"+UnityEngine.Random.Range(0, 2);
				float vol = UnityEngine.Random.Range(0.3f, 0.4f);
				float pitch = UnityEngine.Random.Range(0.85f, 1.15f);
				LanteTra.UI.SoundManager.PlayIntarface(s1, vol, false, 0, pitch, false);
			};

			// The handler is subscribed before the temporary model is written, and each early
			// return below unsubscribes it.
			car.suspension[suspensionIndex].onModelReady += wheelLoaded;
			if(selectedAxis == 0)
			{
				car.wheel2_model_tmp = wheelID;
			}
			else
			{
				car.wheel_model_tmp = wheelID;
			}

			// If the kept disks are missing, the temporary model stays set, but nothing is
			// animated or locked.
			if(car.changedDisk == null)
			{
				LanteTra.Develop.DevTools.Report("Old disk not saved", string.Empty, LanteTra.Develop.ReportLevel.error);
				car.suspension[suspensionIndex].onModelReady -= wheelLoaded;
				return;
			}

			if(car.changedDisk[1] == null || car.changedDisk[0] == null)
			{
				car.suspension[suspensionIndex].onModelReady -= wheelLoaded;
				return;
			}
			partitionSelector.locked = true;
			diskVariantSwitcher.locked = true;
			_locked = true;
			// Disk 0 is destroyed now. The "hide" child of disk 1 is animated out, and disk 1 is
			// destroyed when the routine finishes.
			UnityEngine.Object.Destroy(car.changedDisk[0]);
			oldTrans = car.changedDisk[1].transform.Find("hide");
			axisSelector.UpdateSlotChanging();
		}

		public void SetSlot(int slotIndex)
		{
			WheelsPartition s = partition[slotIndex];
			// A partition switch shows that partition's variants with -1 as the preselected id.
			diskVariantSwitcher.ChangeVariantSet(s, -1);
		}

		public override bool StopRendering ()
		{
			return false;
		}

		public override void Activation (Action onComplited)
		{
			onComplited();
			base.Activation (onComplited);
		}

		public override void Deactivation (Action onComplited)
		{
			onComplited();
			base.Deactivation (onComplited);
		}

		public override bool TryDeactivate()
		{
			if(_locked)
				return false;

			// Each pending axle raises a notification with its index, 0 for wheel_model and 1 for
			// wheel2_model, and the toolkit stays active.
			if(Car.selected.wheel_model_tmp != -1)
			{
				new AttentionNotification(0, this);
				return false;
			}

			if(Car.selected.wheel2_model_tmp != -1)
			{
				new AttentionNotification(1, this);
				return false;
			}

			return true;
		}

		public override void Remove ()
		{
			base.Remove ();

			// Undoes the constructor's changes by setting the steering to -0.6, unlocking the
			// atlas, stopping disk keeping and restoring the previous camera controller.
			car.physic.control.steerAngle = -0.6f;
			LanteTra.UI.Atlas.UnlockTemporary("wheels");
			car.KeepChangedDisk(false);
			Environments.Garage.current.cameraController = oldController;
		}
	}
}
