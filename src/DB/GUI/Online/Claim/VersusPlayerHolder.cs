/*
 * Builds one half of a versus screen that shows a player's name, a league rating badge, a platform
 * icon, the car name, and a car class badge with the car's rating. The constructor fixes the side
 * once: isOpponent is stored first, BaseInits then fetches the atlases and anchors and tints the
 * half, and CreageBaseGUI builds the children and mirrors their placement. SetPlayerData and
 * SetCar later fill the placeholder texts and sprites, and they may be called again to replace
 * them.
 */
using DB.Cars;
using DB.Online;
using LanteTra.Coroutines;
using LanteTra.UI;
using LanteTra.UI.Animations;
using LanteTra.Utils;
using UnityEngine;
using Font = LanteTra.UI.Font;
using Color = UnityEngine.Color;

namespace DB.GUI.Online.Claim
{
    /// <summary>
    /// A half-screen panel. Every left-or-right choice is made from the readonly isOpponent flag
    /// during construction, so a panel cannot switch sides later.
    /// </summary>
    public class VersusPlayerHolder : LanteTra.UI.Rect
    {
        private readonly bool isOpponent;

        private Atlas atlasShared;
        private Atlas atlasOnline;

        /// <summary>
        /// Square badge that holds ratingLabel and, after the first SetPlayerData call, ratingIcon.
        /// </summary>
        private Element ratingHolder;

        private Label ratingLabel;
        private Label playerName;
        private Label carName;
        private Label carRating;

        private TexturedRect carRatingHolder;
        private TexturedRect platformHolder;
        /// <summary>
        /// Null until SetPlayerData first runs; it is created there and reused on later calls, so
        /// icons do not stack inside ratingHolder.
        /// </summary>
        private TexturedRect ratingIcon;

        public VersusPlayerHolder(bool isOpponent)
        {
            this.isOpponent = isOpponent;

            // BaseInits must run first because CreageBaseGUI reads atlasShared for the default
            // class sprite.
            BaseInits();
            CreageBaseGUI();
        }

        private void BaseInits()
        {
            atlasShared = Atlas.Get("shared");
            atlasOnline = Atlas.Get("online");

            // Each panel takes half the width; the opponent is pinned to the right edge with a red
            // tint, and the player to the left edge with a green tint.
            Style("width:50%;height:100%;");

            if (isOpponent)
            {
                right = new ScreenHeight(0f);
                color = new Color(0.38f, 0.125f, 0.125f);
            }
            else
            {
                left = new ScreenHeight(0f);
                color = new Color(0.125f, 0.38f, 0.125f);
            }
        }

