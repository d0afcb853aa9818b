/*
 * Runs the full-screen premium shop. It freezes the 3D view into a captured image used as its
 * background, lays out a column of partition selectors beside a panel hosting five partitions, and
 * switches which partition is active. The static current field keeps one open instance, so
 * OpenShop either creates the shop or only changes its partition. CloseShop and the escape action
 * both end in Remove, which undoes the constructor's setup: the bundles, the temporary atlas lock,
 * the GUI root, the escape action, camera rendering and the quest-window lock.
 */
using DB.GUI.TopBar;
using DB.Progress;
using DB.Progress.Inventory;
using DB.Progress.Quests;
using DB.PremiumShop.Actions;
using DB.PremiumShop.Actions.Sales;
// using DB.Tutorial.Steps; (no such namespace in this version)

using UnityEngine;

using LanteTra;
using LanteTra.UI;
// using LanteTra.UI.Events; (no such namespace in this version)
using LanteTra.UI.Shaders;
using LanteTra.Tools;

using Rect = LanteTra.UI.Rect;

namespace DB.GUI.PremiumShop
{
    public class Shop : TexturedRect
    {
        Camera3D camera;

        TileTextureRect container;
        PartitionSelector[] selectors;
        Partition[] partitions;
        Element partitionContainer;
        Border partitionBorder;
        Element partitionBackgorund;
        Partition currentPartition;

        /// <summary>
        /// Set when the escape action closes the shop, so Remove does not pop the escape action
        /// itself.
        /// </summary>
        bool handleRemoved;

        /// <summary>
        /// The single open shop, set by OpenShop and cleared by Remove.
        /// </summary>
        static Shop current;

        public Shop(ShopPartition partition)
        {
            BundleManager.LoadBundle("textures/gui/bmp_shop", "shop");
            BundleManager.LoadBundle("textures/gui/bmp_icons_big", "icon_big");
			BundleManager.LoadBundle("textures/gui/bmp_chest", "bmp_chests");

            // Pushes a new GUI root for the shop's elements; Remove pops it.
            LanteTra.UI.GUI.active.PushRoot();

            camera = LanteTra.Environment.current.GetCamera();
            LanteTra.Environment.current.PushEscapeAction(EscapeAction);

            var atlas = Atlas.LockTemporary("texture/gui/atlas/shop/", "shop");

            new ShopTopBar();
            // The camera stops rendering and its last frame becomes this element's texture, so the
            // scene behind stays a still image until Remove calls ContinueRendering.
            var renderTexture = camera.CaptureScreenAndStopRendering();
            SetTexture(renderTexture)
                .Style("width:100%;height:100%;pixel-correction:1;")
                .AppendToRoot()
                ;

			var shareAtlas = Atlas.Get("shared");	
			var screenShader = shareAtlas["screen.shader"];

			container = new TileTextureRect()
				.SetTexture(screenShader.texture, screenShader.uv, new Vector2(100, 70), Vector2.zero)
				.Style("width:100%;height:100%;z-index:10;")
				.AppendTo(this) as TileTextureRect;

			var conenterContainer = new Rect()
				.Style("color:#fff1;width:1.3157sh;height:100%;center:0px;pixel-correction:0.0947,0,0.0118,0#sh;")
				.AppendTo(container)
				;

            partitionBackgorund = new TexturedRect()
				.Style("color:#000000f0;height:100%;width:0.9328sh;right:0px;")
				.AppendTo(conenterContainer);

            partitionBorder = new Border(new ScreenHeight(0.0039f))
				.Style("color:#283236;width:100%;height:100%;z-index:10;")
				.IgnoreEvents()
				.AppendTo(partitionBackgorund)
				as Border
                    ;

            partitionContainer = new Rect()
				.Style("width:100%;height:100%;pixel-correction:0.0026#sh;z-index:1;")
				.AppendTo(partitionBackgorund);

            // sh and partitions are parallel arrays: the loop pairs entry i of each, so their
            // orders must match.
            var sh = new ShopPartition[] {
                    ShopPartition.gold,
                    ShopPartition.silver,
                    ShopPartition.resources,
                    ShopPartition.chests,
                    ShopPartition.specialOffet
                };

            selectors = new PartitionSelector[sh.Length];
            partitions = new Partition[] {
                    new GoldPartition(this),
                    new SilverPartition(this),
                    new ResourcePartition(this),
                    new ChestPartition(this),
                    new SpecialOffers(this)
                };

            var middleHeight = 0.1796f;

            for (int i = 0; i < sh.Length; ++i)
			{
			    var part = sh[i];
			    var selected = part == partition;

			    var selector = new PartitionSelector(
                                                part,
                                                this,
                                                selected
                                                )
			        .AppendTo(conenterContainer)
			        as PartitionSelector
                        ;
			    selectors[i] = selector;
			    // Places the five selectors symmetrically: indices 0 and 1 at top 0 and 0.1796sh,
			    // index 2 centred, and indices 3 and 4 at bottom 0.1796sh and 0.
			    if (i < 2)
				selector.top = new ScreenHeight(i*middleHeight);
			    else if (i==2)
				selector.middle = new Unit(0);
			    else
				selector.bottom = new ScreenHeight((4-i) * middleHeight);

			    var pt = partitions[i];
			    pt.AppendTo(partitionContainer);

			    // Only the partition matching the requested one is activated; all others start
			    // deactivated.
			    if (selected)
			    {
				pt.Activation();
				currentPartition = pt;
			    }
			    else
				pt.Deactivation();
			}
            
            // Blocks quest-completion windows while the shop is open; Remove unlocks them.
            VisibleQuest.LockComplitingWindow();
        }

