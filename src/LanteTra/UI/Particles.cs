/*
 * Particles wraps a ParticleSystem found under the element's game object and takes that system's
 * renderer material as a shared material. The setters turn Unit values into pixel amounts for the
 * emitter's start size and speed. SetSize scales the transform rather than changing any geometry.
 * Play, Stop and Emit pass straight to the system. onEmitterInited fires once, on the first Update
 * after construction.
 */
using System;
using UnityEngine;

namespace LanteTra.UI {
    public class Particles : Element {
        protected ParticleSystem emitter;

        public Particles() {
            gameObject.name = "Particles " + iUID;
            // The particle system is looked up among the children, and construction fails with an
            // exception if none exists. Every later method relies on emitter being non-null.
            emitter = gameObject.GetComponentInChildren<ParticleSystem>();
            if (emitter == null) throw new Exception("Particle element have not particle system");
            var g = emitter.gameObject.GetComponent<ParticleSystemRenderer>();
            // The renderer's shared material is marked shared, so the element's own per-material
            // writes leave it alone.
            material = g.sharedMaterial;
            materialIsShared = true;
        }

        public event Action<Particles> onEmitterInited;
        bool emitterInited = false;

        /// <summary>
        /// Pixel values are used as they are, and screenHeight values are multiplied by
        /// GUI.screenHeight. For example, 0.05 on a 720-pixel screen gives 36. Any other unit
        /// leaves the start size unchanged.
        /// </summary>
        public Particles SetParticleSize(Unit size) {
            switch (size.type) {
                case SUnit.pixel:
                    emitter.startSize = size.value;
                    break;
                case SUnit.screenHeight:
                    emitter.startSize = size.value * GUI.screenHeight;
                    break;
                default:
                    break;
            }

            return this;
        }


        public Particles SetParticleSpeed(Unit size) {
            switch (size.type) {
                case SUnit.pixel:
                    emitter.startSpeed = size.value;
                    break;
                case SUnit.screenHeight:
                    emitter.startSpeed = size.value * GUI.screenHeight;
                    break;
                default:
                    break;
            }

            return this;
        }

        /// <summary>
        /// Начинает эимиссию частиц.
        /// </summary>
        public Particles Play() {
            emitter.Play();
            return this;
        }

        /// <summary>
        /// Прекращает эмимиссию частиц
        /// </summary>
        public Particles Stop() {
            emitter.Stop();
            return this;
        }

        /// <summary>
        /// Испускате определенное количество частиц.
        /// </summary>
        public Particles Emit(int particlesCount) {
            emitter.Emit(particlesCount);
            return this;
        }

        protected override CashedObject InitGO() {
            throw new Exception("Particles element must create game objects");
        }

        public override Element SetSize(Vector2 v2NS) {
            // Scales the transform by the new size, with z set to 0. The emitted particles
            // therefore follow the element's size.
            if (v2NS != v2Size) goTransform.localScale = new Vector3(v2NS.x, v2NS.y, 0);
            base.SetSize(v2NS);
            return this;
        }


        /// <summary>
        /// Takes the game object out of the element's cache and schedules it for destruction after
        /// destroyTimer seconds, so particles already emitted can finish.
        /// </summary>
        public Particles DetachParticles(float destroyTimer) {
            var go = cashedObject.gameObject;
            cashedObject.DetachObject();
            UnityEngine.Object.Destroy(go, destroyTimer);
            return this;
        }

        public override void Update() {
            base.Update();
            // The flag makes the callback fire on the first Update only, after base.Update has
            // run.
            if (!emitterInited) {
                emitterInited = true;
                if (onEmitterInited != null) onEmitterInited(this);
            }
        }
    }
}