        private void CreageBaseGUI()
        {
            //INFO -------------------------------------------------------------------------------------------------------------------------
            ratingHolder = new TexturedRect()
                .Style("height:0.1236sh;width:0.1236sh;middle:0px;color:#000;z-index:10;")
                .AppendTo(this);

            ratingLabel = new Label(new ScreenHeight(0.027f), Font.TextAlign.center, Font.TextVAlign.top)
                .MakeDynamic()
                .SetLineHeight(1f)
                .SetText("---")
                .SDF_SetThreshold(0.13f, 0.5f)
                .Style("width:100%;height:0.033sh;center:0px;bottom:-0.000sh;z-index:5;color:#ccc;")
                .AppendTo(ratingHolder)
                .SetName("ratingLabel") as Label;

            playerName = new Label(new ScreenHeight(0.050f), Font.TextAlign.left, Font.TextVAlign.top)
                .SDF_Effect_Stroke(Color.black, 0.5f, 0.6f)
                .SetText("-----")
                .SetColorFilling(Color.white, new Color(0.55f, 0.75f, 0.98f), Font.FontColorFilling.verticalGradient)
                .Style("width:100%;top:0.01sh;")
                .AppendTo(this) as Label;

            platformHolder = new TexturedRect()
                .Style("top:0.017sh;")
                .AppendTo(this) as TexturedRect;

            Element nameHolder = new TexturedRect()
                .Style("width:100%;bottom:0px;height:0.0407sh;color:#152135B0;")
                .AppendTo(this);

            carName = new Label(new ScreenHeight(0.037f), Font.TextAlign.left, Font.TextVAlign.top)
                .SetText("-----")
                .Style("width:100%;height:0.025sh;top:-0.002sh;color:#ccc;")
                .AppendTo(nameHolder) as Label;

            // Starts with the class A sprite so the badge has a size before SetCar picks the real
            // class.
            carRatingHolder = new TexturedRect()
                .SetSprite(atlasShared["car.class.a"], SpriteSetMode.textureAndSize)
                .Style("z-index:3;middle:0px;")
                .AppendTo(nameHolder)
                .SetName("pointsHolder") as TexturedRect;

            carRating = new Label(new ScreenHeight(0.027f), Font.TextAlign.center, Font.TextVAlign.top)
                .MakeDynamic()
                .SetLineHeight(1f)
                .SetText("---")
                .SDF_SetThreshold(0.13f, 0.5f)
                .Style("width:100%;height:0.05sh;left:0.015sh;top:-0.001sh;z-index:5;")
                .AppendTo(carRatingHolder)
                .SetName("pointsNumber") as Label;

            // Mirrors the layout. The rating badge, car rating badge and car name sit on one side
            // and the platform icon on the other, and the name and car strip put their 0.14sh and
            // 0.12sh corrections in opposite StyleRect slots for the two sides.
            if (isOpponent)
            {
                ratingHolder.right = new Unit(0f);
                carRatingHolder.right = new ScreenHeight(0.02f);
                platformHolder.left = new ScreenHeight(0.10f);

                playerName.SetAlign(Font.TextAlign.right).pixelSizeCorrect = new StyleRect(0,0,0.14f,0, SUnit.screenHeight);
                carName.SetAlign(Font.TextAlign.right).right = new ScreenHeight(0.12f);
                nameHolder.pixelSizeCorrect = new StyleRect(0, 0, 0.12f, 0, SUnit.screenHeight);
            }
            else
            {
                ratingHolder.left = new Unit(0f);
                carRatingHolder.left = new ScreenHeight(0.02f);
                platformHolder.right = new ScreenHeight(0.10f);

                playerName.SetAlign(Font.TextAlign.left).pixelSizeCorrect = new StyleRect(0.14f, 0, 0, 0, SUnit.screenHeight);
                carName.SetAlign(Font.TextAlign.left).left = new ScreenHeight(0.12f);
                nameHolder.pixelSizeCorrect = new StyleRect(0.12f, 0, 0, 0, SUnit.screenHeight);
            }
        }

        public void SetPlayerData(string userName, int rating, string platform)
        {
            playerName.SetText(userName);

            AtlasSprite ratingSprite = new AtlasSprite();
            // The badge sprite comes from the league the rating falls into, looked up by league id
            // in the online atlas; the label shows the raw rating number.
            League league = League.GetLeagueByRating(rating);
            ratingSprite = atlasOnline[$"league.{league.id}.icon"];

            ratingLabel.SetText(rating.ToString());

            if (ratingIcon == null)
            {
                ratingIcon = new TexturedRect()
                    .SetSprite(ratingSprite, SpriteSetMode.textureAndSize)
                    .Style("center:0px;middle:-0.004sh;")
                    .AppendTo(ratingHolder) as TexturedRect;
            }
            else
            {
                ratingIcon.SetSprite(ratingSprite, SpriteSetMode.textureAndSize);
            }

            // Only "android" and "ios" have an icon, loaded by the key platform.<name>. Any other
            // value hides the holder, including null, which a string switch sends to default.
            switch (platform)
            {
                case "android":
                case "ios":
                    platformHolder
                        .SetSprite(atlasOnline[$"platform.{platform}"], SpriteSetMode.textureAndSize)
                        .Show();
                    break;

                default:
                    platformHolder.Hide();
                    break;
            }
        }

        internal void SetCar(Car car)
        {
            carName.SetText(car.name);

            // Classes A to D each pick their own badge sprite; any other class falls through and
            // keeps whatever sprite the badge already had.
            switch (car.prefab.carClass)
            {
                case CarClass.A:
                    carRatingHolder.SetSprite(atlasShared["car.class.a"], SpriteSetMode.textureAndSize);
                    break;
                case CarClass.B:
                    carRatingHolder.SetSprite(atlasShared["car.class.b"], SpriteSetMode.textureAndSize);
                    break;
                case CarClass.C:
                    carRatingHolder.SetSprite(atlasShared["car.class.c"], SpriteSetMode.textureAndSize);
                    break;
                case CarClass.D:
                    carRatingHolder.SetSprite(atlasShared["car.class.d"], SpriteSetMode.textureAndSize);
                    break;
            }

            // The number inside the class badge is the rating from GetCarScores(0).
            CarScores scores = car.GetCarScores(0);
            carRating.SetText(scores.rating.ToString());
        }
    }
}
