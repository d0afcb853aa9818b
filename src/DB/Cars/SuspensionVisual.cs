/*
 * Builds and drives the visuals of one wheel under a holder object parented to the car's mass
 * centre. LoadModel loads the disk asset first. Its ready callback places the disk, sets up the
 * blur material, and then loads the tire bundle and brakes. Only after that is the mask reported
 * to the car. SetPhysData takes rotation, angular speed and penetration and switches the disk's
 * blur and hide children once the tire material exists. The removed flag makes pending load
 * callbacks return early after Remove.
 */
using System;
using LanteTra;
using UnityEngine;
using Resources = UnityEngine.Resources;

namespace DB.Cars
{
    public class SuspensionVisual
    {
        Car      car;
        GameObject holder;
        public readonly Transform holderTransform;
        GameObject tire;
        WheelDisk disk;
        GameObject brakes;

        Transform diskTransform;
        Transform tireTransform;

        GameObject diskBlur;
        GameObject diskHide;

        Material   tireMaterial;
        Material   blurMaterial;
        int overrideBlur = -1;
        /// <summary>
        /// diskRadius is the rim radius, and wheelRadius adds the tyre height on top of it.
        /// </summary>
        float  diskRadius;
        float wheelRadius;
        float width;
        bool invert;
        /// <summary>
        /// Current blur stage, 0..2. It starts at 0 to match the blur child being switched off in
        /// ApplayDiskTransform.
        /// </summary>
        int blurStage;
        Paint paint;
        int mask;
        public Vector4 wheelData;

        int          _wheelModel;

        bool hidden;
        const float baseInnerRadius = 0.2f;
        const float baseOuterRadius = 0.266f;
        const float baseTyreheight = 0.066f;

        public event Action<SuspensionVisual> onModelReady;
        
        /// <summary>
        /// Only sizes and the model id are stored; nothing is loaded until LoadModel.
        /// </summary>
        public SuspensionVisual(Car car,int model, bool invert, WheelParams wheelParam,Paint paint,int mask) {
            this.car = car;
            holder = new GameObject("wheel");
            holderTransform = holder.transform;
            holderTransform.parent = this.car.massCenterTransform;
            this.diskRadius = wheelParam.radius;
            this.wheelRadius = wheelParam.radius + wheelParam.tyreHeight;
            this.width = wheelParam.width;
            this.invert = invert;
            this.paint = paint;
            this.mask = mask;

            wheelData = new Vector4();
            _wheelModel = model;
        }

        /// <summary>
        /// Updates only the materials that already exist. Materials created later read the same
        /// fields when ApplayDiskTransform and LoadTireModel build them.
        /// </summary>
        public void ChangeParams(WheelParams wheelParam) {
            this.diskRadius = wheelParam.radius;
            this.wheelRadius = wheelParam.radius + wheelParam.tyreHeight;
            this.width = wheelParam.width;

            UpdateWheelData();
            if (blurMaterial != null)
                blurMaterial.SetVector("db_wheelData", wheelData);
            if (tireMaterial != null)
                UpdateTyreData();
        }

        public void SetBrakes() {

        }

        /// <summary>
        /// Precondition: LoadModel must have created disk. Tire and brakes are toggled only once
        /// loaded; before that, hidden is applied when the tire load finishes.
        /// </summary>
        public void Hide() {
            hidden = true;
            this.disk.Hide();
            if (brakes != null) {
                brakes.SetActive(false);
                tire.SetActive(false);
            }
        }

        public void Show() {
            hidden = false;
            this.disk.Show();
            if (brakes != null) {
                brakes.SetActive(true);
                tire.SetActive(true);
            }
        }

        public void LoadModel() {
            if (removed) return;
            
            disk = new WheelDisk(car,paint);
            disk.onReady = () =>
            {
                if (removed) return;
                ProcessLoadedDisk();
                LoadTireModel();
            };
            UpdateWheelData();
            var name = "whl_" + _wheelModel;
            disk.LoadAsset(name);
        }

        /// <summary>
        /// A radius of 0.25 and a width of 0.24 give x 1.25 and y 1.0. Only the non-inverted wheel
        /// writes into the paint material; the blur material gets its own copy in
        /// ApplayDiskTransform.
        /// </summary>
        void UpdateWheelData() {
            wheelData.x = diskRadius / baseInnerRadius;
            wheelData.y = width / 0.24f;
            if(!invert)         paint.material.SetVector("db_wheelData", wheelData);
        }

