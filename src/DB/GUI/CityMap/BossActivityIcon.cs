/*
 * Map icon for a region's boss that shows the boss picture from the region's asset bundle, a
 * progress label and, once the bosses are done, a localized completed badge. An icon built for an
 * already completed boss gets only the badge, with no pin or background, and never subscribes to
 * boss completion. Otherwise a completion event for its region starts a state machine in Update.
 * It waits 1.5 s, then either flips the picture (rotate out, load the next boss picture, rotate
 * in) or fades to the completed badge.
 */
using UnityEngine;
using LanteTra;
using LanteTra.UI;
using DB.Activty;
using DB.Events;
using DB.Environments;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;
using Region = DB.Activty.Region;

namespace DB.GUI.CityMap
{
	public class BossActivityIcon : ActivitiIcon
	{
		/// <summary>
		/// These curves drive the badge's scale, the icon's tilt and the pin and background alpha
		/// over fadeComplited's 0–1 progress.
		/// </summary>
		static AnimationCurve complitedLabelScale;
		static AnimationCurve complitedAngle;
		static AnimationCurve complitedAlpha;
		TexturedRect pin;
		TexturedRect background;
		Label label;
		Rect complitedLabel;
		Activity_Boss bossActivity;
		Region region;
		/// <summary>
		/// Shared by all instances and filled on the first construction. regionNames is indexed by
		/// region.id and iconNames by bossId, whose slot 0 holds an empty name.
		/// </summary>
		static string[] iconNames;
		static string[] regionNames;
		float routineProgress;
		private Routine routine;
		bool complited = false;

		static BossActivityIcon()
		{
			complitedLabelScale = LanteTra.Tools.Unity.Common.CurveDeserealize("0.003156403:1.910411:-1.27056:-1.27056;0.821882:1.002011:0.6101797:0.6101797;1:1:-0.7987335:-0.7987335");
			complitedAngle = LanteTra.Tools.Unity.Common.CurveDeserealize("0.4:0:1.217267:1.217267;1:1.55:3.542591:3.542591");
			complitedAlpha = LanteTra.Tools.Unity.Common.CurveDeserealize("0.65:1:-0.02745144:-0.02745144;1:0:-8.086101:-8.086101");
		}

		public BossActivityIcon(Region region, Activity_Boss activity)
			: base(activity)
		{
			if (iconNames == null)
			{
				iconNames = new string[]{string.Empty, "icon_1", "icon_2", "icon_3", "icon_4", "icon_5", "icon_6"};
				regionNames = new string[]{ "boss_r_0", "boss_r_1", "boss_r_2", "boss_r_3", "boss_r_4", "boss_r_5", "boss_r_6" };
			}

			Style("width:0.2934sh;height:0.42sh;top:0.08sh;right:0px;");
			iconPerspectiveSenterOffset = new Vector2(0.5f, 0.93f);
			iconPerspectiveAnglesKoef = new Vector2(0.2f, 0.6f);

			this.region = region;
			this.bossActivity = activity;
			Atlas atlas = MapViewNew.mapAtlas;

			label = new Label(new LanteTra.UI.Unit(0.047f, SUnit.screenHeight), Font.TextAlign.center, Font.TextVAlign.top)
				.SDF_Effect_DropShadow(new Color(0.7137f, 0.9764f, 1, 0.31f), 0.10f, 0.33f)
				.SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), Font.FontColorFilling.verticalGradient)
				.Style("width:100%;height:0.045sh;top:0.02sh;z-index:3;")
					.AppendTo(this) as Label;

			// For a completed boss only the badge is built, so pin and background stay null. The
			// early return also skips the event subscription, so the flip and fade routines never
			// start for this icon.
			if (activity.complited)
			{
				complitedLabel = new Rect()
					.Style("center:0px;bottom:0.275sh;z-index:15;")
					.AppendTo(this)
					.Append(new TexturedRect()
						.SetSprite(GetComplitedSprite(), SpriteSetMode.textureAndSize)
						.Style("middle:0px;center:0px;")
						.DesableCroping()
					) as Rect;
				blockStandartBehavior = true;
				SetRaceName(Localization.GetString("activity.boss"));
				complited = true;
				return;
			}

			pin = new TexturedRect()
				.SetSprite(atlas["activity.pin"], SpriteSetMode.textureAndSize)
				.Style("center:0px;bottom:0px;")
				.AppendTo(this) as TexturedRect;

