/*
 * Pairs an upgrade with its tuning icon and keeps a single selection, shared by all elements
 * through a static field.
 */
using System;
using DB.Cars;
using LanteTra.UI;
using UnityEngine;
using Event = LanteTra.UI.Event;

namespace DB.GUI.Garage.Tuning {
    public class TreeElement {
        public TuningIcon icon;
        public UpgradeDesc upgrade;
        static Action<int> upgradeSelected;
        static TreeElement selected;

        ElementState _state = ElementState.unavailable;
        Vector2 _position;

        public TreeElement (Element parent, UpgradeDesc upgrade) {

            this.upgrade = upgrade;
            icon = new TuningIcon(parent, upgrade);
            icon.OnFingerDown(OnFingerDown);
        }

        /// <summary>
        /// The icon is updated only when the state actually changes.
        /// </summary>
        public ElementState state {
            get => _state;
            set {
                if (_state == value)
                    return;

                _state = value;
                icon.SetState(value);
            }
        }


        /// <summary>
        /// Tapping the selected element again does nothing; otherwise the previous one is
        /// unselected, this one is selected and the menu told, a sound plays, and the icon's flare
        /// is removed when the finger lifts.
        /// </summary>
        void OnFingerDown (Element sender, Event evnt) {
            if (selected == this)
                return;

            if (selected != null)
                selected.Unselect();

            selected = this;
            upgradeSelected?.Invoke(upgrade.id);
            Select();

            SoundManager.PlayIntarface("shared.tuning_select", UnityEngine.Random.Range(0.8f, 0.9f), false, 0f, UnityEngine.Random.Range(0.9f, 1.1f));
            evnt.touchState.onEnded += (f) => {
                icon.RemoveFlare();
            };
        }

        void Select () {
            MenuTuningTree.current.SelectUpgrade(upgrade.id);
            icon.Select();
        }

        void Unselect () {
            icon.Unselect();
        }

        void Install () {

        }

        /// <summary>
        /// Stores the pixel position for connector placement and moves the icon there.
        /// </summary>
        public TreeElement SetPosition (Vector2 position) {
            _position = position;
            icon.left = new Unit(position.x);
            icon.top = new Unit(position.y);

            return this;
        }

        public Vector2 position { get => _position; }

        /// <summary>
        /// Clears the shared selection first so it never points at a removed icon.
        /// </summary>
        public void Remove () {
            if (selected == this) {
                selected = null;
            }
            icon.Remove();
        }
    }
}