        /// <summary>
        /// _tyreHeight comes out as wheelRadius minus diskRadius, which is the tyreHeight from
        /// WheelParams.
        /// </summary>
        void UpdateTyreData()
        {
            tireMaterial.SetFloat("_rad", wheelRadius);
            tireMaterial.SetFloat("_tyreHeight", wheelRadius - diskRadius);
        }

        /// <summary>
        /// Returns null when the id is unchanged. Otherwise the old disk body is detached and
        /// returned to the caller, and the same WheelDisk loads the new asset. Its callback only
        /// places the disk and fires onModelReady, because the tire and brakes are kept.
        /// </summary>
        public GameObject ReloadDisk(int diskId) {
            if (diskId == _wheelModel)
                return null;
            _wheelModel = diskId;
            var old = disk.ReleaseBody();

            disk.onReady = () => {
                if (removed) return;
                ProcessLoadedDisk();
                onModelReady?.Invoke(this);
            };
            var path = "whl_" + _wheelModel;
            disk.LoadAsset(path);
            return old;
        }

        public void ChangePaint(Paint newPaint) {
            this.paint = newPaint;
            disk.paint = newPaint;
        }

        public GameObject GetDiskGO() {
            return disk.gameObject;
        }

        /// <summary>
        /// The negative x scale mirrors the disk for the inverted side.
        /// </summary>
        void ProcessLoadedDisk() {
            diskTransform = disk.gameObject.transform;
            diskTransform.parent = holderTransform;
            diskTransform.localPosition = Vector3.zero;
            diskTransform.localRotation = Quaternion.identity;
            if (invert) {
                diskTransform.localScale = new Vector3(-1, 1, 1);
            }
            else {
                diskTransform.localScale = new Vector3(1, 1, 1);
            }
            ApplayDiskTransform(disk.gameObject,disk.activeBundle);
        }

        public void OverrideBlurValue(int overrideBlur = -1)
        {
            this.overrideBlur = overrideBlur;
        }

        /// <summary>
        /// Rotation is applied to whichever transforms exist. Everything after the tireMaterial
        /// check needs the tire, which loads only after ApplayDiskTransform has found the blur and
        /// hide children. The blur stage comes from |angularVel|: above 12 gives 1, above 24 gives
        /// 2, so −30 gives 2. Shader speed is |angularVel| / 1.2 capped at 1, so 0.6 gives 0.5.
        /// </summary>
        public void SetPhysData(float angle,float angularVel,float penetration) {
            Quaternion orientation = Quaternion.Euler(angle * 57.23f, 0, 0);
            if (diskTransform != null) {
                diskTransform.localRotation = orientation;
            }
            if (tireTransform != null) {
                tireTransform.localRotation = orientation;
            }
            if (angularVel < 0) angularVel = -angularVel;

            var blur = 0;
            if (angularVel > 12) blur = 1;
            if (angularVel > 24) blur = 2;

            if (tireMaterial == null)
                return;
            float speed = angularVel / 1.2f;
            if (speed > 1)
                speed = 1;

            tireMaterial.SetFloat("_rotationSpeed", speed);
            tireMaterial.SetFloat("_penetrate", penetration);
            tireMaterial.SetVector("contactNormalout", Quaternion.Inverse(orientation) * Vector3.up);
            tireMaterial.SetFloat("_rotationSpeed", speed);

            tireMaterial.SetFloat("_width", width / 0.24f);
            
            // A non-negative override replaces the computed stage. The switch runs only when the
            // stage changes: 0 keeps hide on and blur off, 1 turns both on, and 2 keeps only blur.
            if (overrideBlur != -1)
                blur = overrideBlur;

            if (blurStage != blur) {
                blurStage = blur;
                switch (blur) {
                    case 0:
                        diskHide.SetActive(true);
                        diskBlur.SetActive(false);
                        break;
                    case 1:
                        diskBlur.SetActive(true);
                        diskHide.SetActive(true);
                        break;
                    case 2:
                        diskBlur.SetActive(true);
                        diskHide.SetActive(false);
                        break;
                }
            }
        }

        public void SetReflection(Texture _cubemap) {
            if (tireMaterial == null)
                return;
            tireMaterial.SetTexture("_Cube", _cubemap);
        }

