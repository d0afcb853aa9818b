/*
 * Roulette slot icons for progress rewards. The base class draws the slot background with an icon
 * and a count label, both hidden until a subclass fills them for its reward type. Bundle textures
 * arrive asynchronously, and each setter checks removed so a late callback does nothing on a
 * removed slot. CreateElement maps a reward's runtime type to its subclass, and the hint text is
 * bound on the first Update rather than in the constructor.
 */
using System;
using System.Linq.Expressions;
using DB.Activty;
using DB.Boosters;
using DB.Chest;
using DB.GUI.Garage;
using DB.GUI.Hints;
using DB.GUI.Roulette;
using DB.Progress.Collections;
using DB.Progress.Rewards;
using LanteTra;
using LanteTra.Develop;
using LanteTra.UI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DB.Progress.Rewards
{
    public abstract class AbstractRouletteRewardIcon : LanteTra.UI.Rect
    {
        public readonly ProgressReward reward;
        TexturedRect icon;
        Label label;
        TexturedRect backGround;
        
        protected AbstractRouletteRewardIcon(ProgressReward reward)
        {
            this.reward = reward;
            
            // Tags the element with its reward under the "reward" attribute, next to the public
            // reward field.
            SetAttribute("reward", reward);
            
            backGround = new TexturedRect().AppendTo(this) as TexturedRect;
            Style("height:0.2052sh;width:0.2052sh;top:0.025sh;");

            Atlas atlasRoulette = Atlas.Get("roulette");
            backGround.SetSprite(atlasRoulette["rewards.slot"], SpriteSetMode.textureAndSize);
            
            CreateIcon();
            CreateLabel();
        }

        /// <summary>
        /// Null means no hint is bound; none of the subclasses below override it.
        /// </summary>
        public virtual string hintText
        {
            get { return null; }
        }

        public TexturedRect GetCurrentIcon()
        {
            return icon;
        }

        void CreateLabel()
        {
            label = new Label(new Unit(0.042f, SUnit.screenHeight), LanteTra.UI.Font.TextAlign.center, LanteTra.UI.Font.TextVAlign.top);
            // The label stays hidden until SetText shows it, so a slot without a count shows no
            // text.
            label.SDF_Effect_Stroke(Color.black, 0.5f, 0.25f)
                .Style("width:100%;bottom:0.06sh;center:0px;").Hide().SetOuter().AppendTo(backGround);

            // Turning off multiline keeps a count such as "x150" on a single line.
            label.fontParams.multyline = false;
        }

        void CreateIcon()
        {
            icon = new TexturedRect()
                .Style("center:0px;width:0.1052sh;height:0.1052sh;")
                .Hide()
                .AppendTo(backGround) as TexturedRect;
        }

        public bool inited { get; private set; }

        /// <summary>
        /// Runs once, on the first Update; the inited flag stops any later frame from binding the
        /// hint again.
        /// </summary>
        protected virtual void Init()
        {
            inited = true;
            
            if (hintText != null)
                Text.Bind(this, hintText);
        }

        public override void Update()
        {
            base.Update();
            if(!inited)
                Init();
        }

        protected void SetIcon(string assetName, string textureName)
        {
            // On a missing texture a warning is reported and the icon stays hidden; on success the
            // icon is shown and enlarged from 0.1052 to 0.1684 screen heights.
            BundleManager.GetBundle(assetName, bundle =>
            {
                if (removed) return;
                if(icon == null) return;
                var tex = bundle.GetObjectOrNull<Texture2D>(textureName);
                if (tex == null)
                {
                    DevTools.Report("Reward texture missing '"+textureName+"'","Quest reward",ReportLevel.warning);
                    return;
                }
                icon.SetTexture(tex).Show();
                icon.Style("width:0.1684sh;height:0.1684sh;");
            });
        }

        protected void SetIcon(AtlasSprite sprite, SpriteSetMode spriteMode = SpriteSetMode.textureAndSize)
        {
            if (removed) return;
            if (icon == null) return;
            icon.SetSprite(sprite, spriteMode).Show();
            // Sprite icons keep their own size by default and are lifted 0.021 screen heights
            // above center.
            icon.Style("center:0px;middle:-0.021sh;");
        }

        protected void SetText(string text)
        {
            if (removed) return;
            if (label == null) return;
            label.SetText(text).Show();
        }
        
        public static AbstractRouletteRewardIcon CreateElement(ProgressReward reward)
        {
            // Checks run in order and the first match wins; any reward type not listed throws.
            if (reward is Money)
                return new RouletteMoneyIcon(reward as Money);
            if (reward is Gold)
                return new RouletteGoldIcon(reward as Gold);
            if (reward is Boosters)
                return new RouletteBoosterIcon(reward as Boosters);
            if (reward is Fuel)
                return new RouletteFuelIcon(reward as Fuel);
            if (reward is Chest)
                return new RouletteChestIcon(reward as Chest);
            if (reward is Resources)
                return new RouletteResourcesIcon(reward as Resources);
            if (reward is SkillPoints)
                return new RouletteSkillPointsIcon(reward as SkillPoints);
            if (reward is ChipsReward)
                return new RouletteChipsIcon(reward as ChipsReward);
            if (reward is SpecialOfferReward)
                return new RouletteSpecialOfferIcon(reward as SpecialOfferReward);
            if (reward is CollectionItemCardReward)
                return new RouletteCollectionItemCardIcon(reward as CollectionItemCardReward);
            
            throw new Exception("Unknown reward");
        }
    }

    public class RouletteBoosterIcon : AbstractRouletteRewardIcon
    {
        public RouletteBoosterIcon(ProgressReward reward) : base(reward)
        {
            // The texture name uses the booster id's numeric value, so an id of 3 loads
            // "booster_3".
            SetIcon("icon_big", "booster_" + (int) ((Boosters) reward).boosterID);
            SetText("x"+((Boosters)reward).count);
        }

    }

    class RouletteChestIcon : AbstractRouletteRewardIcon
    {
        public RouletteChestIcon(ProgressReward reward) : base(reward)
        {
            // A chest type outside these three cases sets no icon, so only the count is shown; the
            // huge type loads "chest_big".
            switch (((Chest) reward).typeChest)
            {
                case ChestType.small:
                    SetIcon("icon_big","chest_small");
                    break;
                case ChestType.medium:
                    SetIcon("icon_big","chest_medium");
                    break;
                case ChestType.huge:
                    SetIcon("icon_big","chest_big");
                    break;
            }

            SetText("x" + ((Chest) reward).count);
        }
    }

    public class RouletteChipsIcon : AbstractRouletteRewardIcon
    {
        const float scaleKoef = 1.68f;

        public RouletteChipsIcon(ProgressReward reward) : base(reward)
        {
            SetIcon("icon_big", "fishka");
            SetText("x"+((ChipsReward)reward).count);
        }
    }

    class RouletteCollectionItemCardIcon : AbstractRouletteRewardIcon
    {
        public RouletteCollectionItemCardIcon(ProgressReward reward) : base(reward)
        {
            // Texture names follow the item's numeric id, so item 5 loads "collection_5".
            SetIcon("icon_big", "collection_" + (int)((CollectionItemCardReward)reward).item);
            SetText("x"+((CollectionItemCardReward)reward).count);
        }
    }

    public class RouletteFuelIcon : AbstractRouletteRewardIcon
    {
        public const float scaleKoef = 1.68f;
        public RouletteFuelIcon(ProgressReward reward) : base(reward)
        {
            SetIcon("icon_big", "fuel");
            SetText("x"+((Fuel)reward).count);
        }
    }

    public class RouletteGoldIcon : AbstractRouletteRewardIcon
    {
        const float scaleKoef = 1.68f;

        /// <summary>
        /// Unlike most icons here, this one takes the Gold type directly, so no cast is needed for
        /// count.
        /// </summary>
        public RouletteGoldIcon(Gold reward) : base(reward)
        {
            SetIcon("icon_big", "gold_1");
            SetText("x"+ reward.count);
            
        }
    }

    public class RouletteMoneyIcon : AbstractRouletteRewardIcon
    {
        const float scaleKoef = 1.68f;
        public RouletteMoneyIcon(Money reward) : base(reward)
        {
            SetIcon("icon_big", "silver_1");
            SetText("x"+ reward.count);
        }
    }

    public class RouletteResourcesIcon : AbstractRouletteRewardIcon
    {
        public RouletteResourcesIcon(ProgressReward reward) : base(reward)
        {
            // Texture names follow the resource's numeric id, so resource 2 loads "res_2".
            SetIcon("icon_big", "res_" + (int)((Resources)reward).resource);
            SetText("x"+ ((Resources)reward).count);
        }
    }

    public class RouletteSkillPointsIcon : AbstractRouletteRewardIcon
    {
        public RouletteSkillPointsIcon(ProgressReward reward) : base(reward)
        {
            SetIcon("icon_big", "skill_point");
            SetText( "x" + ((SkillPoints)reward).count);
        }
    }

}
