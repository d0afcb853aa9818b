/*
 * Ties a saved car definition to a scene object, its tuning values, its visual parts and the
 * player's list of owned cars. The constructor builds a kinematic root with a "parts" child offset
 * by the mass center, creates paint, styling slots and wheel visuals, and sets up the settings
 * variants. The meshes come later: InitModel loads the model bundle, ModelBundleReady loads the
 * body, InitStylingModels loads the other parts at once or as a timed sequence, and ModelAsembled
 * marks the car fully loaded and fires onModelFullLoad. Most tuning values are read from the
 * prefab with this car passed in, so the installed upgrade bits can change them. Static members
 * keep the owned list and the selected car, load and save them as profile JSON, and watch resource
 * changes so newly affordable upgrades can be announced. Paint, wheel, aerography and settings
 * edits work on a temporary copy that is then applied or rolled back, and Remove tears everything
 * down.
 */
using System;
using UnityEngine;
using Resources = UnityEngine.Resources;
using DB.Progress;
using System.IO;
using System.Text;
using DB.Cars.Animator;
using DB.GUI;
using DB.Race;
using DB.Activty;
using System.Collections.Generic;
using DB.Events;
using DB.Physic.Car;
using LanteTra;
using LanteTra.Common;
using DB.Cars.Cockpit;
using DB.Cars.Aero;

namespace DB.Cars
{
    public class Car
    {
        /// <summary>
        /// The car the player is currently viewing and tuning, shared by all cars. SelectCar and
        /// Load set it and RestartPreparing clears it; Save writes its model id as "sel".
        /// </summary>
        public static Car selected = null;
        
        /// <summary>
        /// Root object of the car. It carries the kinematic Rigidbody, Show and Hide toggle it, and
        /// Remove destroys it together with every child part.
        /// </summary>
        GameObject             massCenter;
        /// <summary>
        /// Parent of all visual parts. UpdateMassCenter shifts it by minus the body mass center, so
        /// the root's pivot lies on the mass center.
        /// </summary>
        GameObject            partsHolder;
        public readonly CarPrefab     prefab; // прототип-компактная версия префаба, без загромождений, но содержит всю необходимую информацию.
        public readonly Transform     massCenterTransform;
        public readonly Transform     partsHolderTransform;
        /// <summary>
        /// Empty transform 0.7 units above the parts holder. BakePartsMesh sets it as the probe
        /// anchor of the baked meshes, so they sample light probes at that point and not at their
        /// own pivots.
        /// </summary>
        public readonly Transform     lightProbeAnchor;

        public CarPhysic     physic;

        string _name;
        public EffectsSystem effectSystem;

        /// This object removed. No need update.
        bool _removed;

        /// Car that this car was cloned (buy, mode salect car);
        public Car cloneParent;

        /// <summary>
        /// Owned cars in profile order. Save writes them in this order and Load rebuilds the list.
        /// AddToOwning adds a clone, not the car it is given.
        /// </summary>
        public static List<Car> playerCars;
        /// <summary>
        /// Model ids the player owns. Only true is ever stored, so IsOwned checks only whether the
        /// key is present. Load creates it, so it must run before IsOwned or AddToOwning.
        /// </summary>
        static Dictionary<int, bool> ownedList;

        /// <summary>
        /// A 207x111 preview picture. It is loaded from the profile folder, rendered by
        /// UpdateThumbPicture, or a transparent placeholder while the model is still loading.
        /// </summary>
        public Texture2D thumbsTexture;
        static Material thumbAlphaPrepareMaterial;
        static Material carShadowMaterial;

        /// <summary>
        /// Builds the scene objects and the data from a parsed definition without loading any
        /// meshes; InitModel must run before the car looks complete, and SelectCar calls it. The
        /// prefab getters take this car as an argument, so upgradeState is assigned before
        /// UpdateMassCenter and InitVisualData read values through them.
        /// </summary>
        public Car(CarDefenition definition, LanteTra.Environment environment)
        {
            prefab = CarPrefab.GetPrefab(definition.model);
            // A definition without a name gets "???".
            _name = definition.name ?? "???";

            massCenter = new GameObject("car " + this);
            massCenterTransform = massCenter.transform;

            lightsEnabled = true;



            Rigidbody rigidbody = massCenter.AddComponent<Rigidbody>();
            // A kinematic body is not moved by forces. The root is placed only through SetPosition
            // and SetRotation, and CarPhysic is attached separately through ConnectPhysic.
            rigidbody.isKinematic = true;


            partsHolder = new GameObject("parts");
            partsHolderTransform = partsHolder.transform;
            partsHolderTransform.parent = massCenterTransform;
            partsHolderTransform.localPosition = Vector3.zero;

            GameObject lpAnchorGO = new GameObject("lp Anchor");
            lightProbeAnchor = lpAnchorGO.transform;
            lightProbeAnchor.parent = partsHolderTransform;
            lightProbeAnchor.localPosition = Vector3.up * 0.7f;

            upgradeState = definition.upgradesState;
            aerographyMaxLayers = definition.aeroMex;
            vidible = true;

            // Used only by the _LAGACY_ settings members. The current path keeps its variants in
            // settingsVariants, which InitConfiguration builds from the same array.
            _LAGACY_settingsVariatns = definition.settings;
            // Taken as stored. InitBlankHistory later creates the array if it is missing and fills
            // any -1 entries.
            historyDragTime = definition.historyDrag402;

            // The parts holder already exists, so it can be moved here. InitVisualData then
            // creates the paints that InitConfiguration's settings and later InitModel rely on.
            UpdateMassCenter();
            InitVisualData(definition.styling);
            InitConfiguration(definition.settings);
        }

        public string name
        {
            get { return _name; }
            set { _name = value; }
        }
        public void ConnectPhysic(CarPhysic physic)
        {
            this.physic = physic;
        }

        private void UpdateMassCenter()
        {
            // Example: the prefab returns the Vector2 (0.1, 0.4). bodyMassCenter turns it into (0,
            // 0.4, 0.1), so the parts holder moves to (0, -0.4, -0.1) and the root pivot sits at
            // the body's mass center.
            partsHolderTransform.localPosition = -bodyMassCenter;
        }


        public void SetPosition(Vector3 position)
        {
            massCenterTransform.localPosition = position;
        }

        public void SetRotation(Quaternion rotation)
        {
            massCenterTransform.localRotation = rotation;
        }

        /// <summary>
        /// Allowed only once per car; a second call throws. While effectSystem is null,
        /// RegisterDummy ignores exhaust dummies, so this has to run before those dummies are
        /// registered if exhaust effects are wanted.
        /// </summary>
        public void InitEffectSystem(float valume = 1f, bool forcedFullInit = false)
        {
            if (effectSystem != null)
                throw new Exception("EffectSystem Already Inited");

            effectSystem = new EffectsSystem(this, forcedFullInit);
            effectSystem.SetVolume(valume);
        }


        public void RegisterDummy(GameObject dummy)
        {
            // Only dummies named exactly "exhaust" are handled. Each one becomes a bang emitter,
            // and also a nitro emitter when the effect system has nitro.
            switch(dummy.name)
            {
                case "exhaust":
                    if(effectSystem != null)
                    {
                        effectSystem.bangs.RegisterEmitter(dummy);
                        if(effectSystem.nitro != null)
                            effectSystem.nitro.RegisterEmitter(dummy);
                    }
                    break;
            }
        }
        
        /// <summary>
        /// Per-frame update. It does nothing until ConnectPhysic has supplied a physic. Wheel
        /// visuals are synced from the physics suspension first, then effects and the cockpit
        /// controller are updated.
        /// </summary>
        public void Update()
        {
            if(physic != null)
            {
                SincSuspensionModel(physic.suspensionPhysic);

                if (effectSystem != null)
                {
                    effectSystem.Update();

                }

                if (cockpitController != null)
                    cockpitController.Update();
            }
        }

        public bool removed
        {
            get { return _removed; }
        }
        /// <summary>
        /// Calling this again does nothing. _removed is set first, so pending load callbacks
        /// (LoadSharedAsset, ModelBundleReady, InitStylingModels) that check it stop early instead
        /// of building on a torn-down car.
        /// </summary>
        public void Remove()
        {
            if (_removed)
                return;
            _removed = true;



            if (cockpitController != null)
                cockpitController.Remove();

            if (backedCollection != null)
                backedCollection.Clear();

            // Remove effect system;
            if (effectSystem != null)
                effectSystem.Remove();

            if (physic != null)
                physic.Remove();

            // InitVisualData creates the styling slots together with the body object, so they are
            // removed inside the same check.
            if(modelBody != null)
            {
                modelBody.Remove();
                for(int i = 0; i < stylingSlots.Length; i ++)
                {
                    StylingSlot slot = stylingSlots[i];
                    if (slot != null)
                        slot.Remove();
                }

            }

            if (_paint_Body != null)
                _paint_Body.Remove();

            if (_paint_Wheels != null)
                _paint_Wheels.Remove();

            if (_paint_Wheels_2 != null)
                _paint_Wheels_2.Remove();

            if (_paint_Glass != null)
                _paint_Glass.Remove();

            // The four wheel visuals from InitVisualData; each entry is expected to be non-null.
            for (int i = 0; i < suspension.Length; i ++)
            {
                suspension[i].Remove();
            }

            // The bundle is unloaded by the same asset path that LoadSharedAsset used as its key.
            string assetPath = prefab.assetPath;

            UnityEngine.Object.Destroy(massCenter);
            // _bundle is set only once ModelBundleReady has run. If the load is still pending,
            // that callback sees removed and unloads the bundle itself.
            if(_bundle != null)
                BundleManager.UnloadBundle(assetPath);

            RemoveSahredMaterials();

            if (aerography != null)
                aerography.Remove();
        }

