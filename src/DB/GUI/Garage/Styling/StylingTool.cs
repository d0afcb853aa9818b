/*
 * Runs the garage styling mode, where body parts of the selected car are swapped between variants
 * with an animation. The constructor saves the garage camera controller, installs a styling
 * camera, and wires the slot selector to SetSlot and the variant switcher to SetVariant (preview)
 * and ApplayVariant (commit). SetSlot refreshes the available-variant mask, camera focus and
 * switcher for the chosen slot. SetVariant releases the old part body, waits for the slot's
 * onReady, then moves the old and new parts along per-slot curves each frame, nudging the car and
 * playing sounds. The buisy flag drops further swaps until that animation ends, and Remove undoes
 * the camera, atlas and static handle.
 */
namespace DB.GUI.Garage.Styling
{
	using System;
	using UnityEngine;
	using LanteTra.UI;
	using LanteTra;
	using Tools = LanteTra.Tools;
	using DB.Cars;

	/// <summary>Styling Toolkit</summary>
	public class StylingTool : Toolkit
	{
		/// <summary>Atlas with styling icons</summary>
		public static Atlas stylingAtlas;

		/// <summary>Styling tools slot selector</summary>
		private SlotSelector slotSelector;

		/// <summary>Styling tools right menu</summary>
		private RightMenu rightMenu;

		/// <summary>Styling tools variant switcher</summary>
		private VariantSwitcher variantSwitcher;

		/// <summary>Allow to get instance of current toolkit</summary>
		public static StylingTool current;

		/// <summary>Styling camera controller</summary>
		private DB.GUI.Cameras.Styling stylingCC;

		/// <summary>Camera controller for save it, and restore after toolkit</summary>
		private CameraController oldController;

		/// <summary>All available stylig variant</summary>
		private UInt64 _variantAvailable;
		/// <summary>Landing property for called get stylingTool.variantsAvailable</summary>
		public UInt64 variantsAvailable
		{ get { return _variantAvailable; } }

		/// <summary>Current selected slot</summary>
		private StylingSlots currentSlot;

		/// <summary>True if processing</summary>
		private bool buisy;

		/// <summary>True while a part is being swapped; the tool cannot be left then</summary>
		public bool locked
		{ get { return buisy; } }

		#region Initialization -------------------------------------------------
		/// <summary>Create StylingTool</summary>
		public StylingTool() : base()
		{
			// The atlas is locked under the key "styling", and Remove unlocks that same key before
			// unloading it, so the two names must stay matched.
			stylingAtlas = Atlas.LockTemporary("texture/gui/atlas/styling/", "styling");
			// The static handle is replaced by each new instance and cleared to null in Remove.
			current = this;
			
			variantSwitcher = new VariantSwitcher();
			slotSelector = new SlotSelector();

			// SetSlot returns early when the slot equals currentSlot, so starting from _count lets
			// the first SetSlot call below go through for any other slot.
			currentSlot = StylingSlots._count; // it is not a failure
			
			// The existing controller is kept before it is replaced, so Remove can put it back.
			oldController = Environments.Garage.current.cameraController;
			stylingCC = new DB.GUI.Cameras.Styling();

			slotSelector.onSlotChanged += SetSlot;
			variantSwitcher.onVariantChanged += SetVariant;
			variantSwitcher.onVariantAplayed += ApplayVariant;
			// The styling camera must be installed before the loop below, because SetSlot calls
			// stylingCC.SetFocusSlot.
			Environments.Garage.current.cameraController = stylingCC;

			Car car = Car.selected;

			// Check: is need to rotate camera to current active slot
			for(int slot = 0; slot < 8; slot++)
			{
				// stylingVariant is read for slots 0 to 7, and a null entry means the slot has no
				// variants.
				StylingVariantDescription[] variants = car.prefab.stylingVariant[slot];
				if(variants == null) continue;
				// Only a slot with two or more variants is focused. If slot 0 has one variant and
				// slot 2 has three, SetSlot(2) runs and the loop stops. If no slot qualifies,
				// currentSlot stays _count.
				if(variants.Length > 1)
				{
					SetSlot(slot);
					break;
				}
			}
		}