        public void HidePartitionBorder()
        {
            partitionBorder.Hide();
            // Alpha 0 makes the panel background transparent; ShowPartitionBorder restores 0.9411,
            // which matches the f0 alpha in the constructor's style.
            partitionBackgorund.color = new UnityEngine.Color(0f, 0f, 0f, 0f);
        }

        public void ShowPartitionBorder()
        {
            partitionBorder.Show();
            partitionBackgorund.color = new UnityEngine.Color(0f, 0f, 0f, 0.9411f);
        }

        public void SetPartition(ShopPartition partition)
        {
            foreach (var selector in selectors)
            {
                if (selector.partition == partition)
                    selector.Select();
                else
                    selector.Deselect();
            }

            // The old partition is deactivated before the search; if no partition has the
            // requested ID, currentPartition remains this deactivated one.
            currentPartition.Deactivation();

            foreach (var p in partitions)
                if (p.partitionID == partition)
                {
                    currentPartition = p;
                    p.Activation();
                    break;
                }
        }

        #region window_system

        bool EscapeAction()
        {
            handleRemoved = true;
            Remove();
            // Returning true reports the escape as handled.
            return true;
        }

        public override void Remove()
        {
            base.Remove();

            // Clears the static reference only when it points to this instance.
            if (current == this)
            {
                current = null;
            }

            Atlas.UnlockTemporary("shop");
            BundleManager.UnloadBundle("shop");
            BundleManager.UnloadBundle("icon_big");
			BundleManager.UnloadBundle("bmp_chests");

            // When closing came from EscapeAction, the escape action is not popped here; every
            // other close path pops it.
            if (!handleRemoved)
            {
                LanteTra.Environment.current.PopEscapeAction();
            }

            LanteTra.UI.GUI.active.PopRoot();

            camera.ContinueRendering();
            VisibleQuest.UnlockComplitingWindow();
        }

        public static void CloseShop()
        {
            if (current != null)
            {
                current.Remove();
            }
        }

        public static void OpenShop(ShopPartition partition)
        {
            // auto resolves to special offers when the premium_shop collection has any actions,
            // and otherwise to gold.
            if (partition == ShopPartition.auto)
            {
                var shopActions = ShopAction.GetActionsByCollection(ShopActionCollection.premium_shop);

                if (shopActions.Count > 0)
                    partition = ShopPartition.specialOffet;
                else
                    partition = ShopPartition.gold;
            }

            // An open shop is reused and only switched to the requested partition, so the
            // constructor's setup does not run again.
            if (current != null)
            {
                current.SetPartition(partition);
            }
            else
            {
                current = new Shop(partition);
            }
        }
        #endregion
    }
}