        /// <summary>
        /// Deep copy made through JSON. ToJSON writes this car, CarDefenition.Parce reads the text
        /// back, and a new Car with its own scene objects and an unloaded model is built from it.
        /// With simpleCloneVynil the vinyl layers are left out of the JSON, and the clone's body
        /// paint is pointed at this car's aerography texture instead. cloneParent keeps the first
        /// original, so a clone of a clone still points at the car that started the chain.
        /// </summary>
        public Car Clone(bool simpleCloneVynil = true)
        {
            StringBuilder builder = new StringBuilder(500);
            ToJSON(builder, simpleCloneVynil);
            CarDefenition definition = CarDefenition.Parce(builder.ToString());

            Car clone = new Car(definition, null);
            clone.cloneParent = cloneParent ?? this;
            clone.name = name;
            if(simpleCloneVynil && aerography != null)
                clone.SetAerographyTexture(aerography.texture);

            return clone;
        }
        /// <summary>
        /// Writes the car as a hand-built JSON object: model, name, stats, upgrades, aeroMax,
        /// styling and settings. It reads the styling slots and the body and wheel paints without
        /// null checks, so it needs the state that the constructor builds. noVinyls leaves out the
        /// aerography block.
        /// </summary>
        public void ToJSON(StringBuilder stream, bool noVinyls = false)
        {
            stream.Append('{');

            //Model
            stream.Append("\"model\":").Append(prefab.model);

            //Name
            stream.Append(",\"name\":\"").Append(GameProgress.EscapeString(_name)).Append('"');

            // Stats
            stream.Append(",\"stats\":{");
            // Only the drag history goes into "stats", so when historyDragTime is null the result
            // is an empty object {}.
            bool started = false;
            if (historyDragTime != null)
            {
                if (started)
                    stream.Append(',');
                started = true;

                stream.Append("\"drag\":[");
                for(int i = 0; i < DRAG_ARRAY_COUNT; i++)
                {
                    if (i != 0)
                        stream.Append(',');
                    // The invariant culture makes the decimal separator a dot whatever the system
                    // locale, so the JSON parses everywhere.
                    stream.Append(historyDragTime[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
                stream.Append(']');

            }

            stream.Append('}');

            //Upgrades
            stream.Append(",\"upgrades\":\"").Append(upgradeState).Append("\"");

            //Aero max layers
            stream.Append(",\"aeroMax\":\"").Append(aerographyMaxLayers).Append("\"");

            //Styling
            stream.Append(",\"styling\":{");

            stream.Append("\"currentVariants\":[");
            for(int i = 0; i < stylingSlots.Length; i ++)
            {
                if (i != 0)
                    stream.Append(',');
                // One variant number per styling slot in slot order; the constructor reads them
                // back by the same index.
                stream.Append(stylingSlots[i].variant);
            }
            stream.Append("]");

            stream.Append(",\"paintBody\":");
            stream.Append(_paint_Body.sample);

            stream.Append(",\"paintWheel\":");
            stream.Append(_paint_Wheels.sample);

            stream.Append(",\"paintWheel2\":");
            stream.Append(_paint_Wheels_2.sample);

            stream.Append(",\"wheel\":");
            stream.Append(_wheel_model);

            stream.Append(",\"wheel2\":");
            stream.Append(_wheel_model2);

            if (aerography != null && !noVinyls)
            {
                Debug.Log("Aero!");
                stream.Append(",\"aerography\":");
                aerography.ToJSON(stream);
            }

            stream.Append('}');

            //Settings
            stream.Append(",\"settings\":[");
            for(int i = 0; i < settingsVariants.Count; i ++)
            {
                if (i != 0)
                    stream.Append(',');
                settingsVariants[i].ToJSON(stream);
            }
            stream.Append("]");




            stream.Append('}');
        }

        /// <summary>
        /// Adds a fresh clone with its vinyls fully serialized (false), so the owned car has its
        /// own aerography instead of sharing the shop car's texture. The clone is hidden first and
        /// then shown by SelectCar. Its history is reset, the model id is marked owned, listeners
        /// are told, and the profile is saved.
        /// </summary>
        public static void AddToOwning(Car newCar)
        {


            Car clonedCar = newCar.Clone(false);

            clonedCar.Hide();

            playerCars.Add(clonedCar);
            clonedCar.InitBlankHistory();
            SelectCar(clonedCar);
            ownedList[newCar.prefab.model] = true;

            DB.Events.Manager.Cars_AddToOwning(clonedCar);
            GameProgress.Save();
        }
        /// <summary>
        /// Selecting the car that is already selected does nothing. Otherwise the old car is
        /// hidden, the model of the new one is started with the default options (all parts at once,
        /// no cockpit, no mesh baking), the car is shown, listeners are called, and the
        /// available-upgrade baseline is reset, so only later changes produce a toast.
        /// </summary>
        public static void SelectCar(Car car)
        {
            if (car == selected)
                return;

            // Скрываем текущую машинку
            if (selected != null)
                selected.Hide();

            // Если машинка коннерротся то полная модель будет недоступна. Поэтому
            // инициализируем сразу.
            if (!car.modelInited)
                car.InitModel();

            // Делаем машинку видимой
            car.Show();
            selected = car;

            if (onCarSelected != null)
                onCarSelected(car);

            UpdateAvailableUpgrades();
        }
        /// <summary>
        /// Only the key is checked. ownedList is created in Load, so Load must have run first.
        /// </summary>
        public static bool IsOwned(int modelID)
        {
            if (ownedList.ContainsKey(modelID))
                return true;
            return false;
        }

        public static void ForeachOwnedCar(Action<Car> action)
        {
            if (playerCars != null)
                playerCars.ForEach(action);
        }

        /// <summary>
        /// Triggers when car selected.
        /// </summary>
        public static event Action<Car> onCarSelected;
        

        #region Thumb Pictures Manager
        //Load
        public void LoadThumbPicture()
        {
            // The thumbnail lives at <profile>/img/thumbs/<model>.png. If there is no file,
            // thumbsTexture keeps its value, which is null on a newly loaded car.
            string path = Path.Combine(ProfileMeneger.profileDirectory, "img/thumbs/" + prefab.model + ".png");
            if (!File.Exists(path))
                return;
            
            byte[] data;
            data = File.ReadAllBytes(path);
            // LoadImage resizes the texture to the PNG's own size, so 207x111 is only its starting
            // size.
            thumbsTexture = new Texture2D(207, 111, TextureFormat.ARGB32, false);
            thumbsTexture.LoadImage(data);
        }
        /// <summary>
        /// Creates a 207x111 texture and sets the alpha of every pixel to 0 while leaving the color
        /// channels as they are, so the picture is fully transparent until a real render replaces
        /// it.
        /// </summary>
        void InitThumbPlaceholder()
        {
            thumbsTexture = new Texture2D(207, 111, TextureFormat.ARGB32, false);
            Color32[] pixels = thumbsTexture.GetPixels32();
            for (int i = 0; i < pixels.Length; i ++)
            {
                pixels[i].a = 0;
            }
            thumbsTexture.SetPixels32(pixels);
            thumbsTexture.Apply();
        }
        //Save
        public Texture2D GetThumbTexture()
        {
            if(thumbsTexture == null)
            {
                if (modelInited)
                {
                    if (modelFullLoaded)
                        UpdateThumbPicture();
                    else
                    {
                        InitThumbPlaceholder();
                        onModelFullLoad += (c) => { c.UpdateThumbPicture(); };
                    }
                    
                }
                else
                {
                    InitThumbPlaceholder();
                    onModelFullLoad += (c) => { c.UpdateThumbPicture(); };
                    InitModel(false, false, LoadingType.oneMoment);

                }
                    
            }
            return thumbsTexture;
        }
        /// <summary>
        /// Renders into the current texture (or a new point-filtered one), encodes it as PNG and
        /// overwrites &lt;profile&gt;/img/thumbs/&lt;model&gt;.png, creating both folders if
        /// needed. LoadThumbPicture reads this same file on the next Load.
        /// </summary>
        public void UpdateThumbPicture()
        {
            
            if (thumbsTexture == null)
            {
                thumbsTexture = new Texture2D(207, 111, TextureFormat.ARGB32, false);
                thumbsTexture.filterMode = FilterMode.Point;

            }
            RenderThumb(thumbsTexture, this);
            byte[] data = thumbsTexture.EncodeToPNG();
            string profDir = Path.Combine(ProfileMeneger.profileDirectory, "img/");
            string veshDir = Path.Combine(profDir, "thumbs/");
            string fileResult = Path.Combine(veshDir, prefab.model + ".png");
            if (!Directory.Exists(profDir))
                Directory.CreateDirectory(profDir);
            if (!Directory.Exists(veshDir))
                Directory.CreateDirectory(veshDir);
            if (File.Exists(fileResult))
                File.Delete(fileResult);
            File.WriteAllBytes(fileResult, data);
        }


        /// <summary>
        /// Supersampled snapshot. The car is drawn at four times the buffer size, then two shader
        /// passes halve the size twice. For a 207x111 buffer the stages are 828x444 with a 16-bit
        /// depth buffer, 414x222, and 207x111. The result is copied into the buffer.
        /// </summary>
        public static void RenderThumb(Texture2D buffer, Car car)
        {
            RenderTexture nativeBuffer = RenderTexture.GetTemporary(buffer.width << 2, buffer.height << 2, 16);
            RenderTexture p2 = RenderTexture.GetTemporary(buffer.width << 1, buffer.height << 1, 0);
            RenderTexture finallyBuffer = RenderTexture.GetTemporary(buffer.width, buffer.height, 0);
            nativeBuffer.filterMode = FilterMode.Point;
            p2.filterMode = FilterMode.Point;
            finallyBuffer.filterMode = FilterMode.Point;

            GameObject cameraGameObject = new GameObject("tempCamera");
            Camera camera = cameraGameObject.AddComponent<Camera>();

            // Fixed framing. The camera is turned 152° about Y, pulled 4.4 units back along its
            // own view direction, and shifted by (0, 0.55, 0.85). The narrow 20° field of view
            // makes the car fill the small picture.
            Quaternion cameraRotaiton = Quaternion.Euler(0, 152, 0);

            cameraGameObject.transform.position = cameraRotaiton * Vector3.forward * -4.4f
                + new Vector3(0f, 0.55f, 0.85f);
            cameraGameObject.transform.rotation = cameraRotaiton;

            // The disabled camera draws only on the explicit Render call below. The clear color
            // has zero alpha, so the background stays transparent for the alpha passes.
            camera.enabled = false;
            camera.cullingMask = 25165824;
            camera.targetTexture = nativeBuffer;
            camera.clearFlags = CameraClearFlags.SolidColor;
            camera.backgroundColor = new Color(0, 0, 0, 0);
            camera.fieldOfView = 20f;

            // A hidden car is switched on only for this render and switched off again afterwards,
            // so its visibility does not change.
            bool enderful = !car.vidible;
            if (enderful)
                car.massCenter.SetActive(true);

            // For the render, the car's renderers on layer 14 are moved to layer 23, or to 24 when
            // tagged "tire", and the camera draws with its fixed culling mask. The loop after
            // Render puts every renderer it finds on 23 or 24 back on 14.
            Renderer[] allRenderers = car.massCenter.GetComponentsInChildren<Renderer>();
            for(int i = 0; i < allRenderers.Length; i ++)
            {
                GameObject go = allRenderers[i].gameObject;
                if (go.layer == 14)
                {
                    if (go.CompareTag("tire"))
                        go.layer = 24;
                    else
                        go.layer = 23;
                }
            }

            camera.Render();

            for (int i = 0; i < allRenderers.Length; i++)
            {
                GameObject go = allRenderers[i].gameObject;
                int goLayer = go.layer;
                if (goLayer == 23 || goLayer == 24)
                    go.layer = 14;
            }

            if (enderful)
                car.massCenter.SetActive(false);

            //нативный проход
            if(thumbAlphaPrepareMaterial == null)
                thumbAlphaPrepareMaterial = new Material(Shader.Find("dbm/effect/ThumbAlphaPrepare"));

            // The sample step is 0.51 of a destination texel. For p2 at 414x222 that is 0.51/414 ≈
            // 0.00123 in U. Pass 0 reads nativeBuffer into p2, and pass 1 then reads p2 into
            // finallyBuffer. Blit gets a null source because the input is bound as _source.
            thumbAlphaPrepareMaterial.SetFloat("stepU", 0.51f / p2.width);
            thumbAlphaPrepareMaterial.SetFloat("stepV", 0.51f / p2.height);
            thumbAlphaPrepareMaterial.SetTexture("_source", nativeBuffer);
            Graphics.Blit(null, p2, thumbAlphaPrepareMaterial, 0);

            thumbAlphaPrepareMaterial.SetFloat("stepU", 0.51f / finallyBuffer.width);
            thumbAlphaPrepareMaterial.SetFloat("stepV", 0.51f / finallyBuffer.height);
            thumbAlphaPrepareMaterial.SetTexture("_source", p2);

            Graphics.Blit(null, finallyBuffer, thumbAlphaPrepareMaterial, 1);
            
            //Читаем текстуру
            RenderTexture previousActive = RenderTexture.active;
            RenderTexture.active = finallyBuffer;
            buffer.ReadPixels(new Rect(0f, 0f, buffer.width, buffer.height), 0, 0);
            buffer.Apply();
            RenderTexture.active = previousActive;

            //Чистим
            RenderTexture.ReleaseTemporary(nativeBuffer);
            RenderTexture.ReleaseTemporary(p2);
            RenderTexture.ReleaseTemporary(finallyBuffer);

           UnityEngine.Object.Destroy(cameraGameObject);
        }

        #endregion

        #region static managment



        /// <summary>
        /// Rewrites raw profile data while it is upgraded to toVersion. Both cases reset "sel" to
        /// -1 and filter own_list by car class: 1010 keeps only class A cars and 1013 removes them.
        /// After RemoveAt, i is stepped back so the item that moved into index i is checked as
        /// well. For example, in the list [A, B, A] under 1010, B is removed at i = 1, i goes back
        /// to 0 and then to 1, and the last A is kept.
        /// </summary>
        public static void Migration(Dictionary<string, object> data, int toVersion)
        {
            switch(toVersion)
            {
                case 1010: //Reset avalible cars (only 'A' class)
                    data["sel"] = -1;

                    List<object> list1010 = data.GetArray("own_list", 10);
                    for (int i = 0; i < list1010.Count; i++)
                    {
                        Dictionary<string, object> jsonItem = list1010.GetJSON(i);
                        int modelID = jsonItem.GetInt("model", 0);
                        CarPrefab p = CarPrefab.GetPrefab(modelID);
                        if (p.carClass != CarClass.A)
                        {
                            list1010.RemoveAt(i);
                            i--;
                        }
                    }
                    
                    break;
            case 1013: //Reset avalible cars (only not 'A' class)
                data["sel"] = -1;

                List<object> list1013 = data.GetArray("own_list", 10);
                for (int i = 0; i < list1013.Count; i++)
                {
                    Dictionary<string, object> jsonItem = list1013.GetJSON(i);
                    int modelID = jsonItem.GetInt("model", 0);
                    CarPrefab p = CarPrefab.GetPrefab(modelID);
                    if (p.carClass == CarClass.A)
                    {
                        list1013.RemoveAt(i);
                        i--;
                    }
                }

                break;
            }
        }

        /// <summary>
        /// Rebuilds the owned cars from the profile's "cars" section. Each entry becomes a hidden
        /// car with its drag history filled and its thumbnail read from disk, and no model is
        /// loaded. A missing "sel" reads as -1.
        /// </summary>
        [DataLoader("cars", -1)]
        public static void Load(Dictionary<string, object> data)
        {
            int selectedCarModdel = data.GetInt("sel", -1);
            ownedList = new Dictionary<int, bool>(30);

            List<object> items = data.GetArray("own_list", 10);

            playerCars = new List<Car>(50);
            // The selected car is one of the loaded profile's cars (none when it has none), not
            // one of a profile loaded before.
            selected = null;
            for (int i = 0; i < items.Count; i ++)
            {
                Dictionary<string, object> jsonCar = items.GetJSON(i);
                Car car = new Car(CarDefenition.Parce(jsonCar), null);
                car.InitBlankHistory();
                playerCars.Add(car);
                car.Hide();
                car.LoadThumbPicture();
                ownedList[car.prefab.model] = true;
                // If several cars share the saved model id, the last one in the list becomes
                // selected.
                if (car.prefab.model == selectedCarModdel)
                    selected = car;
            }

            //Выставляем машинку при первой инициализации;
            if (selected == null && playerCars.Count > 0)
                selected = playerCars[0];
        }

        /// <summary>
        /// Writes the "cars" section that Load reads: every owned car in list order with its vinyls
        /// (ToJSON's default), plus "sel" only when a car is selected. Without "sel", Load falls
        /// back to the first car.
        /// </summary>
        [DataSaver("cars")]
        public static void Save(StringBuilder stream)
        {
            stream.Append('{');
            //own vehicles:
            stream.Append("\"own_list\":[");
            for (int i = 0; i < playerCars.Count; i ++)
            {
                if (i != 0)
                    stream.Append(',');
                playerCars[i].ToJSON(stream);
            }
            stream.Append(']');

            if(selected != null)
                stream.Append(",\"sel\":").Append(selected.prefab.model);
            
            stream.Append('}');
        }
        /// <summary>
        /// Subscribes the static handlers. The resource and player-state handlers only raise
        /// needCheckUpgrades; the check itself runs in ManagerUpdate.
        /// </summary>
        public static void Init()
        {
            Manager.onResource_CountChanged += ResourcesCheck;  
            PlayerState.onStateChange += PlayerStateChanged;
            LanteTra.Application.onApplicationRestartPreparing += RestartPreparing;
        }

        /// <summary>
        /// Clears the selection, the onCarSelected listeners and the ownership map, and removes
        /// every owned car's scene objects before the application restarts.
        /// </summary>
        private static void RestartPreparing()
        {
            selected = null;
            onCarSelected = null;
            ownedList.Clear();
            foreach (Car car in playerCars)
                if (car != null)
                    car.Remove();
        }


        /// <summary>
        /// Set by the event handlers and cleared by ManagerUpdate, so several resource changes
        /// within one update lead to a single availability check.
        /// </summary>
        static bool needCheckUpgrades;
        /// <summary>
        /// Bit mask from the last check of which upgrades could be bought. Bit i stands for
        /// position i in the prefab's upgrade list, as built by GetAvailableUpgrades.
        /// </summary>
        static ulong lastAvailableUpdate;
        public static void ManagerUpdate()
        {
            if(needCheckUpgrades)
            {
                needCheckUpgrades = false;
                CheckSelectedCarUpgradeAvailable();
            }
        }

        /// <summary>
        /// Only energy and gold changes trigger a recheck; other player-state changes are ignored.
        /// </summary>
        static void PlayerStateChanged(PlayerState.State state, int delta)
        {
            if(state == PlayerState.State.energy || state == PlayerState.State.gold)
            {
                needCheckUpgrades = true;
            }

        }

        /// <summary>
        /// Only gains trigger a recheck; spending or losing resources does not.
        /// </summary>
        static void ResourcesCheck(DB.Events.Resource_CountChanging evnt)
        {
            if (evnt.delta > 0)
                needCheckUpgrades = true;
        }
        /// <summary>
        /// Announces the tuning change to listeners whenever the mask differs from the last one. A
        /// toast appears only when bits were added. Example: last 0b0101 and now 0b0110 give XOR
        /// 0b0011, masked with now to 0b0010, so upgrade 1 is new and named. If bits were only
        /// lost, the result is 0: the event still fires, but lastAvailableUpdate keeps its old
        /// value.
        /// </summary>
        static void CheckSelectedCarUpgradeAvailable()
        {
            if (selected != null)
            {
                ulong avalilableState = selected.GetAvailableUpgrades();

                if (lastAvailableUpdate != avalilableState)
                {
                    Manager.Cars_AvailableTuningChanged(selected, avalilableState);
                    ulong difirence = (lastAvailableUpdate ^ avalilableState) & avalilableState;
                    if (difirence != 0)
                    {
                        lastAvailableUpdate = avalilableState;
                        string name = "???";
                        int count = 0;
                        // Stops at the lowest new bit, so the toast names just one upgrade even if
                        // several became available; count is therefore 0 or 1.
                        for (int i = 0; i < 64; i++)
                            if ((difirence & (1ul << i)) != 0)
                            {
                                UpgradeDesc item = selected.prefab.GetUpgrade(i);
                                name = Localization.GetString("upgrade.name." + item.name);
                                count++;
                                break;
                            }
                        if (count != 0)
                            ToastMessage.Create(Localization.GetFormatetString("toast.car.upgradeAvailable", name), ToastIcon.upgrades);
                    }
                }
            }
        }
        /// <summary>
        /// Resets the baseline without firing an event or showing a toast. SelectCar, ResetUpgrade
        /// and InstallUpgrade call it, so their own changes never produce a toast.
        /// </summary>
        static void UpdateAvailableUpgrades()
        {
            if(selected != null)
                lastAvailableUpdate = selected.GetAvailableUpgrades();
        }
        #endregion



        #region Animator Connect
        CarAnimation _animation;
        /// <summary>
        /// Scripted motion played on this car (CarAnimation); null when none. Setting a new one
        /// detaches the old one first, so wheels are unlocked again.
        /// </summary>
        public CarAnimation animation
        {
            get
            {
                return _animation;
            }
            set
            {
                // Setting the same instance again does nothing, so it is not detached and
                // reattached.
                if (_animation == value)
                    return;

                if (_animation != null && physic != null)
                    _animation.RemoveFromCar();

                _animation = value;

                if (value != null)
                    value.SetCar(this);
            }
        }

        DB.Cars.Animator.Animator _animator;
        /// <summary>
        /// Controller for car model visual animating: opeing friches, rotate wheels and other.
        /// Connection terminated when animator or car cleared
        /// </summary>
        public DB.Cars.Animator.Animator animator
        {
            get
            {
                return _animator;
            }
            set
            {
                // Unlike animation, setting the same animator again detaches it and then
                // reattaches it.
                if (_animator != null)
                    _animator.RemoveFromCar();

                _animator = value;

                if (value != null)
                {
                    value.SetCar(this);
                }

            }
        }

        #endregion

        #region Game progress settings
        /// <summary>
        /// One bit per upgrade index, so at most 64 upgrades; a set bit means installed. ToJSON
        /// saves it as the "upgrades" number.
        /// </summary>
        protected ulong upgradeState;

        const int DRAG_ARRAY_COUNT = 6;
        /// <summary>
        /// The last six drag race times, oldest at index 0 and newest at index 5. OnActovityEnded
        /// shifts in new results.
        /// </summary>
        public  float[] historyDragTime; 
        public float[] historySpeed;


        /// <summary>
        /// Makes sure there are six entries and replaces each -1 with a value between the prefab's
        /// base times, going from slowest to fastest. Example: with range min 10 and max 14,
        /// Lerp(14, 10, i/6) gives 14, 13.33, 12.67, 12, 11.33 and 10.67. historySpeed is created
        /// again, all zeros, on every call.
        /// </summary>
        public void InitBlankHistory()
        {
            if (historyDragTime == null || historyDragTime.Length != DRAG_ARRAY_COUNT)
                historyDragTime = new float[DRAG_ARRAY_COUNT] { -1, -1, -1, -1, -1, -1 };

            Range range = prefab.baseDrag402Time;
            for(int i = 0; i < historyDragTime.Length; i ++)
            {
                if(historyDragTime[i] == -1)
                    historyDragTime[i] = Mathf.Lerp(range.max, range.min, i / (float) historyDragTime.Length);
            }

            historySpeed = new float[DRAG_ARRAY_COUNT];
        }
        /// <summary>
        /// Only drag, expert_drag and breakout races are recorded. The array shifts left, so the
        /// oldest time drops out and the new race time goes into the last slot. A car without
        /// history is skipped.
        /// </summary>
        public void OnActovityEnded(Activity activity, ProgressState progress)
        {
            if (historyDragTime == null)
                return;
            switch(activity.raceDefinition.type)
            {
                case RaceType.drag:
                case RaceType.expert_drag:
                case RaceType.breakout:
                    for (int i = 0; i < DRAG_ARRAY_COUNT - 1; i++)
                        historyDragTime[i] = historyDragTime[i + 1];

                    historyDragTime[DRAG_ARRAY_COUNT - 1] = progress.raceTime;

                    break;
            }
        }
        //Upgrades
        public bool GetUpgradeState(int index)
        {
            // Tests bit index. C# masks ulong shift counts to 6 bits, so an index of 64 or more
            // wraps around, for example 64 acts as 0.
            return (upgradeState & (1ul << index)) == 0 ? false : true;
        }
        /// <summary>
        /// An upgrade is unlocked when any of its links is installed or is 0; a link of 0 counts as
        /// always met. An upgrade with no links is never unlocked. This does not check whether the
        /// upgrade is already installed or affordable, which GetAvailableUpgrades also does.
        /// </summary>
        public bool CheckUpgradeAvailable(int index)
        {
            UpgradeDesc upgrade = prefab.GetUpgrade(index);
            if (!upgrade.initialiazed)
                return false;


            for(int i = 0; i < upgrade.links.Length; i ++)
                if (GetUpgradeState(upgrade.links[i]) || upgrade.links[i] == 0)
                     return true;

            return false;
        }

        /// <summary>
        /// Sets bit i (the position in the list) for each upgrade that is initialised, not
        /// installed (checked by desc.id), unlocked through a link, and affordable through
        /// Resource.CheckResourcesWithCraft. Example: if entry 2 has links [0] and its resources
        /// are covered, bit 2 is set unless upgrade desc.id is already installed.
        /// </summary>
        public ulong GetAvailableUpgrades()
        {
            ulong result = 0;
            UpgradeDesc[] upgrades = prefab.GetUpgradesList();
            for(int j = upgrades.Length, i = 0; i < j; i++)
            {
                UpgradeDesc desc = upgrades[i];
                if (!desc.initialiazed)
                    continue;

                if(GetUpgradeState(desc.id))
                    continue;

                bool linkActive = false;
                foreach(int id in desc.links)
                {
                    if(GetUpgradeState(id) || id == 0)
                    {
                        linkActive = true;
                        break;
                    }

                }
                if (!linkActive)
                    continue;

                if (!Resource.CheckResourcesWithCraft(desc.resource_0, desc.resource_1, desc.resource_2, desc.resource_3))
                    continue;

                result |= (1ul << i);
            }
            return result;
        }
        /// <summary>
        /// Only clears the bit; unlike InstallUpgrade it does not raise ParamsChanged or fire an
        /// event.
        /// </summary>
        public void ResetUpgrade(int index)
        {
            upgradeState &= ~(1ul << index);
            if (this == selected)
                UpdateAvailableUpgrades();
        }
        /// <summary>
        /// index is used both as the bit and as the position in the upgrade list. After the bit is
        /// set, upgrades whose affectMask is not none raise ParamsChanged, which among other things
        /// rebuilds the wheel and wheelie-bar visuals through CarParamsChangedByUpgrade.
        /// </summary>
        public void InstallUpgrade(int index)
        {
            upgradeState |= (1ul << index);
            UpgradeDesc upgradeDesc = prefab.GetUpgradesList()[index];

            if (upgradeDesc.affectMask != ParamsChangedMask.none)
                ParamsChanged(upgradeDesc.affectMask);

            if (this == selected)
                UpdateAvailableUpgrades();

            Manager.Cars_UpgradeInstalled(selected, upgradeDesc);
        }
        /// <summary>
        /// Computes display scores, optionally with one extra upgrade as a preview. When
        /// withUpgrade is not installed, its bit is set while the prefab-derived values (grip,
        /// curve, cutoff, mass, nitro, shift timing) are read, and the old state is restored right
        /// after. 0 means no preview.
        /// </summary>
        public CarScores GetCarScores(int withUpgrade = 0)
        {
            CarScores carScore;
            carScore = new CarScores();
            bool needReseUpdateAfter = false;
            if (withUpgrade != 0) needReseUpdateAfter = !GetUpgradeState(withUpgrade);
            ulong oldUpgradeState = upgradeState;
            if (needReseUpdateAfter)
                upgradeState |= (1ul << withUpgrade);

            float wheelsGrip = this.wheelsGrip;
            switch (driveType)
            {
                // Full drive gets ×1.2 grip, front drive ×0.8, and other drive types are left
                // unchanged; the grip score below uses this adjusted value.
                case DriveType.full: wheelsGrip *= 1.2f; break;
                case DriveType.front: wheelsGrip *= 0.8f; break;
            }

            AnimationCurve engineTorqueCurve = GetEngineCurve();
            float cuttOffAnglar = engineCutoffRatios;

            // Example: an adjusted grip of 1.2 gives 1200 - 500 + 0.5 = 700.5, which truncates to
            // a score of 700.
            int grip = (int)(wheelsGrip * 1000f - 500f + 0.5f);

            float mass = bodyMass;

            //Power calculation
            DriveNitrous nitroParams = driveNitrous;
            TransmissionTiming transminnionTime = transmissionTiming;

            if (needReseUpdateAfter)
                upgradeState = oldUpgradeState;

            float power = 1f;
            float maxAngularVelocity = 0f;
            float maxTorque = 0f;
            double totalTorkue = 0;

            // Nitro counts at half its torque for both the peak and the sum below.
            nitroParams.torque *= 0.5f;

            // Samples 200 points of the normalized torque curve. At step i the angular speed is
            // i/200 × cutoff (rad/s) and (torque + nitro) × speed is a power. maxAngularVelocity
            // keeps the largest such product, maxTorque the largest base torque, and totalTorkue
            // the sum of the base torques.
            for(int i = 0; i < 200; i ++)
            {
                float currentAngular = i / 200f * power * cuttOffAnglar;
                float baseTorque = engineTorqueCurve.Evaluate(i / 200f);
                float axisTourk = (baseTorque + nitroParams.torque) * currentAngular;
                totalTorkue += baseTorque;

                if (axisTourk > maxAngularVelocity) maxAngularVelocity = axisTourk;
                if (baseTorque > maxTorque) maxTorque = baseTorque;
            }
            // Adds torque × time × 200, so after the division by 200 in the acceleration score,
            // nitro adds torque × time to the average torque.
            if(nitroParams.enabled)
            {
                totalTorkue += nitroParams.torque * nitroParams.time * 200f;
            }

            // Example: a peak product of 200000 gives 200000 × 0.0019 + 0.5 = 380.5, so the power
            // score is 380.
            carScore.power = (int)(maxAngularVelocity * 0.0019f + 0.5f);

            // Roughly a cube root of 1.7 × peak / 0.384, then ×3.6 (m/s to km/h). For a peak of
            // 200000: 885417^0.33 ≈ 91.7, so the speed is about 330.
            float movingSpeed = Mathf.Pow((1.7f * maxAngularVelocity) / 0.384f, 0.33f);

            carScore.speed = (int)(movingSpeed*3.6f); 
            // Average base torque scaled by 1000/mass. Example: an average of 300 at 1200 kg gives
            // 300 × 0.833 = 250.
            carScore.acceleration = (int)(totalTorkue/200d * (1000f/mass));
            carScore.grip = grip;

            // Mean shift time in milliseconds. Example: min 0.2 s and max 0.3 s give (0.5) × 500 =
            // 250.
            carScore.transmissionTime = (int)((transminnionTime.min + transminnionTime.max) * 500);

            // The rating starts from the unrounded power score and is scaled by 1200/mass, by the
            // square root of grip, and by (0.45 / mean shift time)^0.3. A 1200 kg car with grip 1
            // and a 0.45 s mean shift keeps the power score as its rating.
            float levelBalans = (maxAngularVelocity * 0.0019f + 0.5f);
            levelBalans *= (1200 / mass);
            levelBalans *= Mathf.Pow(wheelsGrip, 0.5f);
            levelBalans *= Mathf.Pow(0.45f / (((transminnionTime.min + transminnionTime.max) * 0.5f)), 0.3f);

            carScore.rating = (int)(levelBalans);

            return carScore;
        }
        #endregion
        #region CarConfig
        AnimationCurve engineTorqueCurve;

        /// <summary>
        /// Hands the cached curve to the prefab so it can be reused, and stores whatever comes
        /// back.
        /// </summary>
        public AnimationCurve GetEngineCurve()
        {
            engineTorqueCurve = prefab.GetEngineCurve(engineTorqueCurve, this);
            return engineTorqueCurve;
        }
        /// <summary>
        /// The cutoff RPM converted to radians per second through CONVERTER.RPM2RAD_PER_SEC, which
        /// is the unit that GetCarScores multiplies torque by.
        /// </summary>
        public float engineCutoffRatios
        {
            get
            {
                return prefab.GetDriveCutoff(this) * CONVERTER.RPM2RAD_PER_SEC;
            }
        }
        public float engineCutoffRPM
        {
            get
            {
                return prefab.GetDriveCutoff(this);
            }
        }
        public Vector2 animtionTorques
        {
            get
            {
                return prefab.GerAnimationTorque(this);
            }
        }
        public TransmissionParams transmissionParams
        {
            get
            {
                return prefab.GetTransmissionParams(this);
            }
        }
        public TransmissionTiming transmissionTiming
        {
            get
            {
                return prefab.GetTransmissionTiming(this);
            }
        }
        public DriveRatios driveRatios
        {
            get
            {
                return prefab.GetDriveRatios(this);
            }
        }
        public DriveNitrous driveNitrous
        {
            get
            {
                return prefab.GetDriveNitrous(this);
            }
        }
        public DriveType driveType
        {
            get
            {
                return prefab.GetDriveType(this);
            }
        }
        public float bodyMass
        {
            get
            {
                return prefab.GetBodyMass(this);
            }
        }
        /// <summary>
        /// The prefab stores (forward, height) as a Vector2; it becomes (0, height, forward) in
        /// local space.
        /// </summary>
        public Vector3 bodyMassCenter
        {
            get
            {
                Vector2 vect = prefab.GetBodyMassCenter(this);
                return new Vector3(0f, vect.y, vect.x);
            }
        }
        public bool wheelieBarAvailable
        {
            get
            {
                return prefab.GetWheelieBarAvailable(this);
            }
        }
        public WheelieBarData wheelieBarData
        {
            get
            {
                return prefab.GetWheelieBarData(this);
            }
        }

        public CockpitCameraParams cockpitCameraPosition
        {
            get
            {
                return prefab.cockpitCameraPosition;
            }
        }
        public CockpitHandsParams cockpitHandsParams
        {
            get
            {
                return prefab.cockpitHandsParams;
            }
        }
        public BlowoffParams blowoffParams
        {
            get
            {
                return prefab.GetBlowoffParams(this);
            }
        }
        public WheelParams backWheel
        {
            get
            {
                return prefab.GetBackWheel(this);
            }
        }
        public WheelParams frontWheel
        {
            get
            {
                return prefab.GetFrontWheel(this);
            }

        }
        public float wheelsGrip
        {
            get
            {
                return prefab.GetWheelsGrip(this);
            }
        }

        public HeatingParams wheelHeatingParams
        {
            get
            {
                return prefab.GetWheelsHeating(this);
            }
        }

        public event Action<ParamsChangedMask> onParamsChanged;
        /// <summary>
        /// Besides outside subscribers, InitVisualData subscribes CarParamsChangedByUpgrade, so
        /// visuals follow upgrade changes.
        /// </summary>
        public void ParamsChanged(ParamsChangedMask mask)
        {
            if (onParamsChanged != null)
                onParamsChanged(mask);
        }


        public AxisParam backAxis
        {
            get
            {
                return prefab.GetBackAxis(this);
            }
        }


        public AxisParam forwardAxis
        {
            get
            {
                return prefab.GetForwardAxis(this);
            }
        }

        /// <summary>
        /// For configurable suspension, the saved back length is clamped to [fixedHeightMin,
        /// fixedHeightMax], and the clamped value is written back into the current settings.
        /// Stiffness, stroke and damping are set to the middle of their ranges. Example: with range
        /// 0.2–0.4 and a saved 0.5, both the setting and fixedHeight become 0.4. Reading this
        /// property can therefore change the stored settings.
        /// </summary>
        public SuspensionParams backSuspension
        {
            get
            {
                SuspensionParams param = prefab.GetBackSuspension(this);
                if (param.configurable)
                {
                    SuspensionSettings susp = currentSettings.suspension;
                    if (susp.lengthBack < param.fixedHeightMin)
                    {
                        susp.lengthBack = param.fixedHeightMin;
                        currentSettings.suspension = susp;
                    }
                    if (susp.lengthBack > param.fixedHeightMax)
                    {
                        susp.lengthBack = param.fixedHeightMax;
                        currentSettings.suspension = susp;
                    }
                    param.fixedHeight = susp.lengthBack;
                    param.stiffness = (param.stiffnessMin + param.stiffnessMax) * 0.5f;
                    param.stroke = (param.strokeMin + param.strokeMax) * 0.5f;
                    param.damping = (param.dampingMin + param.dampingMax) * 0.5f;
                }
                return param;
            }
        }
        /// <summary>
        /// The same clamping and midpoints as backSuspension, applied to lengthFrwd and the front
        /// suspension parameters.
        /// </summary>
        public SuspensionParams forwardSuspension
        {
            get
            {
                SuspensionParams param = prefab.GetForwardSuspension(this);
                if (param.configurable)
                {
                    SuspensionSettings susp = currentSettings.suspension;
                    if (susp.lengthFrwd < param.fixedHeightMin)
                    {
                        susp.lengthFrwd = param.fixedHeightMin;
                        currentSettings.suspension = susp;
                    }
                    if (susp.lengthFrwd > param.fixedHeightMax)
                    {
                        susp.lengthFrwd = param.fixedHeightMax;
                        currentSettings.suspension = susp;
                    }
                    param.fixedHeight = susp.lengthFrwd;
                    param.stiffness = (param.stiffnessMin + param.stiffnessMax) * 0.5f;
                    param.stroke = (param.strokeMin + param.strokeMax) * 0.5f;
                    param.damping = (param.dampingMin + param.dampingMax) * 0.5f;
                }
                return param;
            }
        }



        #endregion

        #region Same work
        /// <summary>
        /// The edit copy, non-null only between Setting_StartEdit and Settings_Applay or
        /// Settings_Reset; every Settings_ change method throws while it is null.
        /// </summary>
        CarSettings _tmpSettings;
        /// <summary>
        /// Holds at least one entry after InitConfiguration; currentSettingsPrefab indexes into it.
        /// </summary>
        List<CarSettings> settingsVariants;
        public CarSettings currentSettings
        {
            // Always the stored variant, never the edit copy, so changes being previewed do not
            // show up here until they are applied.
            get { return settingsVariants[currentSettingsPrefab]; }
        }

        /// <summary>
        /// False when no edit is open; otherwise it compares the edit copy with the stored variant
        /// using Equals.
        /// </summary>
        public bool settingsChanged
        {
            get
            {
                if (_tmpSettings == null)
                    return false;
                return !_tmpSettings.Equals(currentSettings);
            }
        }

        int currentSettingsPrefab;

        public event Action<CarSettings, SettingsChangedMask> onSettingsSwitched;
        /// <summary>
        /// Starts editing on a clone of the current variant. Calling it again drops any earlier
        /// edit copy without warning.
        /// </summary>
        public CarSettings Setting_StartEdit()
        {
            if(settingsVariants == null)
                throw new Exception("this.settingsVariants is null");

            _tmpSettings = settingsVariants[currentSettingsPrefab].Clone();
            return _tmpSettings;
        }
        /// <summary>
        /// Copies the edit into the stored object in place, so anyone holding that object sees the
        /// new values, ends editing and reports a full change.
        /// </summary>
        public void Settings_Applay()
        {
            if (_tmpSettings == null)
                throw new Exception("Edit mode disabled");

            settingsVariants[currentSettingsPrefab].CopyFrom(_tmpSettings);
            _tmpSettings = null;

            if (onSettingsSwitched != null) 
                onSettingsSwitched(settingsVariants[currentSettingsPrefab], SettingsChangedMask.everythings);
        }
        /// <summary>
        /// Resets the edit copy to the stored values but stays in edit mode, so further changes can
        /// follow.
        /// </summary>
        public void Settings_Revert()
        {
            if (_tmpSettings == null)
                throw new Exception("Edit mode disabled");

            _tmpSettings.CopyFrom(settingsVariants[currentSettingsPrefab]);

            if (onSettingsSwitched != null) 
                onSettingsSwitched(_tmpSettings, SettingsChangedMask.everythings);
        }
        /// <summary>
        /// Ends editing without copying anything and tells listeners to show the stored variant
        /// again.
        /// </summary>
        public void Settings_Reset()
        {
            if (_tmpSettings == null)
                throw new Exception("Edit mode disabled");

            _tmpSettings = null;
            if (onSettingsSwitched != null) 
                onSettingsSwitched(settingsVariants[currentSettingsPrefab], SettingsChangedMask.everythings);
        }

        /// <summary>
        /// Changes only the edit copy. Listeners get the copy with the tire mask so they can
        /// preview the change before it is applied.
        /// </summary>
        public void Settings_ChangeTirePressure(TirePressureSettings newSettings)
        {
            if (_tmpSettings == null)
                throw new Exception("Edit mode disabled");

            _tmpSettings.pressure = newSettings;
            if (onSettingsSwitched != null)
                onSettingsSwitched(_tmpSettings, SettingsChangedMask.tire);
        }

        public void Settings_ChangeNitroSettings(NitroSettings newSettings)
        {
            if (_tmpSettings == null)
                throw new Exception("Edit mode disabled");

            _tmpSettings.nitro = newSettings;
            if (onSettingsSwitched != null)
                onSettingsSwitched(_tmpSettings, SettingsChangedMask.nitro);
        }

        public void Settings_ChangeGearbox(GearboxSettings newSettings)
        {
            if (_tmpSettings == null)
                throw new Exception("Edit mode disabled");

            _tmpSettings.gearbox = newSettings;
            if (onSettingsSwitched != null)
                onSettingsSwitched(_tmpSettings, SettingsChangedMask.gearbox);
        }


        public void SetActiveConfigSlot(int index)
        {
            currentSettingsPrefab = index;
            throw new Exception("asasd");
        }

        public void SetActiveConfigSlotByRace(Race.Race race)
        {
            Debug.Log("Подсройка под гонку " + race.activity.raceDefinition.type);
        }




        /// <summary>
        /// A null or empty array gives a single CarSettings.byDefault entry. Otherwise the list
        /// holds the array's entries, and the first one becomes current.
        /// </summary>
        void InitConfiguration(CarSettings[] settings)
        {
            if (settings == null || settings.Length < 1)
            {
                settingsVariants = new List<CarSettings>(3);
                settingsVariants.Add(CarSettings.byDefault);
            }
            else
            {
                settingsVariants = new List<CarSettings>(settings);
            }
            currentSettingsPrefab = 0;
        }




        //LAGACY
        CarSettings[] _LAGACY_settingsVariatns;
        int _LAGACY_currentSettingsIndex;
        CarSettings _LAGACY_tempSettings;
        bool _LAGACY__settingsEditPeocess;




        public bool _LAGACY_settigsEditing { get { return _LAGACY__settingsEditPeocess; } }
        /// <summary>
        /// While editing, this is the temporary copy; otherwise it is the stored variant at the
        /// current index.
        /// </summary>
        public CarSettings _LAGACY_currentSettings
        {
            get
            {
                return _LAGACY__settingsEditPeocess ? 
                    _LAGACY_tempSettings : _LAGACY_settingsVariatns[_LAGACY_currentSettingsIndex];
            }
        }
        /// <summary>
        /// Switching slots during an edit replaces the temporary copy with a clone of the new slot,
        /// so unapplied changes are lost. Switching to the current slot does nothing.
        /// </summary>
        public void _LAGACY_SwichSettings(int variant)
        {
            if (_LAGACY_currentSettingsIndex == variant)
                return;        
    
            _LAGACY_currentSettingsIndex = variant;
            if(_LAGACY__settingsEditPeocess)
            {
                _LAGACY_tempSettings = _LAGACY_settingsVariatns[_LAGACY_currentSettingsIndex].Clone();
            }
            if (_LAGACY_onSettingsSwitched != null) 
                _LAGACY_onSettingsSwitched(_LAGACY_currentSettings, SettingsChangedMask.everythings);
        }

        public event Action<CarSettings, SettingsChangedMask> _LAGACY_onSettingsSwitched;

        /// <summary>
        /// Does nothing if an edit is already open, so the existing temporary copy is kept.
        /// </summary>
        public void _LAGACY_SettingsEditStart()
        {
            if (_LAGACY__settingsEditPeocess)
                return;
            _LAGACY__settingsEditPeocess = true;
            _LAGACY_tempSettings = _LAGACY_settingsVariatns[_LAGACY_currentSettingsIndex].Clone();
        }
        public void _LAGACY_SettingsEditCansel()
        {
            _LAGACY__settingsEditPeocess = false;
            _LAGACY_tempSettings = null;
            if (_LAGACY_onSettingsSwitched != null) _LAGACY_onSettingsSwitched(_LAGACY_currentSettings, SettingsChangedMask.everythings);
        }
        public void _LAGACY_SettingsEditPrewiew(SettingsChangedMask mask)
        {
            if (!_LAGACY__settingsEditPeocess)
                return;
            if (_LAGACY_onSettingsSwitched != null) 
                _LAGACY_onSettingsSwitched(_LAGACY_tempSettings, mask);
        }
        /// <summary>
        /// Puts the temporary object itself into the array (not a copy) and saves the whole
        /// profile.
        /// </summary>
        public void _LAGACY_SettingsEditApplay()
        {
            _LAGACY_settingsVariatns[_LAGACY_currentSettingsIndex] = _LAGACY_tempSettings;
            _LAGACY_tempSettings = null;
            _LAGACY__settingsEditPeocess = false;
            DB.Progress.GameProgress.Save();
        }
        #endregion

        #region Geometry & visual
        /// <summary>
        /// Fired once by ModelAsembled and then cleared, so each handler runs only once, for this
        /// load.
        /// </summary>
        public event Action<Car> onModelFullLoad;

        /// <summary>
        /// Show and Hide also keep vidible in step, which RenderThumb and CarParamsChangedByUpgrade
        /// read.
        /// </summary>
        public void Show()
        {
            massCenter.SetActive(true);
            vidible = true;
        }

        public void Hide()
        {
            massCenter.SetActive(false);
            vidible = false;
        }

        #region visual work

        /// <summary>
        /// Creates the eight styling slots and four wheel visuals, still without meshes. Entries 0
        /// and 1 use the first wheel model, back wheel params and the first wheel paint; entries 2
        /// and 3 use the second model, front params and the second wheel paint.
        /// styling.currentStyling needs at least eight entries.
        /// </summary>
        void InitVisualData(CarStyling styling)
        {
            stylingSlots = new StylingSlot[8];
            suspension = new SuspensionVisual[4];

            //Aero
            aerography = styling.aerography;

            //Paint sample. Get sample from paint library and do a clone
            _paint_Body = Paint.GetSample(styling.paintBody).Clone();
            _paint_Wheels = Paint.GetSample(styling.paintWheels).Clone().PrepareToWheels();
            _paint_Wheels_2 = Paint.GetSample(styling.paintWheels2).Clone().PrepareToWheels();
            _paint_Glass = Paint.GetSample(/*glass*/ 1000).Clone();

            _wheel_model = styling.wheelModel;
            _wheel_model2 = styling.wheelModel2;

            // -1 means no wheel preview; wheel_model and RolebackWheel test for it.
            _wheel_model_tmp = -1;
            _wheel_model2_tmp = -1;

            // A stored vinyl is shown right away through the body paint, before the model is
            // loaded.
            if(aerography != null)
                SetAerographyTexture(aerography.texture);

            // The body object and every styling part share the same body and glass paint
            // instances, so changing a paint affects them all.
            modelBody = new BodyObject(this, _paint_Body);
            modelBody.glass = _paint_Glass;

            for (int i = 0; i < 8; i ++)
            {
                StylingSlot newStylingElement = new StylingSlot(this, (StylingSlots)i, _paint_Body, 1 << i);
                newStylingElement.part.glass = _paint_Glass;
                newStylingElement.variant = styling.currentStyling[i];

                stylingSlots[i] = newStylingElement;
            }

            WheelParams backWheel = this.backWheel;
            WheelParams frontWheel = this.frontWheel;
            suspension[0] = new SuspensionVisual(this, /*property: */_wheel_model, false, backWheel, _paint_Wheels, 1 << 10);
            suspension[1] = new SuspensionVisual(this, /*property: */_wheel_model, true, backWheel, _paint_Wheels, 1 << 11);
            suspension[2] = new SuspensionVisual(this, /*property: */_wheel_model2, false, frontWheel, _paint_Wheels_2, 1 << 12);
            suspension[3] = new SuspensionVisual(this, /*property: */_wheel_model2, true, frontWheel, _paint_Wheels_2, 1 << 13);

            // Created only when the prefab offers a wheelie bar for the current upgrades.
            // CarParamsChangedByUpgrade creates it later if an upgrade unlocks one.
            if (wheelieBarAvailable)
                wheelieBarModel = new WheelieBarVisual(this, _paint_Body);

            onParamsChanged += CarParamsChangedByUpgrade;
        }

        /// <summary>
        /// A wheels change passes the new back and front wheel params to the four wheel visuals. An
        /// "other" change creates a newly available wheelie bar; its model is loaded at once only
        /// when the car is visible.
        /// </summary>
        private void CarParamsChangedByUpgrade(ParamsChangedMask mask)
        {
            if((mask & ParamsChangedMask.wheels) != 0)
            {
                Debug.Log("Это смена колёс!!");
                WheelParams backWheel = this.backWheel;
                WheelParams frontWheel = this.frontWheel;
                suspension[0].ChangeParams(backWheel);
                suspension[1].ChangeParams(backWheel);
                suspension[2].ChangeParams(frontWheel);
                suspension[3].ChangeParams(frontWheel);
            }

            if((mask & ParamsChangedMask.other) != 0)
            {
                Debug.Log("Что-то ещё");

                if (wheelieBarAvailable)
                {
                    Debug.Log("Вилака доступна");
                    if (wheelieBarModel == null)
                    {
                        wheelieBarModel = new WheelieBarVisual(this, paint_Body);
                        if (vidible)
                            wheelieBarModel.LoadModel();
                    }
                }
              
            }
        }

        /// <summary>
        /// SubpartLoaded ORs reported masks in here until the model is fully loaded, after which
        /// reports are ignored.
        /// </summary>
        int subpartLoadingState;
        bool modelFullLoaded;
        bool needLoadCockpit;
        bool needCombineMesh;
        public void SubpartLoaded(int mask)
        {
            if (modelFullLoaded)
                return;

            subpartLoadingState |= mask;
        }

        public enum LoadingType
        {
            /// <summary>
            /// Грузится всё целиком при любой загрузке одной части целиком. 
            /// </summary>
            oneMoment,
            /// <summary>
            /// Грузится последовательно.
            /// </summary>
            seqeuntal
        }

        /// <summary>
        /// Starts loading the model once; later calls, and calls after Remove, do nothing. The
        /// options are stored for ModelAsembled, the paints are prepared, and the bundle request
        /// goes out. The flow continues in ModelBundleReady, then InitStylingModels, then
        /// ModelAsembled.
        /// </summary>
        public void InitModel(bool needCombineMesh = false, bool needLoadCockpit = false, LoadingType modelLoadingType = LoadingType.oneMoment)
        {
            if (modelInited)
                return;

            if(removed)
                return;

            modelInited = true;
            PrepareSharedMaterials();

            this.needLoadCockpit = needLoadCockpit;
            this.needCombineMesh = needCombineMesh;
            
            _paint_Body.Prepare();
            _paint_Wheels.Prepare();
            _paint_Wheels_2.Prepare();
            _paint_Glass.Prepare();

            this.modelLoadingType = modelLoadingType;

            LoadSharedAsset();
            if(aerography != null)
                aerography.ComplitedBuild();
        }
        LoadingType modelLoadingType;
        bool switchedToCoocpit;


        LanteTra.BundleDescriptor _bundle;
        public BundleDescriptor modelBundle
        {
            get { return _bundle; }
        }

        void LoadSharedAsset()
        {
            if (removed)
                return;

            string assetPath = prefab.assetPath;
            // The bundle path is "cars/" + assetPath and its key is assetPath, which Remove uses
            // to unload it. The last argument is true for sequential loading.
            BundleManager.LoadBundle("cars/" + assetPath, assetPath, ModelBundleReady, modelLoadingType == LoadingType.seqeuntal);

        }
        /// <summary>
        /// If the car was removed while the load was pending, the bundle is unloaded immediately.
        /// Otherwise the body is loaded first and an old "shadow" child with a Projector is
        /// destroyed and reported as a warning. Styling parts follow at once, or before the next
        /// update when loading is sequential.
        /// </summary>
        void ModelBundleReady(LanteTra.BundleDescriptor bundle)
        {
            if (removed)
            {
                BundleManager.UnloadBundle(bundle);
                return;
            }

            _bundle = bundle;

            modelBody.LoadAsset("body");
            Transform shadow = modelBody.gameObject.transform.Find("shadow");
            if (shadow != null)
            {
                Projector proj = shadow.GetComponent<Projector>();

                if (proj != null)
                {
                    UnityEngine.Object.Destroy(shadow.gameObject);
                    LanteTra.Develop.DevTools.Report("legacy shadow detected on car #" + prefab.model, string.Empty,
                        LanteTra.Develop.ReportLevel.warning);
                }
            }

            switch(modelLoadingType)
            {
                case LoadingType.oneMoment:
                    {
                        InitStylingModels();
                        break;
                    }
                case LoadingType.seqeuntal:
                    {
                        LanteTra.Application.ExecuteBeforeUpdate(InitStylingModels);
                        break;
                    }
            }

        }
        /// <summary>
        /// All-at-once loading loads every styling slot, wheel and the wheelie bar in one call and
        /// then assembles the car. Sequential loading queues each of them with a 0.010 entry in an
        /// ActionSequence, with ModelAsembled added last so it runs after every part.
        /// </summary>
        void InitStylingModels()
        {
            if (_removed)
                return;

            switch (modelLoadingType)
            {
                case LoadingType.oneMoment:
                    {
                        for (int i = 0; i < stylingSlots.Length; i++)
                        {
                            StylingSlot stylinSlot = stylingSlots[i];
                            stylinSlot.LoadModel();
                        }


                        for (int i = 0; i < suspension.Length; i++)
                            suspension[i].LoadModel();

                        if (wheelieBarModel != null)
                            wheelieBarModel.LoadModel();

                        ModelAsembled();

                        break;
                    }
                case LoadingType.seqeuntal:
                    {
                        ActionSequence sequence = new ActionSequence(30, true);
                        for (int i = 0; i < stylingSlots.Length; i++)
                        {
                            StylingSlot stylinSlot = stylingSlots[i];
                            sequence.Add(0.010f, stylinSlot.LoadModel);
                        }

                        for (int i = 0; i < suspension.Length; i++)
                        {
                            SuspensionVisual s = suspension[i];
                            sequence.Add(0.010f, s.LoadModel);
                        }

                        if (wheelieBarModel != null)
                            sequence.Add(0.010f, wheelieBarModel.LoadModel);

                        sequence.Add(0.01f, ModelAsembled);
                        break;
                    }
            }
        }

        /// <summary>
        /// Bakes meshes and builds the cockpit if InitModel asked for them. If SwitchToCockpit or
        /// SwitchToBody was called before loading finished, switchedToCoocpit decides which view is
        /// shown now. Then the model is marked fully loaded and onModelFullLoad fires once and is
        /// cleared.
        /// </summary>
        void ModelAsembled()
        {
            if(needCombineMesh)
                BakePartsMesh();

            if(needLoadCockpit)
            {
                modelCockpit = new BodyObject(this, _paint_Body);
                modelCockpit.LoadAsset("cockpit");
                cockpitHands = new CockpitHands();
                cockpitHands.InitModels().SetCar(this);
                //Загружаем на сцену
                this.cockpitController = CockpitController.CreateCockpit(this);
                
                cockpitController.SetCar(modelCockpit, physic);

                if (switchedToCoocpit)
                    SwitchToCockpit();
                else
                    SwitchToBody();
            }

            modelFullLoaded = true;
            if (onModelFullLoad != null)
                onModelFullLoad(this);
            onModelFullLoad = null;
        }

        public BodyObject modelBody;
        public BodyObject modelCockpit;
        CockpitHands cockpitHands;
        CockpitController cockpitController;

        GameObject pilotGO;
        /// <summary>
        /// The first call loads "models/pilot" from Resources, instantiates it under the parts
        /// holder at the prefab's pilot position and puts its root on layer 14. Later calls only
        /// reactivate it.
        /// </summary>
        public void ShowPilot()
        {
            if(pilotGO == null)
            {
                pilotGO = (UnityEngine.Resources.Load("models/pilot") as GameObject);
                pilotGO = UnityEngine.Object.Instantiate(pilotGO) as GameObject;
                Transform pilot = pilotGO.transform;
                pilot.parent = partsHolderTransform;
                pilotGO.layer = 14;

                PilotParamsParams pilotParams = prefab.pilotParams;
                pilot.localPosition = pilotParams.position;
            }
            else
            {
                pilotGO.SetActive(true);
            }
        }

        public void HidePilot()
        {
            if(pilotGO != null)
            {
                pilotGO.SetActive(false);
            }
        }

        /// <summary>
        /// Hides the body, every styling part except the body slot, and the wheels, then shows the
        /// cockpit and hands if they exist. The body slot stays visible, which is why BakePartsMesh
        /// leaves it out when a cockpit is loaded.
        /// </summary>
        public void SwitchToCockpit()
        {
            Debug.Log("Switch to cocpit");

            switchedToCoocpit = true;

            if(backedBody != null)
                backedBody.SetActive(false);

            //Visibility
            this.modelBody.Hide();
            for (int i = 0; i < stylingSlots.Length; i++)
                if(i != (int)StylingSlots.body)
                    stylingSlots[i].part.Hide();

            for (int i = 0; i < suspension.Length; i++)
                suspension[i].Hide();

            if (modelCockpit != null)
            {
                modelCockpit.Show();
            }

            if (cockpitHands != null)
            {
                cockpitHands.Show();
            }

            //Effects
            if (effectSystem != null)
                effectSystem.SwitchToCockpit();
            HidePilot();
        }

        /// <summary>
        /// Does the reverse of SwitchToCockpit and shows the pilot again.
        /// </summary>
        public void SwitchToBody()
        {
            switchedToCoocpit = false;

            if (backedBody != null)
                backedBody.SetActive(true);

            //Visibility
            this.modelBody.Show();
            for (int i = 0; i < stylingSlots.Length; i++)
                if (i != (int)StylingSlots.body)
                    stylingSlots[i].part.Show();

            for (int i = 0; i < suspension.Length; i++)
                suspension[i].Show();
            
            if (modelCockpit != null)
            {
                modelCockpit.Hide();
            }

            if (cockpitHands != null)
            {
                cockpitHands.Hide();
            }

            //Effects
            if (effectSystem != null)
                effectSystem.SwitchToCarBody();

            ShowPilot();
        }

        CarBackeMeshCollection backedCollection;
        /// <summary>
        /// Merges the body and styling parts into one backedBody under the parts holder. When a
        /// cockpit is loaded, the body slot is left out so it can stay visible on its own in
        /// cockpit view. Each baked renderer blends light probes at lightProbeAnchor.
        /// </summary>
        public void BakePartsMesh()
        {
            backedCollection = new CarBackeMeshCollection();
            modelBody.AddToBackeCollection(backedCollection);
            for (int i = 0; i < stylingSlots.Length; i++)
            {
                if (needLoadCockpit && i == (int)StylingSlots.body)
                    continue;

                stylingSlots[i].part.AddToBackeCollection(backedCollection);
            }
            backedBody = new GameObject("backedBody");
            backedBody.layer = 14;
            Transform backed = backedBody.transform;
            backed.parent = partsHolderTransform;
            backed.localPosition = Vector3.zero;
            backed.localRotation = Quaternion.identity;
            backed.localScale = Vector3.one;

            backedCollection.Bake(backed, go => 
            {
                var meshRender = go.GetComponent<MeshRenderer>();
                meshRender.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.BlendProbes;
                meshRender.probeAnchor = lightProbeAnchor;
            });
        }
        /// <summary>
        /// Reparents a part under the parts holder and resets its local position, rotation and
        /// scale, so the part's own pivot lines up with the mass-center-shifted body.
        /// </summary>
        public void AppendPart(GameObject part)
        {
            Transform moving = part.transform;
            moving.parent = partsHolderTransform;
            moving.localPosition = Vector3.zero;
            moving.localRotation = Quaternion.identity;
            moving.localScale = Vector3.one;
        }
        #endregion

        //Sync suspension model
        public void SincSuspensionModel(Suspension[] suspenson)
        {
            if (suspension == null)
                return;

            for(int i = 0; i < suspension.Length; i ++)
            {
                SuspensionVisual curentModel = suspension[i];
                Suspension suspentionfisics = suspenson[i];

                curentModel.holderTransform.localPosition = suspentionfisics.basePoint + Vector3.down * (suspentionfisics.suspMiminalHeihgt + suspentionfisics.suspCurrentStroke);
                curentModel.holderTransform.localRotation = suspentionfisics.steerRotation;
                curentModel.holderTransform.localScale = Vector3.one;
             
                curentModel.SetPhysData(suspentionfisics.angle, suspentionfisics.angularVelocity, suspentionfisics.whlPenetration);
            }
        }




        #region Paint and colors methods
        Paint _paint_Body;
        Paint _paint_Body_Temp;
        Paint _paint_Wheels;
        Paint _paint_Wheels_2;
        Paint _paint_Wheels_Temp;
        Paint _paint_Wheels2_Temp;
        Paint _paint_Glass;

        /// <summary>
        /// The new paint takes over from the old one through Replace before the old one is released
        /// and removed. It is then prepared and given to every styling part.
        /// </summary>
        public Paint paint_Body
        {
            get { return _paint_Body; }
            set
            {
                value.Replace(_paint_Body);
                _paint_Body.ReleaseResource();
                _paint_Body.Remove();
                _paint_Body = value;
                value.Prepare();
                for (int i = 0; i < stylingSlots.Length; i ++)
                {
                    stylingSlots[i].part.paint = value;
                }
            }
        }

        /// <summary>
        /// Previews a body paint without committing it. Replace copies from the previous preview,
        /// or from the applied paint if there is none, and a previous preview is released.
        /// ApplayPaintBody or RolebackPaintBody ends the preview.
        /// </summary>
        public Paint paint_Body_Temporary
        {
            get { return _paint_Body_Temp; }
            set
            {
                value.Replace(_paint_Body_Temp ?? _paint_Body);
                value.Prepare();
                if (_paint_Body_Temp != null)
                {
                    _paint_Body_Temp.ReleaseResource();
                    _paint_Body_Temp.Remove();
                }
                _paint_Body_Temp = value;
     
            }
        }
        /// <summary>
        /// Drops the preview and prepares the applied paint again so it takes effect once more.
        /// Without a preview it does nothing.
        /// </summary>
        public void RolebackPaintBody()
        {
            if (_paint_Body_Temp == null)
                return;
            _paint_Body_Temp.ReleaseResource();
            _paint_Body_Temp.Remove();
            _paint_Body_Temp = null;
            _paint_Body.Prepare();

        }
        /// <summary>
        /// The preview becomes the applied paint, the old one is released, every styling part gets
        /// the new paint, and the change is announced. Without a preview it does nothing.
        /// </summary>
        public void ApplayPaintBody()
        {
            if(_paint_Body_Temp != null)
            {
                Paint oldSample = _paint_Body;
                _paint_Body = _paint_Body_Temp;
                _paint_Body_Temp = null;
                oldSample.ReleaseResource();
                oldSample.Remove();
                for (int i = 0; i < stylingSlots.Length; i++)
                {
                    stylingSlots[i].part.paint = _paint_Body;
                }
                DB.Events.Manager.Cars_PaintChanged(this, _paint_Body);
            }
        }

        public Paint paint_Wheel
        {
            get { return _paint_Wheels; }
            set
            {
                value.Replace(_paint_Wheels);
                _paint_Wheels.ReleaseResource();
                _paint_Wheels.Remove();
                _paint_Wheels = value;
                value.Prepare();
            }
        }

        /// <summary>
        /// Like the body preview, but the wheel data vector of wheel visual 0 is copied into the
        /// new material so the wheel shader keeps its parameters.
        /// </summary>
        public Paint paint_Wheel_Temporary
        {
            get { return _paint_Wheels_Temp; }
            set
            {
                value.Replace(_paint_Wheels_Temp ?? _paint_Wheels);
                value.Prepare();
                Debug.Log("Меняем цвета колёс");
                value.material.SetVector("db_wheelData", suspension[0].wheelData);
                if (_paint_Wheels_Temp != null)
                {
                    _paint_Wheels_Temp.ReleaseResource();
                    _paint_Wheels_Temp.Remove();
                }
                _paint_Wheels_Temp = value;

            }
        }
        /// <summary>
        /// The applied paint gets its wheel data vector back from wheel visual 0 after being
        /// prepared again.
        /// </summary>
        public void RolebackPaintWheel()
        {
            if (_paint_Wheels_Temp == null)
                return;
            _paint_Wheels_Temp.ReleaseResource();
            _paint_Wheels_Temp.Remove();
            _paint_Wheels_Temp = null;
            _paint_Wheels.Prepare();
            _paint_Wheels.material.SetVector("db_wheelData", suspension[0].wheelData);
        }
        /// <summary>
        /// Only wheel visuals 0 and 1 use the first wheel paint, so only they are updated.
        /// </summary>
        public void ApplayPaintWheel()
        {
            if (_paint_Wheels_Temp != null)
            {
                Paint oldSample = _paint_Wheels;
                _paint_Wheels = _paint_Wheels_Temp;
                _paint_Wheels_Temp = null;

                oldSample.ReleaseResource();
                oldSample.Remove();
                suspension[0].ChangePaint(_paint_Wheels);
                suspension[1].ChangePaint(_paint_Wheels);
            }
        }

        public Paint paint_Wheel2
        {
            get { return _paint_Wheels_2; }
            set
            {
                value.Replace(_paint_Wheels_2);
                _paint_Wheels_2.ReleaseResource();
                _paint_Wheels_2.Remove();
                _paint_Wheels_2 = value;
                value.Prepare();
            }
        }
        public Paint paint_Wheel2_Temporary
        {
            get { return _paint_Wheels2_Temp; }
            set
            {
                value.Replace(_paint_Wheels2_Temp ?? _paint_Wheels_2);
                value.Prepare();
                Debug.Log("Меняем цвета колёс");
                value.material.SetVector("db_wheelData", suspension[2].wheelData);
                if (_paint_Wheels2_Temp != null)
                {
                    _paint_Wheels2_Temp.ReleaseResource();
                    _paint_Wheels2_Temp.Remove();
                }
                _paint_Wheels2_Temp = value;

            }
        }
        public void RolebackPaintWheel2()
        {
            if (_paint_Wheels2_Temp == null)
                return;
            _paint_Wheels2_Temp.ReleaseResource();
            _paint_Wheels2_Temp.Remove();
            _paint_Wheels2_Temp = null;
            _paint_Wheels_2.Prepare();
            _paint_Wheels_2.material.SetVector("db_wheelData", suspension[2].wheelData);
        }
        public void ApplayPaintWheel2()
        {
            if (_paint_Wheels2_Temp != null)
            {
                Paint oldSample = _paint_Wheels_2;
                _paint_Wheels_2 = _paint_Wheels2_Temp;
                _paint_Wheels2_Temp = null;

                oldSample.ReleaseResource();
                oldSample.Remove();
                suspension[2].ChangePaint(_paint_Wheels_2);
                suspension[3].ChangePaint(_paint_Wheels_2);
            }
        }




        public SuspensionVisual[] suspension;
        WheelieBarVisual wheelieBarModel;

        /// <summary>
        /// Need keep disk models changing after manual setted - result can be access by changedDisk field;
        /// </summary>
        /// <param name="value"></param>
        public void KeepChangedDisk(bool value)
        {
            if(value && !keepChangedDisk)
            {
                keepChangedDisk = true;
                changedDisk = new GameObject[2];
            }
            else if(!value && keepChangedDisk)
            {
                changedDisk = null;
                keepChangedDisk = false;
            }
        }

        bool keepChangedDisk;
        public GameObject[] changedDisk;

        /// <summary>
        /// Is model visible, or hidden.
        /// </summary>
        public bool vidible;
        
        //Model prefab
        StylingSlot[] stylingSlots;

        //Suspension behavior
        int _wheel_model;
        int _wheel_model2;

        int _wheel_model_tmp;
        int _wheel_model2_tmp;

        public bool modelInited;


        GameObject backedBody;

        /// <summary>
        /// The preview model while one is set (not -1), otherwise the applied one.
        /// </summary>
        public int wheel_model { get { return _wheel_model_tmp != -1 ? _wheel_model_tmp : _wheel_model; } }
        /// <summary>
        /// Setting the applied id cancels the preview. _wheel_model_tmp is assigned first, so
        /// RolebackWheel sees a value other than -1 and reloads the applied disk. Any other id
        /// reloads disks on wheels 0 and 1, and the returned objects are either kept in changedDisk
        /// or destroyed.
        /// </summary>
        public int wheel_model_tmp
        {
            get { return _wheel_model_tmp; }
            set
            {
                _wheel_model_tmp = value;
                if (_wheel_model_tmp == _wheel_model)
                {
                    RolebackWheel();
                    return;
                }
                if (keepChangedDisk)
                {
                    changedDisk[0] = suspension[0].ReloadDisk(value);
                    changedDisk[1] = suspension[1].ReloadDisk(value);
                }
                else
                {
                    UnityEngine.Object.Destroy(suspension[0].ReloadDisk(value));
                    UnityEngine.Object.Destroy(suspension[1].ReloadDisk(value));
                }
            }
        }
        /// <summary>
        /// Without a preview it does nothing. Returned objects are deactivated before Destroy
        /// because Destroy takes effect only at the end of the frame, and until then they would
        /// still be drawn.
        /// </summary>
        public void RolebackWheel()
        {
            if (_wheel_model_tmp == -1)
                return;
            _wheel_model_tmp = -1;
            if (keepChangedDisk)
            {
                changedDisk[0] = suspension[0].ReloadDisk(_wheel_model);
                changedDisk[1] = suspension[1].ReloadDisk(_wheel_model);
            }
            else
            {
                GameObject go = suspension[0].ReloadDisk(_wheel_model);
                go.SetActive(false);
                UnityEngine.Object.Destroy(go);
                go = suspension[1].ReloadDisk(_wheel_model);
                go.SetActive(false);
                UnityEngine.Object.Destroy(go);
            }
        }
        /// <summary>
        /// Commits the preview and reports it with axle index 0. The disks already show the new
        /// model, so nothing is reloaded.
        /// </summary>
        public void ApplayWheel()
        {
            if (_wheel_model_tmp == -1)
                return;
            _wheel_model = _wheel_model_tmp;
            _wheel_model_tmp = -1;

            Manager.Cars_WheelChanged(this, _wheel_model, 0);
        }




        /// <summary>
        /// The same preview scheme as wheel_model, for the second wheel model on wheel visuals 2
        /// and 3, reported with axle index 1.
        /// </summary>
        public int wheel2_model { get { return _wheel_model2_tmp != -1 ? _wheel_model2_tmp : _wheel_model2; } }
        public int wheel2_model_tmp
        {
            get { return _wheel_model2_tmp; }
            set
            {
                _wheel_model2_tmp = value;
                if (_wheel_model2_tmp == _wheel_model2)
                {
                    RolebackWheel2();
                    return;
                }
                if (keepChangedDisk)
                {
                    changedDisk[0] = suspension[2].ReloadDisk(value);
                    changedDisk[1] = suspension[3].ReloadDisk(value);
                }
                else
                {
                    UnityEngine.Object.Destroy(suspension[2].ReloadDisk(value));
                    UnityEngine.Object.Destroy(suspension[3].ReloadDisk(value));
                }
            }
        }
        public void ApplayWheel2()
        {
            if (_wheel_model2_tmp == -1)
                return;
            _wheel_model2 = _wheel_model2_tmp;
            _wheel_model2_tmp = -1;

            Manager.Cars_WheelChanged(this, _wheel_model2, 1);
        }
        public void RolebackWheel2()
        {
            if (_wheel_model2_tmp == -1)
                return;
            _wheel_model2_tmp = -1;
            if (keepChangedDisk)
            {
                changedDisk[0] = suspension[2].ReloadDisk(_wheel_model2);
                changedDisk[1] = suspension[3].ReloadDisk(_wheel_model2);
            }
            else
            {
                GameObject go = suspension[2].ReloadDisk(_wheel_model2);
                go.SetActive(false);
                UnityEngine.Object.Destroy(go);
                go = suspension[3].ReloadDisk(_wheel_model2);
                go.SetActive(false);
                UnityEngine.Object.Destroy(go);
            }
        }
        #endregion
        #endregion
        // Aero
        public int aerographyMaxLayers { get; private set; }
        Aerography aerography;
        Aerography aerography_temporary;
        /// <summary>
        /// Creates the working copy once: a clone of the applied vinyl, or an empty one. The body
        /// paint shows its texture immediately, and later calls return the same object.
        /// </summary>
        public Aerography GetTemporaryAerography()
        {
            if(aerography_temporary == null)
            {
                //if had existing aero prepare duplicate
                if(aerography != null)
                {
                    aerography_temporary = aerography.Clone();
                }
                else
                {
                    aerography_temporary = new Aerography();
                }
                SetAerographyTexture(aerography_temporary.texture);
                aerography_temporary.ComplitedBuild();
            }
            return aerography_temporary;
        }
        /// <summary>
        /// The body paint goes back to the applied vinyl's texture, or to none, and the working
        /// copy is removed.
        /// </summary>
        public void RolebackAerography()
        {
            if (aerography_temporary != null)
            {
                //revert texture to existing one
                if (aerography != null)
                {
                    SetAerographyTexture(aerography.texture);
                    aerography.ComplitedBuild();
                }
                else
                {
                    SetAerographyTexture(null);
                }
                aerography_temporary.Remove();
                aerography_temporary = null;
            }
        }
        /// <summary>
        /// The old vinyl is removed first. An empty working copy clears the vinyl completely.
        /// Otherwise it becomes the applied vinyl and raises the layer maximum. Example: with a
        /// maximum of 3, applying 5 layers sets it to 5, while applying 2 leaves it at 3.
        /// </summary>
        public void ApplayAerograophy()
        {
            if(aerography_temporary != null)
            {
                //Has exists aerog;
                if(aerography != null)
                {
                    //Need remove layers;
                    aerography.Remove();
                }
                //in some case temporary style the can be empty
                if(aerography_temporary.isEmpty)
                {
                    aerography = null;
                    SetAerographyTexture(null);
                    Debug.Log("Удаляем аэрографию!");
                }
                else
                {
                    aerography = aerography_temporary;
                    SetAerographyTexture(aerography.texture);
                    aerography.ComplitedBuild();
                    SetAerographyMaxLayers(aerography.GetLayers().Count);
                }
                aerography_temporary = null;
            }
        }

        public void SetAerographyMaxLayers(int count)
        {
            if (count > aerographyMaxLayers)
                aerographyMaxLayers = count;
        }
        public void SetAerographyTexture(Texture texture)
        {
            _paint_Body.SetAerography(texture);
        }


        Texture currentCubemap;
        /// <summary>
        /// The cubemap is stored so that shared materials created later get it too. With
        /// setToAllObjects, every child tagged "cube" and every existing shared material is updated
        /// as well.
        /// </summary>
        public void SetReflection(Texture cubemap, bool setToAllObjects = false)
        {
            currentCubemap = cubemap;
            _paint_Body.SetCubemap(cubemap);
            _paint_Glass.SetCubemap(cubemap);
            _paint_Wheels.SetCubemap(cubemap);
            _paint_Wheels_2.SetCubemap(cubemap);
            

            if(suspension != null)
                foreach (SuspensionVisual v in suspension)
                    v.SetReflection(cubemap);

            if (cockpitController != null)
                cockpitController.SetReflection(cubemap);

            if (setToAllObjects)
            {
                SetRefltectToChild(massCenterTransform);
                UpdateSharedMaterialREflection();
            }
        }
        /// <summary>
        /// Walks the whole hierarchy recursively. For a "cube"-tagged child with a renderer, _Cube
        /// is set on the shared material; a null material logs a warning and ends the scan of the
        /// remaining siblings at that level.
        /// </summary>
        void SetRefltectToChild(Transform parent)
        {
            foreach (Transform child in parent)
            {
                GameObject childGo = child.gameObject;
                if (childGo.CompareTag("cube"))
                {
                    Renderer renderer = childGo.GetComponent<Renderer>();
                    if (renderer != null)
                    {
                        Material m = renderer.sharedMaterial;
                        if (m == null)
                        {
                            Debug.LogWarning("Shared material is null on " + renderer.gameObject.name);
                            break;
                        }
                        renderer.sharedMaterial.SetTexture("_Cube", currentCubemap);
                    }
                }
                if (child.childCount != 0)
                    SetRefltectToChild(child);
            }
        }

        #region Slot and styling methods
        public StylingSlot GetStylingSlot(StylingSlots slot)
        {
            return stylingSlots[(int)slot];
        }

        /// <summary>
        /// Returns the first slot, in slot order, that has unsaved changes, or _undefined if there
        /// are none.
        /// </summary>
        public StylingSlots CheckUnsavedSlot()
        {
            for (int i = 0; i < stylingSlots.Length; ++i)
            {
                StylingSlot ss = stylingSlots[i];
                if (ss.changed)
                    return (StylingSlots)i;
            }
            return StylingSlots._undefined;
        }

        public void RollbackStyling()
        {
            for (int i = 0; i < stylingSlots.Length; ++i)
            {
                StylingSlot ss = stylingSlots[i];
                if (ss.changed)
                    ss.Rollback();
            }
        }
        /// <summary>
        /// Adds up the tier of each slot's current variant; with all eight slots on tier 1 the
        /// result is 8.
        /// </summary>
        public int GetStyleRatio()
        {
            int result = 0;
            for(int i = 0; i < stylingSlots.Length; i ++)
            {
                StylingSlot ss = stylingSlots[i];

                StylingVariantDescription variantDesc = prefab.GetStylingVariant(i,  ss.currentVariant);
                result += variantDesc.tier;
            }
            return result;
        }
        #endregion

        #region Shared parts materials
        /// <summary>
        /// A per-car cache with room for ten materials, filled lazily by GetSharedMaterial.
        /// InitModel creates it, so GetSharedMaterial must not be called before InitModel.
        /// </summary>
        void PrepareSharedMaterials()
        {
            sharedMaterials = new Material[SURFACE_MATERIAL_ID_SUM];
        }
        public enum SurfaceMaterialID
        {
            black,
            chrome_clean,
            chrome_cockpit,
            carbone_checkers,
            carbone_cross,
        }

        const int SURFACE_MATERIAL_ID_SUM = 10;
        Material[] sharedMaterials;
        static Material[] materialPrefabs;

        /// <summary>
        /// The first request for an id instantiates a copy of the static prefab, applies the
        /// current cubemap and caches it; later requests return the same instance.
        /// PreparePaintsAndShaders must have filled materialPrefabs first.
        /// </summary>
        public Material GetSharedMaterial(SurfaceMaterialID id)
        {
            int materialIndex = (int) id;
            Material mtl = sharedMaterials[materialIndex];
            if (mtl != null)
                return mtl;

            mtl = (UnityEngine.Object) UnityEngine.Object.Instantiate(materialPrefabs[materialIndex]) as Material;

            if(currentCubemap != null)
                mtl.SetTexture("_Cube", currentCubemap);

            sharedMaterials[materialIndex] = mtl;

            return mtl;

        }
        void UpdateSharedMaterialREflection()
        {
            if (sharedMaterials == null)
                return;
            foreach (Material m in sharedMaterials)
            {
                if(m != null)
                    m.SetTexture("_Cube", currentCubemap);
            }
        }
        /// <summary>
        /// Destroys only this car's instances; the static prefabs are kept.
        /// </summary>
        void RemoveSahredMaterials()
        {
            if (sharedMaterials == null)
                return;

            for(int i = 0; i < sharedMaterials.Length; i ++)
            {
                Material m = sharedMaterials[i];
                if (m != null)
                    UnityEngine.Object.Destroy(m);
            }
        }
        #endregion

        #region Lights

        List<FlareControllerStatic> lights;
        public void RegisterLight(FlareControllerStatic light)
        {
            if (lights == null)
                lights = new List<FlareControllerStatic>(6);
            lights.Add(light);
        }
        public bool lightsEnabled
        {
            get; private set;
        }

        /// <summary>
        /// The flag flips even when no lights are registered. Lights registered later are not
        /// switched on or off to match it.
        /// </summary>
        public void ToggleLights()
        {
            lightsEnabled = !lightsEnabled;
            if (lights == null)
                return;
            foreach (FlareControllerStatic flc in lights)
            {
                flc.gameObject.SetActive(lightsEnabled);
            }
        }
        #endregion

        #region Level
        public event Action<float> onGroundLevelChanged;
        public float groundLevel { get; private set; }

        /// <summary>
        /// Stores the level, passes it to the effect system if there is one, and then notifies
        /// listeners.
        /// </summary>
        public void SetGroundLevel(float groundLevel)
        {
            this.groundLevel = groundLevel;
            if(effectSystem != null)
            {
                effectSystem.SetGroundLevel(groundLevel);
            }

            if (onGroundLevelChanged != null)
                onGroundLevelChanged(groundLevel);
        }
        #endregion

        /// <summary>
        /// Paint and aerography shaders are prepared on every call. The shared material prefabs are
        /// loaded from Resources only once, into the slots named by SurfaceMaterialID.
        /// </summary>
        public static void PreparePaintsAndShaders()
        {
            Paint.PrepareShaders();
            Aerography.PrepareAero();

            if (materialPrefabs != null)
                return;

            materialPrefabs = new Material[SURFACE_MATERIAL_ID_SUM];
            materialPrefabs[(int) SurfaceMaterialID.black] = Resources.Load<Material>("materials/cars_shared/black_solid");
            materialPrefabs[(int)SurfaceMaterialID.chrome_clean] = Resources.Load<Material>("materials/cars_shared/chrome_clean");
            materialPrefabs[(int)SurfaceMaterialID.chrome_cockpit] = Resources.Load<Material>("materials/cars_shared/chrome_cockpit");
            materialPrefabs[(int)SurfaceMaterialID.carbone_checkers] = Resources.Load<Material>("materials/cars_shared/carbone_checkers");
            materialPrefabs[(int)SurfaceMaterialID.carbone_cross] = Resources.Load<Material>("materials/cars_shared/carbone_cross");
        }
    }
}
