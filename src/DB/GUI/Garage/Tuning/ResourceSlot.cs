/*
 * Shows one recipe ingredient as a cell with the owned count over the needed count. The cell is
 * tinted and glows according to whether the player owns enough, craftCount covers the need, or
 * neither. SetResource binds the ingredient and loads its small icon. A subscription to
 * count-change events keeps the text current until Remove. Appear and Desappear start a short fade
 * with a perspective swing that Update advances each frame, and taps play a click before calling
 * the constructor's action.
 */
namespace DB.GUI.Garage.Tuning {

    using DB.Events;
    using LanteTra;
    using LanteTra.UI;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Font = LanteTra.UI.Font;
    using Event = LanteTra.UI.Event;

    public class ResourceSlot : Panel {
        private enum Routine {
            idle,
            fadeIn,
            fadeOut
        }

        /// <summary>
        /// Fade progress between 0 and 1, moving 7 units per second, so a fade lasts about 0.14 s.
        /// </summary>
        private float routineProgress;
        private Routine routine;

        private TexturedRect iconRect;

        private Label countLabel;
        private Border border;
        private Border borderCraft;

        private Action<ResourceSlot> onTapAction;

        private bool resourceAmountEnough;

        /// <summary>
        /// Starts hidden with perspective prepared so Appear can fade it in; the back cell is
        /// tinted fully transparent (#fff0).
        /// </summary>
        public ResourceSlot(Action<ResourceSlot> onTapAction) : base(new Unit(0.0118f, SUnit.screenHeight)) {
            Atlas atlas = MenuTuningTree.textureAtlas;
            routine = Routine.idle;

            //back cell
            SetSprite(atlas["resource.back"], new Unit(9, SUnit.pixel)).Style("width:0.1118sh;height:0.1118sh;color:#fff0;");

            //icon resource
            iconRect = (new TexturedRect()).Style("center:0px;middle:0px;width:0.1052sh;height:0.1052sh;").AppendTo(this) as TexturedRect;
            countLabel = (new Label(new Unit(0.04f, SUnit.screenHeight), Font.TextAlign.right, Font.TextVAlign.top))
                .SDF_SetThreshold(0.1f, 0.5f).SDF_Effect_Stroke(Color.black, 0.5f, 0.2f).Style("bottom:0px;right:0.01sh;height:0.052sh;width:100%;z-index:5;").AppendTo(this) as Label;

            //necessary fokuse effect
            border = new Border(new Unit (0.0171f, SUnit.screenHeight));
            borderCraft = new Border(new Unit (0.0171f, SUnit.screenHeight));

            border.SetSprite(atlas["borderGlow"], new Unit(13)).Style("width:100%;height:100%;pixel-correction:-0.0122,-0.0122,-0.0122,-0.0122#sh").DesableCroping(true).AppendTo(this).Hide();
            borderCraft.SetSprite(atlas["borderGlow.Craft"], new Unit(13)).Style("width:100%;height:100%;pixel-correction:-0.0122,-0.0122,-0.0122,-0.0122#sh").DesableCroping(true).AppendTo(this).Hide();

            Hide();
            PrepareToPerspective();

            onTap += TapAction;
            this.onTapAction = onTapAction;

            DB.Events.Manager.onResource_CountChanged += ResourceCountChanged;
        }

        /// <summary>
        /// Only events for this slot's resource refresh the counts.
        /// </summary>
        private void ResourceCountChanged(Resource_CountChanging evnt) {
            if (evnt.resource == _resource.resource) {
                UpdateResourceCounts();
            }
        }

        private void TapAction(Element pSender, Event pEvent) {
            Helpers.PlayClickSound(SoundActionID.tap_common);
            onTapAction(this);
        }

        private ResourceNeed _resource;
        public ResourceNeed resource {
            get { return _resource; }
        }

        /// <summary>
        /// Returns this for chaining; a null_res resource neither reads counts nor loads an icon.
        /// </summary>
        public ResourceSlot SetResource(ResourceNeed resource) {
            // Setting the same resource again skips the icon reload.
            if (resource.resource == _resource.resource) {
                _resource = resource;
                if (resource.resource != ResourceID.null_res) {
                    UpdateResourceCounts();
                }
                return this;
            }

            _resource = resource;

            if (resource.resource != ResourceID.null_res) {
                UpdateResourceCounts();

                // Loaded asynchronously; skipped if the slot was removed before the bundle
                // arrived.
                BundleManager.GetBundle("icon_small", (bundle) => {
                    if (removed) {
                        return;
                    }

                    var texture = bundle.GetObjectOrNull<Texture>("res_" + ((int)resource.resource));
                    iconRect.SetTexture(texture);
                });
            }

            return this;
        }