			background = new TexturedRect()
				.Style("center:0px;bottom:0.08sh;width:0.2934sh;height:0.2763sh;")
				.AppendTo(this) as TexturedRect;
			// The icon stays hidden until the bundle callback sets the picture; the removed check
			// keeps a disposed icon from being shown.
			Hide();

			BundleManager.GetBundle(regionNames[region.id], (bundle) =>
			{
				if (removed)
				{
					return;
				}

				background.SetTexture(bundle.GetObject<Texture>(iconNames[activity.bossId]));
				Show();
			});

			label.SetText(string.Format("{0} {1}/{2}", Localization.GetString("activity.boss"), activity.progress_current, activity.progress_length));
			PrepareToPerspective();

			routineProgress = 0;
			routine = Routine.idle;

			// Manager.onBossComplited is a static event, so Remove has to unsubscribe, or the
			// delegate keeps referencing this icon.
			Manager.onBossComplited += BossComplited;
		}

		public override void SetIconAlpha(float alpha)
		{
			if (removed)
			{
				return;
			}

			base.SetIconAlpha(alpha);

			Color c = new Color(1, 1, 1, alpha);

			label.color = c;
			// The drop shadow's own 0.31 alpha is scaled as well, so at alpha 0.5 the shadow ends
			// at 0.155.
			label.SDF_Effect_DropShadow(new Color(0.7137f, 0.9764f, 1, 0.31f * alpha), 0.10f, 0.33f);

			if (complitedLabel != null)
			{
				complitedLabel.color = c;
			}
			else
			{
				background.color = c;
				pin.color = c;
			}
		}

		private void BossComplited(Region_Boss_Complited param)
		{
			// The event is raised for every region's boss; this icon follows its own region's.
			if (param.region.id != region.id)
			{
				return;
			}
			UnityEngine.Debug.Log("Boss activity complited " + Time.frameCount);
			// nextBoss replaces the tracked boss. If it is already complete, finger tilt is
			// blocked and the plain title is shown. In either case a 1.5 s wait comes before
			// ChangeIcon.
			bossActivity = param.nextBoss;
			if (bossActivity.complited)
			{
				complited = true;
				blockStandartBehavior = true;
				SetRaceName(Localization.GetString("activity.boss"));
			}
			routine = Routine.waitStartRotation;
			routineProgress = 0;
		}

		public override void TapAction()
		{
			// base plays the tap sound and ends any highlight before these checks.
			base.TapAction();

			if (complited || bossActivity == null)
			{
				return;
			}
			// A boss the region keeps locked (too few ladder wins) tells why instead of opening.
			if (region.IsActivityLocked(bossActivity))
			{
				new DB.GUI.Popup.MessageBox(Localization.GetString("popup.boss_locked.title"),
					Localization.GetFormatetString("popup.boss_locked.text", region.GetBossRequiredLadderLevel()));
				return;
			}
			new BeginBossRaceWindows(region, bossActivity);
		}

		protected void SetRaceName(string name)
		{
			label.SetText(name);
		}

		/// <summary>
		/// Chooses the ending animation. A completed boss fades to a newly built badge, with the
		/// label's perspective removed; otherwise the picture flips to the next boss.
		/// </summary>
		public void ChangeIcon()
		{
			routineProgress = 0;
			if (bossActivity.complited || complited)
			{
				routine = Routine.fadeComplited;
				routineProgress = 0;
				label.RemoveParspective();
				complitedLabel = new Rect()
					.Style("center:0px;bottom:0.275sh;z-index:15;")
					.AppendTo(this)
					.Append(new TexturedRect()
						.SetSprite(GetComplitedSprite(), SpriteSetMode.textureAndSize)
						.Style("middle:0px;center:0px;")
						.DesableCroping()
					) as Rect;
			}
			else
			{
				routine = Routine.rotateOut;
			}
		}

		AtlasSprite GetComplitedSprite()
		{
			// Falls back to the English badge when the atlas has none for the current language
			// prefix.
			if (MapViewNew.mapAtlas.ContainsSprite("activity.complited." + Localization.prefix))
			{
				return MapViewNew.mapAtlas["activity.complited." + Localization.prefix];
			}
			return MapViewNew.mapAtlas["activity.complited.en"];
		}

		public override void Remove()
		{
			base.Remove();
			Manager.onBossComplited -= BossComplited;
		}


		/// <summary>
		/// Only idle runs base.Update, so the finger tilt and highlight pulse pause during every
		/// animation.
		/// </summary>
		public override void Update()
		{
			switch (routine)
			{
				case Routine.idle:
					base.Update();

					break;
				case Routine.rotateOut:
					// At 1.8 per second each half of the flip takes about 0.56 s. On reaching 1,
					// the label is refreshed and the next picture is requested.
					routineProgress += Time.deltaTime * 1.8f;
					if (routineProgress >= 1)
					{
						routineProgress = 1;
						routine = Routine.wait;
						label.SetText(string.Format("{0} {1}/{2}", Localization.GetString("activity.boss"), bossActivity.progress_current, bossActivity.progress_length));
						label.Update();
						BundleManager.GetBundle(regionNames[region.id], (bundle) =>
						{
							if (removed)
							{
								return;
							}

							background.SetTexture(bundle.GetObject<Texture>(iconNames[bossActivity.bossId]));
							routine = Routine.rotateIn;
							routineProgress = 1;
						});
					}
					// The rotation pivots on the icon's centre rather than the tilt pivot and is
					// eased by smoothStart. Only the background and label turn; the pin stays
					// still.
					float koefRotateOut = CurvesPrefab.smoothStart.Evaluate(routineProgress);
					Vector2 iconOrigin0 = v2Position;
					iconOrigin0.x += v2Size.x * 0.5f;
					iconOrigin0.y += v2Size.y * 0.5f;

					Vector2 persp0 = new Vector2(0, koefRotateOut * 1.57f);
					PerspectiveParams currPersp0 = new PerspectiveParams(iconOrigin0, persp0);
					background.SetPerspectiveRotation(currPersp0);
					label.SetPerspectiveRotation(currPersp0);
					break;
				case Routine.rotateIn:
					// Counts down from the 1 set by the bundle callback to idle, turning with the
					// opposite sign to rotateOut.
					routineProgress -= Time.deltaTime * 1.8f;
					if (routineProgress <= 0)
					{
						routineProgress = 0;
						routine = Routine.idle;
					}
					float koefRotateIn = CurvesPrefab.smoothStart.Evaluate(routineProgress);
					Vector2 iconOrigin = v2Position;
					iconOrigin.x += v2Size.x * 0.5f;
					iconOrigin.y += v2Size.y * 0.5f;

					Vector2 persp = new Vector2(0, -koefRotateIn * 1.57f);
					PerspectiveParams currPersp = new PerspectiveParams(iconOrigin, persp);
					background.SetPerspectiveRotation(currPersp);
					label.SetPerspectiveRotation(currPersp);
					break;
				case Routine.waitStartRotation:
					routineProgress += Time.deltaTime;
					if (routineProgress >= 1.5f)
					{
						ChangeIcon();
					}
					break;
				case Routine.fadeComplited:
					// At 1.2 per second the fade lasts about 0.83 s, after which pin and
					// background are hidden rather than left transparent.
					routineProgress += Time.deltaTime * 1.2f;
					if (routineProgress >= 1)
					{
						routineProgress = 1;
						routine = Routine.idle;
						pin.Hide();
						background.Hide();
					}

					Vector2 iconOrigin2 = v2Position;
					iconOrigin2.x += v2Size.x * iconPerspectiveSenterOffset.x;
					iconOrigin2.y += v2Size.y * iconPerspectiveSenterOffset.y;

					Vector2 persp2 = new Vector2(complitedAngle.Evaluate(routineProgress), 0);
					SetPerspectiveRotation(new PerspectiveParams(iconOrigin2, persp2));

					float s = complitedLabelScale.Evaluate(routineProgress);
					complitedLabel.scale = new Vector2(s, s);
					// The badge's alpha is the inverse of its scale: at scale 2 it is half
					// transparent, and at scale 1 fully opaque.
					complitedLabel.color = new Color(1, 1, 1, 1f / s);

					float a = complitedAlpha.Evaluate(routineProgress);
					Color c = new Color(1, 1, 1, a);
					pin.color = c;
					background.color = c;
					break;
			}
		}

		/// <summary>
		/// wait has no case in Update; it holds the icon still while the next boss picture loads.
		/// </summary>
		enum Routine
		{
			idle,
			rotateOut,
			rotateIn,
			wait,
			waitStartRotation,
			fadeComplited,
		}
	}
}