		/// <summary>Applay variant</summary>
		/// <param name="variant">Styling variant ID</param>
		private void ApplayVariant(int variant)
		{
			StylingSlot slot = Car.selected.GetStylingSlot(currentSlot);
			slot.ChangeVariant(variant);
			slot.Applay();
			// The mask is read again after Applay, so the tool's variantsAvailable reflects the
			// slot's state after the commit.
			_variantAvailable = Styling.GetAvailable(Car.selected.prefab.model, currentSlot);
			// The commit is saved at once, not left for the save done on deactivation.
			Progress.GameProgress.ForseSave();
		}

		/// <summary>Check possibility to go to other GameMode</summary>
		public override bool TryDeactivate()
		{
			Car car = Car.selected;
			// CheckUnsavedSlot reports _undefined when nothing is pending. Any other value shows a
			// notice for that slot and keeps the tool open.
			StylingSlots unsaved = car.CheckUnsavedSlot();
			if(unsaved != StylingSlots._undefined)
			{
				new AttentionNotification(unsaved);
				return false;
			}
			return true;
		}

		/// <summary>False. Allow vision render</summary>
		public override bool StopRendering()
		{ return false; }

		/// <summary>Activation part</summary>
		public override void Activation(Action onComplited)
		{
			// The caller's continuation runs before base.Activation.
			onComplited();
			base.Activation(onComplited);
		}

		/// <summary>Deactivation part</summary>
		public override void Deactivation(Action onComplited)
		{
			onComplited();
			base.Deactivation(onComplited);
			// After the base deactivation, the car thumbnail is rebuilt to show the new styling,
			// and progress is saved.
			Car.selected.UpdateThumbPicture();
			Progress.GameProgress.Save();
		}

		/// <summary>Remove GameMode. This method calls by GameMode.Deativation after all bye-bye animations complited</summary>
		public override void Remove()
		{
			// Teardown order: child widgets first, then the base toolkit, then the atlas, the
			// static handle and finally the saved camera controller.
			slotSelector.Remove();
			variantSwitcher.Remove();

			base.Remove();
			Atlas.UnlockTemporary("styling");
			stylingAtlas.Unload();
			current = null;
			Environments.Garage.current.cameraController = oldController;
		}
		#endregion

		#region Inner logic ----------------------------------------------------
		/// <summary>Set the styling slot</summary>
		/// <param name="slotIndex">Styling slot index</param>
		public void SetSlot(int slotIndex)
		{
			StylingSlots slot = (StylingSlots)slotIndex;
			// Picking the already-current slot recomputes nothing.
			if(currentSlot == slot) return;

			// The mask is computed for the new slot before currentSlot changes.
			_variantAvailable = Styling.GetAvailable(Car.selected.prefab.model, slot);

			currentSlot = slot;
			stylingCC.SetFocusSlot(slot);

			StylingSlot styleSlot = Car.selected.GetStylingSlot(slot);
			// The switcher receives the slot's stored variant so it opens on the one currently
			// fitted.
			variantSwitcher.ChangeVariantSet((StylingSlots)slotIndex, styleSlot.variant);
		}