        /// <summary>
        /// Runs after the disk is placed. Each wheel's tire gets a fresh material, a side-specific
        /// occlusion texture and an x offset of 0.005 whose sign flips with invert. The brakes sit
        /// 0.03 the other way and are scaled 1.2 on y and z. onModelReady and SubpartLoaded fire
        /// before a pending hide is applied.
        /// </summary>
        void LoadTireModel() {
            BundleManager.LoadBundle("tire/1_tire", "1_tire", (bundle) =>
            {
                if (removed) return;
                tire = UnityEngine.Object.Instantiate(bundle.mainAsset) as GameObject;
                tire.layer = 14;
                Renderer rend = tire.GetComponent<Renderer>();
                rend.useLightProbes = true;
                
                tireMaterial           = new Material(Shader.Find("cars/tire"));
                rend.sharedMaterial    = tireMaterial;
                tireMaterial.SetTexture("_Cube",paint._cubemap);
                if (invert) {
                    tireMaterial.SetTexture("_LightOclusion", Resources.Load("texture/wheelLight_right") as Texture);
                } else {
                    tireMaterial.SetTexture("_LightOclusion", Resources.Load("texture/wheelLight_left") as Texture);
                }

                tireMaterial.SetTexture("_defuseText", bundle.GetObject<Texture2D>("def"));
                tireMaterial.SetTexture("_defuseBlur", bundle.GetObject<Texture2D>("def_blur"));
                UpdateTyreData();

                tireTransform = tire.transform;
                tireTransform.parent = holderTransform;
                tireTransform.localPosition = Vector3.zero + Vector3.right * (invert ? 0.005f : -0.005f);
                tireTransform.localRotation = Quaternion.identity;
                if (invert) {
                    tireTransform.localScale = new Vector3(-1, 1, 1);
                }
                else {
                    tireTransform.localScale = new Vector3(1, 1, 1);
                }

                brakes          = Resources.Load("models/brakes") as GameObject;
                brakes          = UnityEngine.Object.Instantiate(brakes);
                var brakesTrans = brakes.transform;
                brakesTrans.parent = holderTransform;
                brakesTrans.localPosition = Vector3.zero + Vector3.right * (invert ? -0.03f : 0.03f);
                brakesTrans.localRotation = Quaternion.identity;
                if (invert) {
                    brakesTrans.localScale = new Vector3(-1f, 1.2f, 1.2f);
                }
                else {
                    brakesTrans.localScale = new Vector3(1, 1.2f, 1.2f);
                }

                onModelReady?.Invoke(this);
                car.SubpartLoaded(mask);

                if (hidden) {
                    brakes.SetActive(false);
                    tire.SetActive(false);
                }
            }, false);
            
        }

        /// <summary>
        /// Expects children named blur and hide on the disk. The blur renderer gets a copy of the
        /// disk paint material, drawn 10 queue slots later with its own blend modes, keywords and
        /// wheel data. The blur child starts switched off.
        /// </summary>
        public void ApplayDiskTransform(GameObject diskGO,BundleDescriptor asset) {
            diskBlur         = diskGO.transform.Find("blur").gameObject;
            diskHide         = diskGO.transform.Find("hide").gameObject;
            var rend         = diskBlur.GetComponent<Renderer>();
            var mat          = UnityEngine.Object.Instantiate(disk.paint.material);
            mat.renderQueue += 10;
            mat.SetInt("_MySrcMode", 5);
            mat.SetInt("_MyDstMode", 10);
            mat.SetTexture("_v1", asset.GetObject<Texture>("texture"));
            mat.SetTexture("_Mask", asset.GetObject<Texture>("mask"));
            mat.shaderKeywords = new []{ "PAINT_MASK_ON", "PAINT_WHEEL_ON" };
            mat.SetVector("db_wheelData",wheelData);
            blurMaterial = mat;
            rend.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.BlendProbes;
            rend.material    = mat;
            diskBlur.SetActive(false);
        }

        bool removed;
        /// <summary>
        /// Destroys the two materials this class creates. The flag stops any load callback that is
        /// still pending.
        /// </summary>
        public void Remove() {
            removed = true;
            GameObject.Destroy(blurMaterial);
            GameObject.Destroy(tireMaterial);
        }
    }
}
