/*
 * Builds the left part of the top bar. It has a back/burger button that calls the top bar
 * environment's Escape on finger-up, and a level badge with the level number, an experience bar
 * and a small sprite animation at the bar's end. The bar width is the level-progress fraction as a
 * percentage of its background. PlayerExpaChanged animates from the last recorded progress to the
 * current one and splits the animation when a level boundary is crossed; ShowAction snaps
 * everything to the current values.
 */
using DB.Online;
using DB.Progress;
using LanteTra;
using LanteTra.UI;
using LanteTra.UI.Animations;
using UnityEngine;
using Rect = LanteTra.UI.Rect;
using Font = LanteTra.UI.Font;

namespace DB.GUI.TopBar
{
	public class LeftSegment : Rect
	{
		private readonly TopBar topBar;
		private TexturedRect backButton;

		private LevelProgress lastLevelProgress;
		private Element levelHolder;
		private Label levelLabel;

		private StretchHorizontal levelProgress;
		static SpriteClip expaClip;
		SpriteAnimator animator;

		public LeftSegment(TopBar owner)
		{
			topBar = owner;
			BaseInit();
			CreateBackButton();
			CreateLevelHolder();
		}

		private void BaseInit()
		{
			Style("width:0.295sh;height:100%;left:0px;top:0px;").SetName("LeftPart");
			this.AppendTo(topBar);
		}

		private void CreateBackButton()
		{
			backButton = new TexturedRect()
			.SetSprite(topBar.sharedAtlas["topbar.backButton"]).Style("z-index:10;left:0px;")
			.AppendTo(this)
			.SetName("backButton")
			as TexturedRect;

			// The tap area is a separate transparent rect, 0.11 screen heights wide, above the
			// sprite (z-index 11). SwitchToBurger and SwitchToBackButton therefore swap only the
			// picture, not the action.
			new Rect().Style("z-index:11;left:0px;width:0.11sh;height:100%;")
				.AppendTo(this)
				.SetName("backButtonControl")
				.OnFingerUp((s, e) => topBar.environment.Escape());
		}

		public void SwitchToBurger()
		{
			backButton.SetSprite(topBar.sharedAtlas["topbar.burgerButton"]);
		}

		public void SwitchToBackButton()
		{
			backButton.SetSprite(topBar.sharedAtlas["topbar.backButton"]);
		}

		private void CreateLevelHolder()
		{
			lastLevelProgress = PlayerState.GetLevelProgress();

			levelHolder = new TexturedRect(topBar.bakeMaterial)
			.SetSprite(topBar.sharedAtlas["topbar.level"])
			.Style("z-index:10;left:0.082sh;")
			.AppendTo(this)
			.SetName("level");

			CreateLevelProgressBar();
			CreateLevelProgressAnimator();
		}

		#region LEVEL PROGRESS

		private void CreateLevelProgressBar()
		{
			new Label(new ScreenHeight(0.026f), Font.TextAlign.right, Font.TextVAlign.top)
				.SetLineHeight(1f)
				.SDF_SetThreshold(0.21f, 0.5f)
				.SetText(Localization.GetString("topBar.label.level"))
				.Style("width:0.12sh;height:0.0315sh;top:0.0224sh;left:0sh;z-index:10;")
				.AppendTo(levelHolder);
			levelLabel = new Label(new ScreenHeight(0.032f), Font.TextAlign.left, Font.TextVAlign.top)
				.SetLineHeight(1f)
				.SDF_SetThreshold(0.15f, 0.45f)
				.SetText((PlayerState.level).ToString())
				.Style("width:0.12sh;height:0.0315sh;top:0.017sh;left:0.13sh;z-index:10;")
				.AppendTo(levelHolder)
				.SetName("levelNumber") as Label;

			var backExpa = new StretchHorizontal(new Unit(0.0026f, SUnit.screenHeight))
				.SetSprite(topBar.sharedAtlas["topbar.expa.back"], new Unit(2f))
				.Render_VertexProcessing(RMode_VetrexProcess.morphMatrix)
				.SetMatrixMeshModif(new Vector4(0f, 0f, 0.4f, 0f))
				.AppendTo(this.levelHolder)
				.Style("left:0.028sh;top:0.0618sh;width:0.164sh;");

			levelProgress = new StretchHorizontal(new Unit(0.0026f, SUnit.screenHeight))
				.SetSprite(topBar.sharedAtlas["topbar.expa.current"], new Unit(2f))
				.Render_VertexProcessing(RMode_VetrexProcess.morphMatrix)
				.SetMatrixMeshModif(new Vector4(0f, 0f, 0.4f, 0f))
				.AppendTo(backExpa)
			as StretchHorizontal;

			// progress is a fraction, so 0.35 gives a width of 35% of the background bar.
			levelProgress.width = new Unit(lastLevelProgress.progress * 100, SUnit.percent);
		}

