/*
 * Base UI cell for one progress or quest reward: a fixed-size rect holding an icon and a one-line
 * caption, both hidden until content is supplied. Subclass constructors call SetIcon, with a
 * texture from a loaded asset bundle or with an atlas sprite, and SetText. The first Update then
 * runs Init once to attach the hint text. CreateElement picks the subclass from the reward's
 * runtime type.
 */
using System;
using LanteTra.UI;
using UnityEngine;
using LanteTra;
using DB.GUI.Hints;

namespace DB.Progress.Rewards
{
    public class AbstractQuestRewardIcon : LanteTra.UI.Rect
    {
        /// <summary>
        /// The reward this cell shows; subclasses cast it to their concrete reward type.
        /// </summary>
        readonly public ProgressReward reward;

        TexturedRect icon;
        Label label;

        /// <summary>
        /// Icon and label are created here, before any subclass constructor body runs, so
        /// subclasses can call SetIcon and SetText from their constructors.
        /// </summary>
        protected AbstractQuestRewardIcon(ProgressReward reward)
        {
            this.reward = reward;

            this.Style("height:0.1710sh;width:0.143sh;");

            this.CreateIcon();
            this.CreateLabel();
        }

        /// <summary>
        /// Subclasses return the hint string; null means Init binds no hint.
        /// </summary>
        virtual public string hintText { get { return null; } }

        /// <summary>
        /// Returns the icon element even while it is still hidden waiting for its texture.
        /// </summary>
        public TexturedRect GetCurrentIcon()
        {
            return this.icon;
        }

        private void CreateLabel()
        {
            this.label = new Label(new ScreenHeight(0.042f), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top);
            this.label.SDF_Effect_Stroke(Color.black, 0.5f, 0.25f).
                Style("width:100%;top:0.11sh;").
                Hide().
                SetOuter().
                AppendTo(this);
            // Keeps captions such as "x250" on one line under the icon.
            this.label.fontParams.multyline = false;
        }

        private void CreateIcon()
        {
            this.icon = new TexturedRect().Style("center:0px;width:0.1052sh;height:0.1052sh;").Hide().AppendTo(this) as TexturedRect;
        }
        
        public bool inited { get; private set; }

        /// <summary>
        /// Called from the first Update, after every constructor has finished. inited is set before
        /// binding, so Init is not retried even if binding fails.
        /// </summary>
        protected virtual void Init()
        {
            inited = true;
            if (hintText != null)
            {
                Text.Bind(this, hintText);
            }
        }

        public override void Update()
        {
            base.Update();
            if (!inited)
            {
                Init();
            }
        }

        /// <summary>
        /// The bundle loads asynchronously and the callback may arrive after the cell is removed,
        /// hence the checks. A missing texture is reported as a warning and the icon stays hidden;
        /// otherwise the texture is shown and the style applied, by default a square with a
        /// 0.1052sh side.
        /// </summary>
        protected void SetIcon(string assetName, string textureName, string style = "width:0.1052sh;height:0.1052sh;")
        {
            LanteTra.BundleManager.GetBundle(assetName, (bundle) =>
                            {
                                if (removed)
                                    return;
                                if (this.icon == null)
                                    return;
                                var texture = bundle.GetObjectOrNull<Texture2D>(textureName);
                                if (texture == null)
                                {
                                    LanteTra.Develop.DevTools.Report("Reward texture missing '" + textureName + "'", "Quest reward", LanteTra.Develop.ReportLevel.warning);
                                    return;
                                }

                                this.icon.SetTexture(texture).Show();
                                this.icon.Style(style);

                            });
        }

        /// <summary>
        /// Synchronous variant; with the default textureAndSize mode the sprite's own width and
        /// height size the icon.
        /// </summary>
        protected void SetIcon(AtlasSprite sprite, SpriteSetMode spriteMode = SpriteSetMode.textureAndSize)
        {
            if (removed)
                return;
            if (this.icon == null)
                return;
            this.icon.SetSprite(sprite, spriteMode).Show();
        }

        /// <summary>
        /// Shows the caption, which stays hidden until text is set.
        /// </summary>
        protected void SetText(string text)
        {
            if (removed)
                return;
            if (this.label == null)
                return;
            this.label.SetText(text, false).Show();
        }

        /// <summary>
        /// Tests the reward against each known type in order and returns the first match; a null
        /// reward or any other type reaches the exception. Each test sits in its own block so the
        /// name realReward can be reused.
        /// </summary>
        public static AbstractQuestRewardIcon CreateElement(ProgressReward reward)
        {
            {
                Money realReward = reward as Money;
                if (realReward != null)
                {
                    return new MoneyIcon(realReward);
                }
            }
            {
                Gold realReward = reward as Gold;
                if (realReward != null)
                {
                    return new GoldIcon(realReward);
                }
            }
            {
                Boosters realReward = reward as Boosters;
                if (realReward != null)
                {
                    return new BoosterIcon(realReward);
                }
            }
            {
                Fuel realReward = reward as Fuel;
                if (realReward != null)
                {
                    return new FuelIcon(realReward);
                }
            }
            {
                Resources realReward = reward as Resources;
                if (realReward != null)
                {
                    return new ResourcesIcon(realReward);
                }
            }
            {
                SkillPoints realReward = reward as SkillPoints;
                if (realReward != null)
                {
                    return new SkillPointsIcon(realReward);
                }
            }
            {
                Chest realReward = reward as Chest;
                if (realReward != null)
                {
                    return new ChestIcon(realReward);
                }
            }
            {
                ChipsReward realReward = reward as ChipsReward;
                if (realReward != null)
                {
                    return new ChipsIcon(realReward);
                }
            }

            throw new Exception("Unknown reward");
        }
    }

}