        /// <summary>
        /// Three states, comparing against the needed this.resource.count. Enough owned gives green
        /// text and tint with border. Otherwise, craftCount at least the need gives yellow with
        /// borderCraft. Otherwise the text is pinkish, the tint white and there is no glow. For
        /// example, need 3, own 1 and craftCount 4 show a yellow 1/3.
        /// </summary>
        private void UpdateResourceCounts() {
            Resource resource = Resource.GetResource(this.resource.resource);
            int resourceCount = resource.count;
            countLabel.SetText(string.Format("{0}/{1}", resourceCount, this.resource.count), false);

            if (resourceCount >= this.resource.count) {
                countLabel.color = new Color(0.5f, 1f, 0.5f);
                color = new Color(0.5f, 1f, 0.5f);

                border.Show();
                borderCraft.Hide();

                // resourceAmountEnough is true in both of the first two states and selects the
                // fade colour in Update.
                resourceAmountEnough = true;
            } else {
                int craftCount = resource.craftCount;

                if (craftCount >= this.resource.count) {
                    countLabel.color = new Color(1f, 1f, 0.5f);
                    color = new Color(1f, 1f, 0.5f);

                    border.Hide();
                    borderCraft.Show();

                    resourceAmountEnough = true;
                } else {
                    countLabel.color = new Color(1f, 0.7f, 0.7f);
                    color = Color.white;

                    border.Hide();
                    borderCraft.Hide();

                    resourceAmountEnough = false;
                }
            }
        }

        /// <summary>
        /// Guards Appear and Desappear so repeated calls do not restart a fade.
        /// </summary>
        public bool slotVisible;

        public ResourceSlot Appear() {
            if (slotVisible) {
                return this;
            } else {
                slotVisible = true;
            }

            Show();
            routineProgress = 0.0f;
            routine = Routine.fadeIn;
            return this;
        }

        public ResourceSlot Desappear() {
            if (!slotVisible) {
                return this;
            } else {
                slotVisible = false;
            }

            // Fade-out runs progress from 1 down to 0, then hides the slot.
            routineProgress = 1.0f;
            routine = Routine.fadeOut;
            return this;
        }

        public override void Update() {
            base.Update();

            switch (routine) {
                case Routine.fadeIn: {
                        routineProgress += Time.deltaTime * 7.0f;

                        // Perspective pivot sits at the parent's x plus half its width and the
                        // parent's y plus 1.5 times its height.
                        Element parent = parentNode;
                        Vector2 center = parent.v2Position;
                        center.x += parent.v2Size.x / 2.0f;
                        center.y += parent.v2Size.y * 1.5f;

                        if (routineProgress < 1.0f) {

                            if (resourceAmountEnough) {
                                color = new Color(0.7f, 1.00f, 0.7f, routineProgress);
                            } else {
                                color = new Color(1f, 1f, 1f, routineProgress);
                            }

                            // The first component of the perspective vector is 1 - progress,
                            // reaching 0 as the fade completes.
                            SetPerspectiveRotation(new PerspectiveParams(center, new Vector2(1.0f - routineProgress, 0.0f), 1f, 1f));
                        } else {
                            // The final tint is light green in both enough states and white
                            // otherwise, replacing the tint UpdateResourceCounts set.
                            if (resourceAmountEnough) {
                                color = new Color(0.7f, 1.00f, 0.7f);
                            } else {
                                color = new Color(1f, 1f, 1f);
                            }

                            routine = Routine.idle;
                            SetPerspectiveRotation(new PerspectiveParams(center, new Vector2(0f, 0.0f), 1f, 1f));
                        }
                    }
                    break;


                case Routine.fadeOut: {
                        routineProgress -= Time.deltaTime * 7.0f;

                        Element parent = parentNode;
                        Vector2 center = parent.v2Position;
                        center.x += parent.v2Size.x / 2.0f;
                        center.y += parent.v2Size.y * 1.5f;


                        if (routineProgress > 0.0f) {
                            // Fade-out ignores resourceAmountEnough and fades from white.
                            color = new Color(1f, 1f, 1f, routineProgress);
                            SetPerspectiveRotation(new PerspectiveParams(center, new Vector2(1.0f - routineProgress, 0.0f), 1f, 1f));
                        } else {
                            routine = Routine.idle;
                            Hide();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Without unsubscribing, the static event would keep a reference to the removed slot and
        /// keep updating it.
        /// </summary>
        public override void Remove() {
            base.Remove();
            DB.Events.Manager.onResource_CountChanged -= ResourceCountChanged;
        }
    }
}