		private void CreateLevelProgressAnimator()
		{
			// The clip is static, so it is loaded once and then shared by every LeftSegment.
			if (expaClip == null)
			{
				expaClip = new SpriteClip(0, 4, 0.25f, Resources.Load<Texture>("texture/animTest"),
new Vector2(32, 16), new Unit(0.0421f, SUnit.screenHeight), new Unit(0.021f, SUnit.screenHeight));
			}

			// The animated sprite is parented to the progress bar at right:-0.012sh, so it follows
			// the bar's growing edge.
			new TexturedRect()
			.PrepareAnimator(out animator)
			.Style("right:-0.012sh;middle:0px;")
			.AppendTo(levelProgress)
			.SetOuter(levelHolder);

			animator.SetAffect(ApriteAnimatorAffect.size).clip = expaClip;
			animator.SetLoopMode(SpriteAnimatorLoopMode.pingPong);
			animator.Sample();
			animator.loopCount = 2;
		}
		#endregion
		protected override void ShowAction()
		{
			base.ShowAction();
			var progress = PlayerState.GetLevelProgress();
			levelProgress.width = new Unit(progress.progress * 100, SUnit.percent);
			levelLabel.SetText(PlayerState.level.ToString());
			// Recording the shown progress makes the next PlayerExpaChanged animate from here.
			lastLevelProgress = progress;
		}

		public void PlayerExpaChanged()
		{
			if (removed)
				return;
			LevelProgress currentProgress = PlayerState.GetLevelProgress();

			// While the segment is hidden, only the baseline is updated; ShowAction draws the new
			// values later.
			if (this.realVisible == false)
			{

				lastLevelProgress = currentProgress;
				return;
			}

			animator.Play(0, 1);
			// A current value at or beyond maxExpa means a level boundary is crossed: the bar
			// fills to 100%, resets to 0, then grows to the new progress. The 0.5 s total is split
			// by the share of gained experience before the boundary. For example, last 80, current
			// 120 and max 100 give partTime = (100-80)/(120-80) = 0.5, so 0.25 s to fill and 0.25
			// s to reach the new width.
			if (currentProgress.current >= currentProgress.maxExpa)
			{
				float lvlDice = (currentProgress.current - lastLevelProgress.current);
				float partTime = (currentProgress.maxExpa - lastLevelProgress.current) / lvlDice;
				levelProgress.StopAnimation(false);
				levelProgress.Animate(0.5f * partTime, () =>
				{
					levelProgress.width = new Unit(0, SUnit.percent);
					// Progress and level are read again after the fill instead of reusing the
					// captured value, and they become the new baseline.
					currentProgress = PlayerState.GetLevelProgress();
					lastLevelProgress = currentProgress;
					levelLabel.SetText(PlayerState.level.ToString());
					levelProgress.Animate(0.5f * (1 - partTime), () => { }, new Width(currentProgress.progress * 100f));

				}, new Width(100f));
			}
			else
			{
				levelProgress.Animate(0.5f, () => { }, new Width(currentProgress.progress * 100f));
			}

			lastLevelProgress = currentProgress;
		}
	}
}