		/// <summary>Set the styling variant</summary>
		/// <remarks>
		/// In other place here is the very complicated code. Look carefully.
		/// </remarks>
		/// <param name="variant">Styling variant ID</param>
		public void SetVariant(int variant)
		{
			// A SetVariant call that arrives while an animation runs is dropped, not queued.
			if(buisy) return;
			StylingSlot slot = Car.selected.GetStylingSlot(currentSlot);
			if(slot.currentVariant == variant) return;

			buisy = true;
			slot.part.paint = Car.selected.paint_Body;
			// ReleaseBody hands back the old part's GameObject. This method now owns it and
			// destroys it when the animation finishes.
			GameObject old = slot.part.ReleaseBody();
			Transform oldTrans = old.transform;
			Transform newTrans = null;

			// These are the defaults. Only the skirt case changes the direction, and each case
			// sets its own pair of impulse sizes.
			Vector3 impulseDirection = Vector3.up;
			Vector2 applayImpulse = Vector2.zero;

			AnimationCurve oldX = null;
			AnimationCurve oldY = null;
			AnimationCurve oldZ = null;

			AnimationCurve newX = null;
			AnimationCurve newY = null;
			AnimationCurve newZ = null;

			// Each case picks three curves that carry the leaving part and three that carry the
			// arriving part, one per local axis, all evaluated against the shared progress value.
			switch(currentSlot)
			{
			case StylingSlots.frontBumber:
				{
					oldX = Tools.Unity.Common.CurveDeserealize("0:0:0:0;0.20:0.039:0:0;1:4:2.03:2.03");
					oldY = Tools.Unity.Common.CurveDeserealize("0:0:0:0;1:0:0:0");
					oldZ = Tools.Unity.Common.CurveDeserealize("0.0:0:2.953544:2.953544;0.3:0.3:0:0;1:0.3:0:0");
					newX = Tools.Unity.Common.CurveDeserealize("1:0:0:0;0.80:-0.039:0:0;0:-4:2.03:2.03");
					newY = Tools.Unity.Common.CurveDeserealize("0:0:0:0;1:0:0:0");
					newZ = Tools.Unity.Common.CurveDeserealize("0:0.3:0:0;0.8:0.3:0:0;1:0:-4.185629:-4.185629");

					// The x and y of applayImpulse are two separate impulse sizes, applied at
					// points with z of 2.5 and -2.5 respectively.
					applayImpulse = new Vector2(70f, -70f);
				} break;

			case StylingSlots.frontLight:
				{
					oldX = Tools.Unity.Common.CurveDeserealize("0:0:0:0;0.20:0.039:0:0;1:4:2.03:2.03");
					oldY = Tools.Unity.Common.CurveDeserealize("0:0:0:0;1:0:0:0");
					oldZ = Tools.Unity.Common.CurveDeserealize("0.0:0:2.953544:2.953544;0.3:0.3:0:0;1:0.3:0:0");
					newX = Tools.Unity.Common.CurveDeserealize("1:0:0:0;0.80:-0.039:0:0;0:-4:2.03:2.03");
					newY = Tools.Unity.Common.CurveDeserealize("0:0:0:0;1:0:0:0");
					newZ = Tools.Unity.Common.CurveDeserealize("0:0.3:0:0;0.8:0.3:0:0;1:0:-4.185629:-4.185629");

					applayImpulse = new Vector2(25, -25);
				} break;

			case StylingSlots.hood:
				{
					oldX = Tools.Unity.Common.CurveDeserealize("0:0:0:0;0.20:0.039:0:0;1:4:2.03:2.03");
					oldY = Tools.Unity.Common.CurveDeserealize("0.0:0:2.953544:2.953544;0.3:0.3:0:0;1:0.3:0:0");
					oldZ = Tools.Unity.Common.CurveDeserealize("0:0:0:0;1:0:0:0");
					newX = Tools.Unity.Common.CurveDeserealize("1:0:0:0;0.80:-0.039:0:0;0:-4:2.03:2.03");
					newY = Tools.Unity.Common.CurveDeserealize("0:0.3:0:0;0.8:0.3:0:0;1:0:-4.185629:-4.185629");
					newZ = Tools.Unity.Common.CurveDeserealize("0:0:0:0;1:0:0:0");

					applayImpulse = new Vector2(-120f, -60f);
				} break;

			case StylingSlots.backBumber:
				{
					oldX = Tools.Unity.Common.CurveDeserealize("0:0:0:0;0.20:-0.039:0:0;1:-4:-2.03:-2.03");
					oldY = Tools.Unity.Common.CurveDeserealize("0:0:0:0;1:0:0:0");
					oldZ = Tools.Unity.Common.CurveDeserealize("0.0:0:2.953544:-2.953544;0.3:-0.3:0:0;1:-0.3:0:0");
					newX = Tools.Unity.Common.CurveDeserealize("1:0:0:0;0.80:0.039:0:0;0:4:-2.03:-2.03");
					newY = Tools.Unity.Common.CurveDeserealize("0:0:0:0;1:0:0:0");
					newZ = Tools.Unity.Common.CurveDeserealize("0:-0.3:0:0;0.8:-0.3:0:0;1:0:4.185629:4.185629");

					applayImpulse = new Vector2(-70f, 70f);
				} break;

			case StylingSlots.backLight:
				{
					oldX = Tools.Unity.Common.CurveDeserealize("0:0:0:0;0.20:-0.039:0:0;1:-4:-2.03:-2.03");
					oldY = Tools.Unity.Common.CurveDeserealize("0:0:0:0;1:0:0:0");
					oldZ = Tools.Unity.Common.CurveDeserealize("0.0:0:2.953544:-2.953544;0.3:-0.3:0:0;1:-0.3:0:0");
					newX = Tools.Unity.Common.CurveDeserealize("1:0:0:0;0.80:0.039:0:0;0:4:-2.03:-2.03");
					newY = Tools.Unity.Common.CurveDeserealize("0:0:0:0;1:0:0:0");
					newZ = Tools.Unity.Common.CurveDeserealize("0:-0.3:0:0;0.8:-0.3:0:0;1:0:4.185629:4.185629");

					applayImpulse = new Vector2(-25f, 25f);
				} break;

			case StylingSlots.spoiler:
				{
					oldX = Tools.Unity.Common.CurveDeserealize("0:0:0:0;0.20:-0.039:0:0;1:-4:-2.03:-2.03");
					oldY = Tools.Unity.Common.CurveDeserealize("0.0:0:2.953544:2.953544;0.3:0.3:0:0;1:0.3:0:0");
					oldZ = Tools.Unity.Common.CurveDeserealize("0:0:0:0;1:0:0:0");
					newX = Tools.Unity.Common.CurveDeserealize("1:0:0:0;0.80:0.039:0:0;0:4:2.03:-2.03");
					newY = Tools.Unity.Common.CurveDeserealize("0:0.3:0:0;0.8:0.3:0:0;1:0:-4.185629:-4.185629");
					newZ = Tools.Unity.Common.CurveDeserealize("0:0:0:0;1:0:0:0");

					applayImpulse = new Vector2(-60f, -120f);
				} break;

			case StylingSlots.skirt:
				{
					oldX = Tools.Unity.Common.CurveDeserealize("0.0:0:-2.953544:-2.953544;0.3:-0.3:0:0;1:-0.3:0:0");
					oldY = Tools.Unity.Common.CurveDeserealize("0:0:0:0;1:0:0:0");
					oldZ = Tools.Unity.Common.CurveDeserealize("0:0:0:0;0.20:0.039:0:0;1:4:2.03:2.03");
					newX = Tools.Unity.Common.CurveDeserealize("0:-0.3:0:0;0.8:-0.3:0:0;1:0:4.185629:4.185629");
					newY = Tools.Unity.Common.CurveDeserealize("0:0:0:0;1:0:0:0");
					newZ = Tools.Unity.Common.CurveDeserealize("1:0:0:0;0.80:-0.039:0:0;0:-4:2.03:2.03");

					// The skirt is the only slot whose impulses push along the right axis instead
					// of up.
					impulseDirection = Vector3.right;
					applayImpulse = new Vector2(80f, 80f);
				} break;
			}

			// progress and inited are captured by both closures below, so the curve position given
			// to the new part in loaded matches the routine's start.
			UpdatableObject flyawayRoutine = null;
			float progress = 0f;
			bool inited = false;
			flyawayRoutine = new UpdatableObject((dt)=>
			{
				// The first frame keeps progress at 0, and then it grows by twice the frame time.
				// At dt = 0.02 it gains 0.04 per frame, exceeds 1 on frame 26, and so lasts about
				// half a second.
				if(inited) progress += dt * 2f;
				inited = true;

				// newTrans is assigned in loaded before the routine is registered, so it is set by
				// the time this runs.
				oldTrans.localPosition = new Vector3(oldX.Evaluate(progress), oldY.Evaluate(progress), oldZ.Evaluate(progress));
				newTrans.localPosition = new Vector3(newX.Evaluate(progress), newY.Evaluate(progress), newZ.Evaluate(progress));

				// On finishing, the new part is snapped to its rest position, the old object is
				// destroyed, the routine unregisters itself and buisy is cleared so the next swap
				// is accepted.
				if(progress > 1f)
				{
					newTrans.localPosition = Vector3.zero;
					UnityEngine.Object.Destroy(old);
					LanteTra.Application.RemoveUpdatableObject(flyawayRoutine);
					buisy = false;

					// This full impulse follows the -0.4 kick given on load. For frontBumber, that
					// is -28 then +70 at the front point, and +28 then -70 at the rear point,
					// along up.
					Car.selected.physic.ApplayImpulse(impulseDirection * applayImpulse.x, new Vector3(UnityEngine.Random.Range(-1f, 1f), 1f, 2.5f));
					Car.selected.physic.ApplayImpulse(impulseDirection * applayImpulse.y, new Vector3(UnityEngine.Random.Range(-1f, 1f), 1f, -2.5f));

					float pitchPacal = UnityEngine.Random.Range(0.85f, 1.15f);
					// The integer Random.Range excludes its upper bound, so the suffix is 0 or 1.
					// The volume is 0.2 to 0.3 and the pitch 0.85 to 1.15.
					LanteTra.UI.SoundManager.PlayIntarface("shared.styling_elementSet_" + UnityEngine.Random.Range(0, 2), UnityEngine.Random.Range(0.2f, 0.3f), false, 0f, pitchPacal, false);
				}
			}, -1f);

			Action<StylingSlot> loaded = null;
			loaded = (StylingSlot s)=>
			{
				// The handler unsubscribes itself first, so it runs once for this swap even if the
				// slot raises onReady again.
				slot.onReady -= loaded;
				// The new part's transform is taken from the slot passed to the handler.
				newTrans = s.part.gameObject.transform;
				newTrans.localPosition = new Vector3(newX.Evaluate(progress), newY.Evaluate(progress), newZ.Evaluate(progress));

				Car.selected.physic.ApplayImpulse(impulseDirection * applayImpulse.x * -0.4f, new Vector3(UnityEngine.Random.Range(-1f, 1f), 1f, 2.5f));
				Car.selected.physic.ApplayImpulse(impulseDirection * applayImpulse.y * -0.4f, new Vector3(UnityEngine.Random.Range(-1f, 1f), 1f, -2.5f));
				// The routine is registered only here, after newTrans exists. Until the new part
				// is ready, neither part moves.
				LanteTra.Application.RegisterUpdatableObject(flyawayRoutine);

				float pitchPacal = UnityEngine.Random.Range(0.85f, 1.15f);
				LanteTra.UI.SoundManager.PlayIntarface("shared.styling_elementOut_" + UnityEngine.Random.Range(0, 2), UnityEngine.Random.Range(0.3f, 0.4f), false, 0f, pitchPacal, false);
				// The switch sound is played 0.1 seconds after the out sound.
				new Timer(0.1f, ()=>
				{
					float pitchPacal2 = UnityEngine.Random.Range(0.85f, 1.15f);
					LanteTra.UI.SoundManager.PlayIntarface("shared.styling_elementSwitch", UnityEngine.Random.Range(0.8f, 1f), false, 0f, pitchPacal2, false);
				}, "StylingTool.loaded", false, null);
			};
			
			// The handler is attached before ChangeVariant, so a ready event raised during that
			// call is still caught.
			slot.onReady += loaded;
			slot.ChangeVariant(variant);
		}
		#endregion
	}
}
