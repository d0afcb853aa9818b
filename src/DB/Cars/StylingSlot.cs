/*
 * Tracks one body styling slot with a committed variant and an optional preview variant, where -1
 * means no preview. ChangeVariant and Rollback reload the part for the variant to show. Applay
 * commits the preview and raises the styling-changed event. When the part is ready, the slot's
 * mask is reported to the car before listeners are notified.
 */
using System;
using LanteTra;
using LanteTra.UI;
using UnityEngine;

namespace DB.Cars
{
    public class StylingSlot
    {
        public StylingSlots slot;
        public BodyObject part;
        public Car car;
        public int variant;
        int _tmpVariant;
        int mask;

        public StylingSlot(Car car,StylingSlots slot,Paint paint,int mask) {
            this.car = car;
            this.part = new BodyObject(car, paint);
            this.slot = slot;
            this.mask = mask;
            part.onReady = PartReady;
            _tmpVariant = -1;
        }

        public event Action<StylingSlot> onReady;

        public int currentVariant {
            get {
                return _tmpVariant == -1 ? variant : _tmpVariant;
            }
        }

        public bool changed {
            get {
                return _tmpVariant != -1;
            }
        }

        /// <summary>
        /// The asset name is the slot prefix plus the shown variant: hood with variant 3 loads
        /// hd_3. An unmatched slot gives just the number.
        /// </summary>
        public void LoadModel() {
            var name = string.Empty;
            switch (slot) {
                case StylingSlots.backBumber:name = "bb_";break;
                case StylingSlots.backLight: name = "bl_"; break;
                case StylingSlots.decor: name = "dcr_"; break;
                case StylingSlots.frontBumber: name = "fb_"; break;
                case StylingSlots.frontLight: name = "fl_"; break;
                case StylingSlots.hood: name = "hd_"; break;
                case StylingSlots.skirt: name = "skr_"; break;
                case StylingSlots.spoiler: name = "sp_"; break;
            }

            var assetName = name + (_tmpVariant == -1 ? variant : _tmpVariant);
            part.LoadAsset(assetName);
        }

        private void PartReady() {
            car.SubpartLoaded(mask);
            onReady?.Invoke(this);
        }

        /// <summary>
        /// Picking the committed variant during a preview rolls back instead of storing it as a
        /// preview. So changed is false whenever the shown and committed variants match.
        /// </summary>
        public void ChangeVariant(int variant) {
            if (_tmpVariant == -1) {
                if (this.variant == variant) return;
            } else {
                if (_tmpVariant == variant) return;
                if (this.variant == variant) {
                    Rollback();
                    return;
                }
            }
            _tmpVariant = variant;
            LoadModel();
        }

        public void Rollback() {
            if (_tmpVariant == -1) return;
            _tmpVariant = -1;
            LoadModel();
        }

        /// <summary>
        /// No reload is needed, because the preview model is already the one shown.
        /// </summary>
        public void Applay() {
            if (_tmpVariant == -1) return;
            variant = _tmpVariant;
            _tmpVariant = -1;
            Events.Manager.Cars_StylingChanged(car, slot, variant);
        }

        public bool removed { get; private set; }

        /// <summary>
        /// The removed flag keeps part.Remove from running more than once.
        /// </summary>
        public void Remove() {
            if (removed) return;
            removed = true;
            part.Remove();
        }
    }
}
