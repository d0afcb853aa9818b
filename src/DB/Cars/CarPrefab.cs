/*
 * Builds car definitions from JSON text assets and answers per-car questions about physics, engine
 * torque, styling, upgrades and cockpit effects. Init loads the text assets under the carPrefabs
 * resource path once, parses each through ParceJSON (shared data, then physics, effects, styling,
 * upgrades) and stores the result by model id, so GetPrefab only works after Init. Most settings
 * are kept as lists of values paired with a condition. Each getter first stores the queried Car in
 * the static Condition.varCurrentCar and only then calls the parameterless Check. The lists are
 * then resolved in one of three ways: the last matching entry wins, all matching entries are
 * summed, or entry 0 is a base that matching later entries are added to.
 */
using System;
using System.Collections.Generic;
using LanteTra.Common;
using LanteTra.DataProcess;
using UnityEngine;
using UnityEngine.Assertions;

namespace DB.Cars
{
    /// <summary>
    /// Instances are made only by ParceJSON because the constructor is private, and they are not
    /// changed after parsing apart from the public price and time fields.
    /// </summary>
    public class CarPrefab
    {
        /// <summary>
        /// Null until Init runs. Once Init assigns it, it stays assigned and Init returns early on
        /// every later call.
        /// </summary>
        private static Dictionary<int, CarPrefab> prefabs;



        private string _assetPath;
        /// <summary>
        /// Taken from shared.id and used as the dictionary key in Init, so two assets with the same
        /// id leave only the one parsed last.
        /// </summary>
        public readonly int model;
        /// <summary>
        /// Cast directly from the integer shared.class.
        /// </summary>
        public readonly CarClass carClass;
        public int priceSilver;
        public int priceGold;
        /// <summary>
        /// Built from baseTimeL and baseTimeH, with 16 and 16.5 passed to GetFloat for when those
        /// keys are not used.
        /// </summary>
        public Range baseDrag402Time;

        /// <summary>
        /// Back-axle variants. GetBackAxis picks the last entry whose condition passes and falls
        /// back to entry 0.
        /// </summary>
        List<AxesVariant> backAxisList;
        List<AxesVariant> forwardAxisList;
        List<SuspensionVariant> backSuspensionList;        
        List<SuspensionVariant> forwardSuspensionList;
        List<WheelsVariant> backWheelsList;
        List<WheelsVariant> forwardWheelsList;
        /// <summary>
        /// Summed by GetWheelsGrip over every entry whose condition passes.
        /// </summary>
        List<WheelsGripVariant> gripVariants;
        /// <summary>
        /// Entry 0 is the unconditional base in GetWheelsHeating, and matching later entries are
        /// added to it. ParsePhysics makes sure the list is never empty.
        /// </summary>
        List<WheelsHeatingVariant> heatingVariants;

        /// <summary>
        /// Read from the maxRatios key of engine.base.
        /// </summary>
        int _engineMaxRPM;
        /// <summary>
        /// Starting values for GetEngineCurve. It copies them into locals, so upgrades never change
        /// these stored values.
        /// </summary>
        EngineCurveParams baseEngineParams;
        /// <summary>
        /// Stays null when affectList is empty, and GetEngineCurve checks for that. Each element
        /// carries an upgradeId and is applied only when the car has that upgrade.
        /// </summary>
        EngineCurveParams[] engineParamsModificator;
        List<TransmissionVariant> transmissionList;
        List<TransmissionTimingVariant> transmissionTimingList;
        List<DriveCutoffVariants> driveCutoffParams;
        List<DriveRatiosVariants> driveRatiosParams;
        List<DriveNitrousVariants> driveNitrousParams;
        /// <summary>
        /// Gate checked by GetDriveNitrous before any entry of driveNitrousParams is considered.
        /// </summary>
        Conditions.Condition driveNitrous_Condition;
        List<DriveTypeVariants> driveTypeParams;

        List<BodyMassVariants> massList;
        List<BodyMassCenterVariants> massCenterList;
        Conditions.Condition wheelieBarCondition;
        WheelieBarData wheelieBarData;

        /// <summary>
        /// Indexed first by the StylingSlots value and then by position. In every slot array, index
        /// 0 is a default base entry and the JSON variants follow from index 1.
        /// </summary>
        StylingVariantDescription[][] _stylingVariant;

        /// <summary>
        /// Indexed by upgrade id and sized maxIndex + 1. Ids not listed in the JSON keep the
        /// element type's default value.
        /// </summary>
        UpgradeDesc[] upgradesList;
        CockpitCameraParams _cockpitCameraPosition;
        CockpitHandsParams _cockpitHandsParams;
        PilotParamsParams _pilotParams;
        ParticleCollider _particleCollider;
        BlowoffVariants[] _blowoffVariants;

        /// <summary>
        /// Torques here are already multiplied by 1000 during parsing.
        /// </summary>
        List<AnimationTorquesVariant> animationTorquesList;

        private CarPrefab(int classId, CarClass carClass)
        {
            model = classId;
            this.carClass = carClass;
        }

        
        
        /// <summary>
        /// Returns a CarDefenition with only model set. Every other field keeps its default.
        /// </summary>
        public CarDefenition GetRandomized()
        {
            var cd = new CarDefenition();
            cd.model = model;
            return cd;
        }


        
        /// <summary>
        /// Every variant struct below pairs one parsed value with the condition that decides
        /// whether it applies. Being structs, they are copied when read out of their lists.
        /// </summary>
        struct AxesVariant
        {
            public AxisParam param;
            public Conditions.Condition condition;
        }

        struct SuspensionVariant
        {
            public SuspensionParams param;
            public Conditions.Condition condition;
        }

        struct WheelsVariant
        {
            public WheelParams param;
            public Conditions.Condition condition;
        }

        /// <summary>
        /// grip defaults to 0.1 when parsed, and all matching values are added together.
        /// </summary>
        struct WheelsGripVariant
        {
            public float grip;
            public Conditions.Condition condition;
        }
        /// <summary>
        /// GetWheelsHeating combines matching entries with HeatingParams.Add on top of entry 0.
        /// </summary>
        struct WheelsHeatingVariant
        {
            public HeatingParams param;
            public Conditions.Condition condition;
        }
        struct TransmissionVariant
        {
            public TransmissionParams param;
            public Conditions.Condition condition;
        }
        /// <summary>
        /// GetTransmissionTiming uses entry 0 as its base and applies matching later entries with
        /// TransmissionTiming.Add.
        /// </summary>
        struct TransmissionTimingVariant
        {
            public TransmissionTiming param;
            public Conditions.Condition condition;
        }
        /// <summary>
        /// GetDriveCutoff adds up the rpm of all matching entries.
        /// </summary>
        struct DriveCutoffVariants
        {
            public DriveCutout param;
            public Conditions.Condition condition;
        }
        struct DriveRatiosVariants
        {
            public DriveRatios param;
            public Conditions.Condition condition;
        }
        struct DriveNitrousVariants
        {
            public DriveNitrous param;
            public Conditions.Condition condition;
        }
        struct DriveTypeVariants
        {
            public DriveType param;
            public Conditions.Condition condition;
        }

        /// <summary>
        /// Read with GetInt and summed by GetBodyMass. For example, entries 1500 (always) and 50
        /// (upgrade installed) give 1550.
        /// </summary>
        struct BodyMassVariants
        {
            public float massDelta;
            public Conditions.Condition condition;
        }
        /// <summary>
        /// Summed as vectors by GetBodyMassCenter.
        /// </summary>
        struct BodyMassCenterVariants
        {
            public Vector2 offset;
            public Conditions.Condition condition;
        }
        /// <summary>
        /// At present only one of these exists per prefab, built by ParseEffects.
        /// </summary>
        struct BlowoffVariants
        {
            public BlowoffParams variant;
            public Conditions.Condition condition;
        }

        /// <summary>
        /// x holds roll and y holds pitch, each already scaled by 1000.
        /// </summary>
        struct AnimationTorquesVariant
        {
            public Vector2 torque;
            public Conditions.Condition condition;
        }
        #region static part

        /// <summary>
        /// Scratch buffers shared by every prefab. GetEngineCurve writes all seven entries of both
        /// arrays before reading any, so no value carries over from an earlier call.
        /// </summary>
        static float[] curveBaseValues = new float[7];
        static float[] curveBasePositions = new float[7];

        #region prefab creation
        /// <summary>
        /// Loads and parses every car asset once. If a parse throws, prefabs stays assigned with
        /// the cars parsed so far, and a later Init returns at once without retrying.
        /// </summary>
        public static void Init()
        {

            if (prefabs != null)
                return;

            // 60 is only the starting capacity. The dictionary grows past it if more assets exist.
            prefabs = new Dictionary<int, CarPrefab>(60);

            // Unity's Resources.LoadAll returns every TextAsset found under carPrefabs in any
            // Resources folder. Each asset is one JSON car definition.
            var jsons = Resources.LoadAll<TextAsset>("carPrefabs");

            for (int i = 0; i < jsons.Length; i++)
            {
                var res = ParceJSON(jsons[i].text);
                // The indexer overwrites without complaint, so a repeated model id keeps the later
                // asset.
                prefabs[res.model] = res;
            }
        }


        /// <summary>
        /// Calling this before Init fails on the null dictionary. An unknown model throws an
        /// Exception carrying the requested number.
        /// </summary>
        public static CarPrefab GetPrefab(int model)
        {
            if (!prefabs.ContainsKey(model))
                throw new Exception("Unknown Car Prefab class: " + model);

            return prefabs[model];
        }

        public static CarPrefab ParceJSON(string JSON)
        {
            // The parse result is cast with as, so JSON whose root is not an object becomes null
            // here.
            var root = Json.Parse(JSON) as Dictionary<string, object>;
            return ParceJSON(root);
        }
        /// <summary>
        /// The shared block is read first because the section parsers put res.model into their
        /// error messages.
        /// </summary>
        public static CarPrefab ParceJSON(Dictionary<string, object> root)
        {
            var shared = root.GetJSON("shared");

            var res = new CarPrefab(shared.GetInt("id"), (CarClass)shared.GetInt("class"));
            res._assetPath = shared.GetString("assetPath");
            res.priceSilver = shared.GetInt("costSilver");
            res.priceGold = shared.GetInt("costGold");
            res.baseDrag402Time = new Range( shared.GetFloat("baseTimeL",16), shared.GetFloat("baseTimeH",16.5f));

            // Each section parser reads its own top-level key. They fill different fields, so
            // their order only decides which missing section is reported first.
            ParsePhysics(root, res);
            ParseEffects(root, res);
            ParseStyling(root, res);
            ParseUpgrades(root, res);

            return res;
        }

        /// <summary>
        /// Fills every physics list. Engine data comes from the root's engine key, and everything
        /// else comes from physic. Missing gbx, drvType, drvR, bodyM, bodyMC or animTorq data
        /// throws, while missing heating or drvCO data is replaced by a single always-true default.
        /// </summary>
        private static void ParsePhysics(Dictionary<string, object> root, CarPrefab res)
        {
            var physics = root.GetJSON("physic");

            #region engine
            var engineRoot = root.GetJSON("engine");

            // The base block supplies both the maximum rpm value and the base torque-curve
            // parameters.
            var engine = engineRoot.GetJSON("base", 10);
            res._engineMaxRPM = engine.GetInt("maxRatios");
            res.baseEngineParams = EngineCurveParams.ParceJSON(engine);

            // When the list is empty, engineParamsModificator stays null instead of becoming an
            // empty array.
            var engineModList = engineRoot.GetArray("affectList", 10);
            if (engineModList.Count != 0)
            {
                res.engineParamsModificator = new EngineCurveParams[engineModList.Count];
                for (int i = 0; i < res.engineParamsModificator.Length; i++)
                {
                    // A missing entry is parsed from an empty object "{}" instead of failing.
                    res.engineParamsModificator[i] = EngineCurveParams.ParceJSON( engineModList.GetJSON(i, "{}"));
                }
            }
            #endregion
            #region axis
            // Back and forward axles are parsed the same way: width plus a base point from x and
            // y. An entry without a condition gets the always condition.
            var axis = physics.GetJSON("axis");
            var backAxis = axis.GetArray("back");
            res.backAxisList = new List<AxesVariant>(backAxis.Count);
            for (int i = 0; i < backAxis.Count; i++)
            {
                var element = backAxis[i] as Dictionary<string, object>;
                // The nested initializer param = { ... } sets members of the struct's own param
                // field. It does not create a separate AxisParam.
                var variant = new AxesVariant()
                {
                    param = {
                        width = element.GetFloat("width"),
                        basePoint = new Vector2
                        {
                            x = element.GetFloat("x"),
                            y = element.GetFloat("y")
                        }
                    },
                    condition = Conditions.Condition.ParceJSON(element.GetJSON("condition", "{\"type\":\"always\"}"))
                };
                res.backAxisList.Add(variant);
            }
            // Same layout as the back axle list above.
            var forwardAxis = axis.GetArray("forward");
            res.forwardAxisList = new List<AxesVariant>(forwardAxis.Count);
            for (int i = 0; i < forwardAxis.Count; i++)
            {
                var element = forwardAxis[i] as Dictionary<string, object>;
                var variant = new AxesVariant()
                {
                    param = {
                        width = element.GetFloat("width"),
                        basePoint = new Vector2
                        {
                            x = element.GetFloat("x"),
                            y = element.GetFloat("y")
                        }
                    },
                    condition = Conditions.Condition.ParceJSON(element.GetJSON("condition", "{\"type\":\"always\"}"))
                };
                res.forwardAxisList.Add(variant);
            }
            #endregion
            #region suspension
            // Suspension entries are fixed or configurable depending on the config flag. Both back
            // and forward use the same logic.
            var suspension = physics.GetJSON("suspension");
            var backSuspension = suspension.GetArray("back");
            res.backSuspensionList = new List<SuspensionVariant>(backSuspension.Count);
            for (int i = 0; i < backSuspension.Count; i++)
            {
                var element = backSuspension[i] as Dictionary<string, object>;
                var variant = new SuspensionVariant();
                variant.condition = Conditions.Condition.ParceJSON(element.GetJSON("condition", "{\"type\":\"always\"}"));

                // A non-zero config marks the entry configurable. The plain height, stiffness,
                // stroke and damping keys then become the minimums, and the ...Max keys give the
                // upper bounds. With config 0, the same plain keys fill the fixed values and the
                // min/max fields keep their defaults.
                var config = element.GetInt("config");
                if (config != 0)
                {
                    variant.param.configurable = true;
                    variant.param.fixedHeightMax = element.GetFloat("heightMax");
                    variant.param.stiffnessMax = element.GetFloat("stiffnessMax");
                    variant.param.strokeMax = element.GetFloat("strokeMax");
                    variant.param.dampingMax = element.GetFloat("dampingMax");

                    variant.param.fixedHeightMin = element.GetFloat("height");
                    variant.param.stiffnessMin = element.GetFloat("stiffness");
                    variant.param.strokeMin = element.GetFloat("stroke");
                    variant.param.dampingMin = element.GetFloat("damping");
                }
                else
                {
                    variant.param.fixedHeight = element.GetFloat("height");
                    variant.param.stiffness = element.GetFloat("stiffness");
                    variant.param.stroke = element.GetFloat("stroke");
                    variant.param.damping = element.GetFloat("damping");
                }
                res.backSuspensionList.Add(variant);
            }
            // Same rules as the back suspension list.
            var forwardSuspension = suspension.GetArray("forward");
            res.forwardSuspensionList = new List<SuspensionVariant>(forwardSuspension.Count);
            for (int i = 0; i < forwardSuspension.Count; i++)
            {
                var element = forwardSuspension[i] as Dictionary<string, object>;
                var variant = new SuspensionVariant();
                variant.condition = Conditions.Condition.ParceJSON(element.GetJSON("condition", "{\"type\":\"always\"}"));

                var config = element.GetInt("config");
                if (config != 0)
                {
                    variant.param.configurable = true;
                    variant.param.fixedHeightMax = element.GetFloat("heightMax");
                    variant.param.stiffnessMax = element.GetFloat("stiffnessMax");
                    variant.param.strokeMax = element.GetFloat("strokeMax");
                    variant.param.dampingMax = element.GetFloat("dampingMax");

                    variant.param.fixedHeightMin = element.GetFloat("height");
                    variant.param.stiffnessMin = element.GetFloat("stiffness");
                    variant.param.strokeMin = element.GetFloat("stroke");
                    variant.param.dampingMin = element.GetFloat("damping");
                }
                else
                {
                    variant.param.fixedHeight = element.GetFloat("height");
                    variant.param.stiffness = element.GetFloat("stiffness");
                    variant.param.stroke = element.GetFloat("stroke");
                    variant.param.damping = element.GetFloat("damping");
                }
                res.forwardSuspensionList.Add(variant);
            }
            #endregion
            #region wheels
            // Each wheel entry reads radius, tyreHeight, width and pressure. Both axles are parsed
            // alike.
            var wheels = physics.GetJSON("wheels");
            var backWheels = wheels.GetArray("back");
            res.backWheelsList = new List<WheelsVariant>(backWheels.Count);
            for (int i = 0; i < backWheels.Count; i++)
            {
                var element = backWheels[i] as Dictionary<string, object>;
                var variant = new WheelsVariant();
                variant.param.radius = element.GetFloat("radius");
                variant.param.tyreHeight = element.GetFloat("tyreHeight");
                variant.param.width = element.GetFloat("width");
                variant.param.pressure = element.GetFloat("pressure");
                variant.condition = Conditions.Condition.ParceJSON(element.GetJSON("condition", "{\"type\":\"always\"}"));

                res.backWheelsList.Add(variant);
            }
            var forwardWheels = wheels.GetArray("forward");
            res.forwardWheelsList = new List<WheelsVariant>(forwardWheels.Count);
            for (int i = 0; i < forwardWheels.Count; i++)
            {
                var element = forwardWheels[i] as Dictionary<string, object>;
                var variant = new WheelsVariant();
                variant.param.radius = element.GetFloat("radius");
                variant.param.tyreHeight = element.GetFloat("tyreHeight");
                variant.param.width = element.GetFloat("width");
                variant.param.pressure = element.GetFloat("pressure");
                variant.condition = Conditions.Condition.ParceJSON(element.GetJSON("condition", "{\"type\":\"always\"}"));
                res.forwardWheelsList.Add(variant);
            }
            // Grip may be absent. Then the list is empty and GetWheelsGrip returns 0.
            var grips = physics.GetArray("grip", 10);
            res.gripVariants = new List<WheelsGripVariant>(grips.Count);
            for (int i = 0; i < grips.Count; i++)
            {
                var element = grips[i] as Dictionary<string, object>;
                var variant = new WheelsGripVariant();
                variant.grip = element.GetFloat("grip", 0.1f);
                variant.condition = Conditions.Condition.ParceJSON(element.GetJSON("condition", "{\"type\":\"always\"}"));

                res.gripVariants.Add(variant);
            }

            // Without heating data, a single always-true entry HeatingParams(8, 1) is added and a
            // warning naming the model is logged. GetWheelsHeating can then always read entry 0.
            var heat = physics.GetArray("heating", 10);
            if (heat.Count == 0)
            {
                res.heatingVariants = new List<WheelsHeatingVariant>(1);
                var variant = new WheelsHeatingVariant();
                variant.condition = new Conditions.Always();
                variant.param = new HeatingParams(8, 1);
                res.heatingVariants.Add(variant);
                Debug.LogWarning("Нет данный о прогреве для " + res.model);
            }
            else
            {
                res.heatingVariants = new List<WheelsHeatingVariant>(heat.Count);
                for (int i = 0; i < heat.Count; i++)
                {
                    var element = heat[i] as Dictionary<string, object>;
                    var variant = new WheelsHeatingVariant();
                    // zone is read as an integer and eff as a float.
                    variant.param = new HeatingParams(element.GetInt("zone"), element.GetFloat("eff"));
                    variant.condition = Conditions.Condition.ParceJSON(element.GetJSON("condition", "{\"type\":\"always\"}"));

                    res.heatingVariants.Add(variant);
                }
            }


            
            #endregion
            #region transmission
            // At least one gearbox entry is required. GetTransmissionParams also has no fallback
            // when no condition passes.
            var gearbox = physics.GetArray("gbx", 10);
            if (gearbox.Count == 0)
            {
                throw new Exception("Transmisison undefined " + res.model);
            }

            res.transmissionList = new List<TransmissionVariant>(gearbox.Count);
            for (int i = 0; i < gearbox.Count; i++)
            {
                var jsonVar = gearbox.GetJSON(i);
                var variant = new TransmissionVariant();
                // count defaults to 4 and final to 3.2. All six gear ratios are read whatever the
                // count, and absent ones keep GetFloat's default.
                variant.param.gearsCount = jsonVar.GetInt("count", 4);
                variant.param.finalGear = jsonVar.GetFloat("final", 3.2f);
                variant.param.gear_0 = jsonVar.GetFloat("gear_0");
                variant.param.gear_1 = jsonVar.GetFloat("gear_1");
                variant.param.gear_2 = jsonVar.GetFloat("gear_2");
                variant.param.gear_3 = jsonVar.GetFloat("gear_3");
                variant.param.gear_4 = jsonVar.GetFloat("gear_4");
                variant.param.gear_5 = jsonVar.GetFloat("gear_5");

                variant.condition = Conditions.Condition.ParceJSON(jsonVar.GetJSON("condition", "{\"type\":\"always\"}"));

                res.transmissionList.Add(variant);
            }

            // An empty gbxt list is accepted here, but GetTransmissionTiming reads entry 0 as its
            // base.
            var gearboxTiming = physics.GetArray("gbxt", 10);

            res.transmissionTimingList = new List<TransmissionTimingVariant>(gearboxTiming.Count);
            for (int i = 0; i < gearboxTiming.Count; i++)
            {
                var element = gearboxTiming[i] as Dictionary<string, object>;
                var variant = new TransmissionTimingVariant();
                // Missing min and max default to 0.3 and 0.5.
                variant.param.min = element.GetFloat("min", 0.3f);
                variant.param.max = element.GetFloat("max", 0.5f);

                variant.condition = Conditions.Condition.ParceJSON(element.GetJSON("condition", "{\"type\":\"always\"}"));
                res.transmissionTimingList.Add(variant);
            }


            #endregion
            #region drive
            // Drive types are required because GetDriveType throws when nothing matches.
            var drvTypes = physics.GetArray("drvType", 10);
            if (drvTypes.Count == 0)
            {
                throw new Exception("Drive types undefined " + res.model);
            }
            res.driveTypeParams = new List<DriveTypeVariants>(drvTypes.Count);
            for (int i = 0; i < drvTypes.Count; i++)
            {
                var element = drvTypes[i] as Dictionary<string, object>;
                var variant = new DriveTypeVariants();
                // The integer type is cast straight to the DriveType enum.
                variant.param = (DriveType)element.GetInt("type");

                variant.condition = Conditions.Condition.ParceJSON(element.GetJSON("condition", "{\"type\":\"always\"}"));
                res.driveTypeParams.Add(variant);
            }


            // Without drvCO data, one always-true cutoff of 6500 rpm is used. Listed entries
            // default to 1200 when their cutoff key is absent, and matching entries are summed
            // later. For example, 6500 plus an installed 300 gives 6800.
            var drvCutoff = physics.GetArray("drvCO", 10);
            if (drvCutoff.Count == 0)
            {
                res.driveCutoffParams = new List<DriveCutoffVariants>(1);
                var variant = new DriveCutoffVariants();
                variant.param.rpm = 6500;
                variant.condition = new Conditions.Always();
                res.driveCutoffParams.Add(variant);
            }
            else
            {
                res.driveCutoffParams = new List<DriveCutoffVariants>(drvCutoff.Count);
                for (int i = 0; i < drvCutoff.Count; i++)
                {
                    var element = drvCutoff[i] as Dictionary<string, object>;
                    var variant = new DriveCutoffVariants();
                    variant.param.rpm = element.GetInt("cutoff", 1200);

                    variant.condition = Conditions.Condition.ParceJSON(element.GetJSON("condition", "{\"type\":\"always\"}"));
                    res.driveCutoffParams.Add(variant);
                }
            }
            var drvRatios = physics.GetArray("drvR", 10);
            if (drvRatios.Count == 0)
            {
                throw new Exception("DriveRatos " + res.model);
            }

            res.driveRatiosParams = new List<DriveRatiosVariants>(drvRatios.Count);
            for (int i = 0; i < drvRatios.Count; i++)
            {
                var element = drvRatios[i] as Dictionary<string, object>;
                var variant = new DriveRatiosVariants();
                // load and unload are read in rpm (defaults 1200 and 800) and multiplied by
                // IPhysicalValue.RPM2RADperSEC before being stored.
                variant.param.load = element.GetInt("load", 1200) * IPhysicalValue.RPM2RADperSEC;
                variant.param.unload = element.GetInt("unload", 800) * IPhysicalValue.RPM2RADperSEC;

                variant.condition = Conditions.Condition.ParceJSON(element.GetJSON("condition", "{\"type\":\"always\"}"));
                res.driveRatiosParams.Add(variant);
            }

            // The nitrous block has one condition gating the whole feature, plus a list of
            // conditional torque/time amounts.
            var drvNitrous = physics.GetJSON("drvNO", 10);
            res.driveNitrous_Condition = Conditions.Condition.ParceJSON(drvNitrous.GetJSON("condition", "{\"type\":\"always\"}"));

            var drvNitrousTable = drvNitrous.GetArray("list");
            res.driveNitrousParams = new List<DriveNitrousVariants>(drvNitrousTable.Count);
            for (int i = 0; i < drvNitrousTable.Count; i++)
            {
                var element = drvNitrousTable[i] as Dictionary<string, object>;
                var variant = new DriveNitrousVariants();
                variant.param.torque = element.GetFloat("torq");
                variant.param.time = element.GetFloat("time");

                variant.condition = Conditions.Condition.ParceJSON(element.GetJSON("condition", "{\"type\":\"always\"}"));
                res.driveNitrousParams.Add(variant);
            }




            #endregion
            #region mass and center
            // Mass entries are required. A missing mass key falls back to 1500.
            var bodyM = physics.GetArray("bodyM", 1);
            if (bodyM.Count == 0)
            {
                throw new Exception("Mass undefined " + res.model);
            }

            res.massList = new List<BodyMassVariants>(bodyM.Count);
            for (int i = 0; i < bodyM.Count; i++)
            {
                var element = bodyM[i] as Dictionary<string, object>;
                var variant = new BodyMassVariants();
                variant.massDelta = element.GetInt("mass", 1500);

                variant.condition = Conditions.Condition.ParceJSON(element.GetJSON("condition", "{\"type\":\"always\"}"));
                res.massList.Add(variant);
            }

            // Mass centre entries are required. A missing x or y defaults to 0.1 or 0.6.
            var bodyMC = physics.GetArray("bodyMC", 1);
            if (bodyMC.Count == 0)
            {
                throw new Exception("Mass center undefined " + res.model);
            }
            res.massCenterList = new List<BodyMassCenterVariants>(bodyMC.Count);
            for (int i = 0; i < bodyMC.Count; i++)
            {
                var element = bodyMC[i] as Dictionary<string, object>;
                var variant = new BodyMassCenterVariants();
                // Set changes the Vector2 inside the local variant, because variant is a local
                // struct variable and not a copy taken from a list.
                variant.offset.Set(element.GetFloat("x", 0.1f), element.GetFloat("y", 0.6f));

                variant.condition = Conditions.Condition.ParceJSON(element.GetJSON("condition", "{\"type\":\"always\"}"));
                res.massCenterList.Add(variant);
            }
            #endregion

            // The wheelie bar block is optional. When present, its condition defaults to type
            // newer and its data is parsed. When absent, a Newer condition is stored and
            // wheelieBarData keeps its default.
            var bbar = physics.GetJSON("whBar");
            if (bbar != null)
            {
                res.wheelieBarCondition = Conditions.Condition.ParceJSON(bbar.GetJSON("condition", "{\"type\":\"newer\"}"));
                res.wheelieBarData = WheelieBarData.Parse(bbar);
            }
            else
            {
                res.wheelieBarCondition = new Conditions.Newer();
            }



            // Animation torques are required. roll and pitch default to 1.5 and 2.2 and are scaled
            // by 1000, so the defaults give (1500, 2200).
            var animTorques = physics.GetArray("animTorq", 10);
            if (animTorques.Count == 0)
            {
                throw new Exception("animTorq " + res.model);
            }

            res.animationTorquesList = new List<AnimationTorquesVariant>(animTorques.Count);
            for (int i = 0; i < animTorques.Count; i++)
            {
                var element = animTorques[i] as Dictionary<string, object>;
                var variant = new AnimationTorquesVariant();
                variant.torque.Set(element.GetFloat("roll",1.5f) * 1000, element.GetFloat("pitch",2.2f) * 1000);

                variant.condition = Conditions.Condition.ParceJSON(element.GetJSON("condition", "{\"type\":\"always\"}"));
                res.animationTorquesList.Add(variant);
            }


        }
        /// <summary>
        /// Reads cockpit camera, hands, pilot, blowoff and particle collider data. Every block
        /// except blowoff throws when GetJSON yields null for it.
        /// </summary>
        private static void ParseEffects(Dictionary<string, object> root, CarPrefab res)
        {
            var effects = root.GetJSON("effects");

            #region cockpit camera
            var camera = effects.GetJSON("cptCam");
            if (camera == null)
            {
                throw new Exception("CockpitCamera osition undefined. " + res.model);
            }

            res._cockpitCameraPosition.position = new Vector3(camera.GetFloat("posX"), camera.GetFloat("posY"), camera.GetFloat("posZ"));
            // The three curves give x offset, y offset and pitch as functions of acceleration.
            res._cockpitCameraPosition.xOffsetByAccel = camera.GetCurve("accelX");
            res._cockpitCameraPosition.yOffsetByAccel = camera.GetCurve("accelY");
            res._cockpitCameraPosition.pitchByAccel = camera.GetCurve("accelP");

            #endregion
            #region cockpit hands
            var hands = effects.GetJSON("cptHand");
            if (hands == null)
            {
                throw new Exception("Hands position undefined. " + res.model);
            }

            // Hand, steering wheel and gear lever data are all taken from the single cptHand
            // object.
            res._cockpitHandsParams.position = new Vector3(hands.GetFloat("posX"), hands.GetFloat("posY"), hands.GetFloat("posZ"));
            res._cockpitHandsParams.swPosition = new Vector3(hands.GetFloat("swX"), hands.GetFloat("swY"), hands.GetFloat("swZ"));
            res._cockpitHandsParams.swAngle = hands.GetFloat("swD");
            res._cockpitHandsParams.swRadius = hands.GetFloat("swR");
            res._cockpitHandsParams.swHeight = hands.GetFloat("swH");
            res._cockpitHandsParams.girth = hands.GetFloat("girth");
            res._cockpitHandsParams.swRoll = hands.GetFloat("swA");
            res._cockpitHandsParams.gbxPosition = new Vector3(hands.GetFloat("gbX"), hands.GetFloat("gbY"), hands.GetFloat("gbZ"));

            var pilot = effects.GetJSON("pltShrd");
            if (pilot == null)
            {
                throw new Exception("Pilot data undefined. " + res.model);
            }
            // Only a position is read for the pilot.
            res._pilotParams.position = new Vector3(pilot.GetFloat("posX"), pilot.GetFloat("posY"), pilot.GetFloat("posZ"));

            #endregion

            #region blowoff
            // Blowoff may be missing. An empty object then stands in, and the id comes from GetInt
            // on it.
            var jsonBlow = effects.GetJSON("blowoff", "{}");
            var varBlowoff = new BlowoffVariants();
            varBlowoff.variant.id = (DB.Cars.Effects.BlowoffID)jsonBlow.GetInt("id");
            varBlowoff.condition = DB.Conditions.Condition.ParceJSON(jsonBlow.GetJSON("condition", "{\"type\":\"always\"}"));
            // Exactly one variant is stored, so GetBlowoffParams checks a single condition.
            res._blowoffVariants = new BlowoffVariants[] { varBlowoff };
            #endregion
            #region particle collider
            var particleCl = effects.GetJSON("prtCldr");
            if (particleCl == null)
            {
                throw new Exception("Particle Collider data undefined. " + res.model);
            }

            // posX/posZ and sizeX/sizeZ are packed into the x and y of Vector2s.
            res._particleCollider.position = new Vector2(particleCl.GetFloat("posX"), particleCl.GetFloat("posZ"));
            res._particleCollider.size = new Vector2(particleCl.GetFloat("sizeX"), particleCl.GetFloat("sizeZ"));

            #endregion
        }




        /// <summary>
        /// Places each upgrade at the index given by its own id, so the list order in the JSON does
        /// not matter. With the default maxIndex of 30, the array has 31 slots (ids 0 to 30). A
        /// larger id throws IndexOutOfRangeException, and a repeated id keeps the last one.
        /// </summary>
        private static void ParseUpgrades(Dictionary<string, object> root, CarPrefab res)
        {
            var upgr = root.GetJSON("upgrades");

            var upgrArray = upgr.GetArray("list", 10);

            var count = upgr.GetInt("maxIndex", 30);

            res.upgradesList = new UpgradeDesc[count + 1];

            for (int i = 0; i < upgrArray.Count; i++)
            {
                var jsonItem = upgrArray.GetJSON(i);
                var desc = UpgradeDesc.ParseJSON(jsonItem);
                res.upgradesList[desc.id] = desc;
            }
        }
        /// <summary>
        /// Maps each named slot in styling.slots to a StylingSlots index and builds that slot's
        /// variant array. Any slot left undefined is filled with just the base entry.
        /// </summary>
        private static void ParseStyling(Dictionary<string, object> root, CarPrefab res)
        {
            var styling = root.GetJSON("styling");


            // One inner array per StylingSlots value. _Count is used as the number of slots.
            res._stylingVariant = new StylingVariantDescription[(int)StylingSlots._Count][];

            #region styling variants
            var slots = styling.GetJSON("slots");

            foreach (var slotJSON in slots)
            {
                // The starting value is always replaced by a case below or left behind by the
                // throw for an unknown key.
                StylingSlots slotId = StylingSlots.backBumber;
                switch (slotJSON.Key)
                {
                    case "frontBumber": slotId = StylingSlots.frontBumber; break;
                    case "frontLight": slotId = StylingSlots.frontLight; break;
                    case "hood": slotId = StylingSlots.hood; break;
                    case "backBumber": slotId = StylingSlots.backBumber; break;
                    case "backLight": slotId = StylingSlots.backLight; break;
                    case "skirt": slotId = StylingSlots.skirt; break;
                    case "spoiler": slotId = StylingSlots.spoiler; break;
                    case "decoration": slotId = StylingSlots.decor; break;
                    default: throw new Exception("Unknown part " + slotJSON.Key);
                }

                var variantsList = slotJSON.Value as List<object>;
                // One extra element is reserved so the base entry sits at 0. For example, two JSON
                // variants give an array of length 3.
                var variantsArray = new StylingVariantDescription[variantsList.Count + 1];
                variantsArray[0] = new StylingVariantDescription(); // base install

                for (int i = 0; i < variantsList.Count; i++)
                {
                    var element = variantsList[i] as Dictionary<string, object>;
                    var variant = new StylingVariantDescription();
                    variant.variantId = element.GetInt("variant");
                    variant.costSilver = element.GetInt("costSilver");
                    variant.costGold = element.GetInt("costGold");
                    variant.tier = element.GetInt("tier");
                    // JSON variant i is stored at i + 1, behind the base entry.
                    variantsArray[i + 1] = variant;
                }

                // A slot listed twice is only logged, and the later array replaces the earlier
                // one.
                if (res._stylingVariant[(int)slotId] != null)
                {
                    Debug.Log("Styling slot already definiton " + (int)slotId);
                }

                res._stylingVariant[(int)slotId] = variantsArray;
            }

            // Fills every slot the JSON did not mention. After this loop, no inner array is null
            // and each has at least the base entry.
            for (int i = 0; i < res._stylingVariant.Length; i++)
            {
                if (res._stylingVariant[i] == null)
                {
                    Debug.Log("Prefab " + res.model + " have no  styling slot definition " + i);
                    res._stylingVariant[i] = new StylingVariantDescription[] { new StylingVariantDescription() };
                }
            }
            #endregion
        }
        #endregion

        public string assetPath {get { return _assetPath; } }
        #region forces, axis, suspension, wheels
        /// <summary>
        /// Walks from the last entry to the first and returns the first whose condition passes, so
        /// later entries override earlier ones. If none pass, entry 0 is returned anyway. For
        /// example, entries [always, upgrade A] give entry 1 when A is installed and entry 0
        /// otherwise.
        /// </summary>
        public AxisParam GetBackAxis(Car targetCar)
        {
            DB.Conditions.Condition.varCurrentCar = targetCar;
            for (int i = backAxisList.Count - 1; i >= 0; i--)
            {
                var element = backAxisList[i];
                if (element.condition.Check())
                {
                    return element.param;
                }
            }
            return backAxisList[0].param;
        }
        /// <summary>
        /// Same last-match-wins search as GetBackAxis, over the forward axle list.
        /// </summary>
        public AxisParam GetForwardAxis(Car targetCar)
        {
            DB.Conditions.Condition.varCurrentCar = targetCar;
            for (int i = forwardAxisList.Count - 1; i >= 0; i--)
            {
                var element = forwardAxisList[i];
                if (element.condition.Check())
                {
                    return element.param;
                }
            }
            return forwardAxisList[0].param;
        }
        /// <summary>
        /// Last match wins, with entry 0 as the fallback. A configurable entry is returned with its
        /// min/max fields filled.
        /// </summary>
        public SuspensionParams GetBackSuspension(Car targetCar)
        {
            DB.Conditions.Condition.varCurrentCar = targetCar;
            for (int i = backSuspensionList.Count - 1; i >= 0; i--)
            {
                var element = backSuspensionList[i];
                if (element.condition.Check())
                {
                    return element.param;
                }
            }
            return backSuspensionList[0].param;

        }
        /// <summary>
        /// Same resolution as GetBackSuspension, over the forward list.
        /// </summary>
        public SuspensionParams GetForwardSuspension(Car targetCar)
        {
            DB.Conditions.Condition.varCurrentCar = targetCar;
            for (int i = forwardSuspensionList.Count - 1; i >= 0; i--)
            {
                var element = forwardSuspensionList[i];
                if (element.condition.Check())
                {
                    return element.param;
                }
            }
            return forwardSuspensionList[0].param;
        }
        /// <summary>
        /// The loop stops at i &gt; 0, so entry 0's condition is never evaluated. Entry 0 is
        /// returned whenever no later entry passes.
        /// </summary>
        public WheelParams GetBackWheel(Car targetCar)
        {
            DB.Conditions.Condition.varCurrentCar = targetCar;
            for (int i = backWheelsList.Count - 1; i > 0; i--)
            {
                var element = backWheelsList[i];
                if (element.condition.Check())
                {
                    return element.param;
                }
            }
            return backWheelsList[0].param;

        }
        /// <summary>
        /// Same search as GetBackWheel. Entry 0 of the forward list is the unconditional fallback.
        /// </summary>
        public WheelParams GetFrontWheel(Car targetCar)
        {
            DB.Conditions.Condition.varCurrentCar = targetCar;
            for (int i = forwardWheelsList.Count - 1; i > 0; i--)
            {
                var element = forwardWheelsList[i];
                if (element.condition.Check())
                {
                    return element.param;
                }
            }
            return forwardWheelsList[0].param;
        }
        /// <summary>
        /// Adds the grip of every passing entry. For example, 0.1 (always) plus 0.05 (upgrade)
        /// gives 0.15, and no passing entry gives 0.
        /// </summary>
        public float GetWheelsGrip(Car targetCar)
        {
            DB.Conditions.Condition.varCurrentCar = targetCar;
            float result = 0;

            for (int i = 0; i < gripVariants.Count; i++)
            {
                var element = gripVariants[i];
                if (element.condition.Check())
                {
                    result += element.grip;
                }
            }


            return result;

        }
        /// <summary>
        /// Starts from entry 0 without checking its condition. Each later passing entry is merged
        /// in with HeatingParams.Add.
        /// </summary>
        public HeatingParams GetWheelsHeating(Car targetCar)
        {
            DB.Conditions.Condition.varCurrentCar = targetCar;
            var result = heatingVariants[0].param;

            for (int i = 1; i < heatingVariants.Count; i++)
            {
                var element = heatingVariants[i];
                if (element.condition.Check())
                {
                    result.Add(element.param);
                }
            }


            return result;

        }
        #endregion
        #region engine torque curve
        /// <summary>
        /// Fills a seven-key torque curve over a normalised rpm axis from 0 to 1. Key 3 sits at the
        /// peak position, keys 1 and 2 lie between 0 and the peak, and keys 4 and 5 lie between the
        /// peak and 1. Each key's torque is min + (max - min) * value. The target curve is changed
        /// in place and returned.
        /// </summary>
        public AnimationCurve GetEngineCurve(AnimationCurve target, Car car)
        {
            AnimationCurve curve = target;
            // Positions are reset each call because the previous call replaced keys 1 to 5 with
            // shaped values. Only keys 0 and 6 stay fixed at 0 and 1.
            curveBasePositions[0] = 0;
            curveBasePositions[1] = 0.166f;
            curveBasePositions[2] = 0.333f;
            curveBasePositions[3] = 0.5f;
            curveBasePositions[4] = 0.666f;
            curveBasePositions[5] = 0.833f;
            curveBasePositions[6] = 1;
            // A new curve gets seven placeholder keys at 0.1 so the MoveKey calls below have
            // indices 0 to 6. A curve passed in needs at least seven keys for the same reason.
            if (curve == null)
            {
                curve = new AnimationCurve();
                for (int i = 0; i < curveBasePositions.Length; i++)
                {
                    curve.AddKey(new Keyframe(curveBasePositions[i], 0.1f));
                }

            }

            float rpmRatiosCutoff = car.engineCutoffRatios;

            // Locals are used so the upgrades applied below never change baseEngineParams.
            float curveMinTorque = baseEngineParams.minTorque;
            float curveMaxTorque = baseEngineParams.maxTorque;
            float curveShapePeak = baseEngineParams.shapePeak;
            float curveShapeLow = baseEngineParams.shapeLow;
            float curveShapeHigh = baseEngineParams.shapeHigh;

            curveBaseValues[0] = baseEngineParams.value_0;
            curveBaseValues[1] = baseEngineParams.value_1;
            curveBaseValues[2] = baseEngineParams.value_2;
            curveBaseValues[3] = baseEngineParams.value_3;
            curveBaseValues[4] = baseEngineParams.value_4;
            curveBaseValues[5] = baseEngineParams.value_5;
            curveBaseValues[6] = baseEngineParams.value_6;

            if (engineParamsModificator != null)
            {

                for (int i = 0; i < engineParamsModificator.Length; i++)
                {
                    var element = engineParamsModificator[i];
                    // Only upgrades the car has installed are applied, in list order. Mixing
                    // positive and negative shapePeak makes the order matter. From 0.5, applying
                    // +0.5 then -0.5 gives 0.375, while the reverse order gives 0.625.
                    if (car.GetUpgradeState(element.upgradeId))
                    {
                        // A positive shapePeak moves the peak toward 1 by that fraction. For
                        // example, Lerp(0.5, 1, 0.2) = 0.6.
                        if (element.shapePeak >= 0)
                        {
                            curveShapePeak = Mathf.Lerp(curveShapePeak, 1, element.shapePeak);
                        }
                        else
                        {
                            // A negative shapePeak pulls the peak toward 0 by its magnitude.
                            curveShapePeak = Mathf.Lerp(curveShapePeak, 0, -element.shapePeak);
                        }
                        // Shape, torque range and key values are plain additions on top of the
                        // base.
                        curveShapeLow += element.shapeLow;
                        curveShapeHigh += element.shapeHigh;
                        curveMinTorque += element.minTorque;
                        curveMaxTorque += element.maxTorque;

                        curveBaseValues[0] += element.value_0;
                        curveBaseValues[1] += element.value_1;
                        curveBaseValues[2] += element.value_2;
                        curveBaseValues[3] += element.value_3;
                        curveBaseValues[4] += element.value_4;
                        curveBaseValues[5] += element.value_5;
                        curveBaseValues[6] += element.value_6;
                    }
                }

            }


            // Keys 1 and 2 are scaled into the span left of the peak, and keys 4 and 5 into the
            // span right of it.
            float shapeRange2PeakLeft = curveShapePeak;
            float shapeRange2PeakRight = 1 - curveShapePeak;
            curveBasePositions[3] = curveShapePeak;


            // Positive shapeLow pulls keys 1 and 2 toward 0, and negative shapeLow pushes them
            // toward the peak. With peak 0.5: shapeLow 0 gives 0.165 and 0.33, shapeLow 0.5 gives
            // 0.0825 and 0.165, and shapeLow -0.5 gives 0.33 and 0.4125. Both branches agree at 0.
            if (curveShapeLow > 0)
            {
                curveBasePositions[1] = (1 - curveShapeLow) * 0.33f * shapeRange2PeakLeft;
                curveBasePositions[2] = (1 - curveShapeLow) * 0.66f * shapeRange2PeakLeft;

            }
            else
            {
                curveBasePositions[1] = (0.33f - curveShapeLow * 0.66f) * shapeRange2PeakLeft;
                curveBasePositions[2] = (0.66f - curveShapeLow * 0.33f) * shapeRange2PeakLeft;
            }

            // Positive shapeHigh pushes keys 4 and 5 toward 1, and negative shapeHigh pulls them
            // toward the peak. With peak 0.5: shapeHigh 0 gives 0.665 and 0.83, shapeHigh 0.5
            // gives 0.83 and 0.9125, and shapeHigh -0.5 gives 0.5825 and 0.665.
            if (curveShapeHigh > 0)
            {
                curveBasePositions[4] = (0.33f + curveShapeHigh * 0.66f) * shapeRange2PeakRight + curveShapePeak;
                curveBasePositions[5] = (0.66f + curveShapeHigh * 0.33f) * shapeRange2PeakRight + curveShapePeak;
            }
            else
            {
                curveBasePositions[4] = (1 + curveShapeHigh) * 0.33f * shapeRange2PeakRight + curveShapePeak;
                curveBasePositions[5] = (1 + curveShapeHigh) * 0.66f * shapeRange2PeakRight + curveShapePeak;
            }




            float deltaTorque = curveMaxTorque - curveMinTorque;



            for (int i = 0; i < curveBasePositions.Length; i++)
            {
                // Values act as fractions of the torque range. With min 100, max 300 and value
                // 0.5, the key's torque is 100 + 200 * 0.5 = 200.
                var torque = (curveMinTorque + deltaTorque * curveBaseValues[i]);
                curve.MoveKey(i, new Keyframe(curveBasePositions[i], torque));
            }

            return curve;
        }
        #endregion
        #region transmission, drive
        /// <summary>
        /// Last passing entry wins. There is no fallback, so the call throws when no condition
        /// passes.
        /// </summary>
        public TransmissionParams GetTransmissionParams(Car targetCar)
        {
            DB.Conditions.Condition.varCurrentCar = targetCar;
            for (int i = transmissionList.Count - 1; i >= 0; i--)
            {
                var element = transmissionList[i];
                if (element.condition.Check())
                {
                    return element.param;
                }
            }

            throw new Exception("Transmission params undefined");

        }
        /// <summary>
        /// Entry 0 is the unconditional base, and later passing entries are merged in with
        /// TransmissionTiming.Add. The list must hold at least one entry.
        /// </summary>
        public TransmissionTiming GetTransmissionTiming(Car targetCar)
        {
            DB.Conditions.Condition.varCurrentCar = targetCar;
            var timing = transmissionTimingList[0].param;
            for (int i = 1; i < transmissionTimingList.Count; i++)
            {
                var element = transmissionTimingList[i];
                if (element.condition.Check())
                {
                    timing.Add(element.param);
                }

            }

            return timing;
        }
        /// <summary>
        /// Sums the rpm of every passing entry and returns 0 when none pass. With the parser
        /// default alone, the result is 6500.
        /// </summary>
        public int GetDriveCutoff(Car targetCar)
        {
            DB.Conditions.Condition.varCurrentCar = targetCar;

            var cutoff = 0;
            for (int i = 0; i < driveCutoffParams.Count; i++)
            {
                var element = driveCutoffParams[i];
                if (element.condition.Check())
                {
                    cutoff += element.param.rpm;
                }
            }

            return cutoff;
        }
        /// <summary>
        /// Last passing entry wins. Ratios are already in the units produced by the parse-time
        /// conversion. Throws when nothing passes.
        /// </summary>
        public DriveRatios GetDriveRatios(Car targetCar)
        {
            DB.Conditions.Condition.varCurrentCar = targetCar;

            for (int i = driveRatiosParams.Count - 1; i >= 0; i--)
            {
                var element = driveRatiosParams[i];
                if (element.condition.Check())
                {
                    return element.param;
                }
            }
            throw new Exception("Drive ratios undefined");
        }
        /// <summary>
        /// When the gate fails, a default DriveNitrous is returned. Otherwise the result is enabled
        /// and the time and torque of all passing entries are added, so the backward loop order
        /// does not affect the sums. An empty list gives enabled with zero amounts.
        /// </summary>
        public DriveNitrous GetDriveNitrous(Car targetCar)
        {
            DB.Conditions.Condition.varCurrentCar = targetCar;
            if (!driveNitrous_Condition.Check())
            {
                return new DriveNitrous(); // enabled false
            }
            else
            {
                var result = new DriveNitrous();
                result.enabled = true;
                for (int i = driveNitrousParams.Count - 1; i >= 0; i--)
                {
                    var element = driveNitrousParams[i];
                    if (element.condition.Check())
                    {
                        var sub = element.param;
                        result.time += sub.time;
                        result.torque += sub.torque;
                    }
                }

                return result;
            }
        }
        /// <summary>
        /// Last passing entry wins, and the call throws when none pass.
        /// </summary>
        public DriveType GetDriveType(Car targetCar)
        {
            DB.Conditions.Condition.varCurrentCar = targetCar;
            for (int i = driveTypeParams.Count - 1; i >= 0; i--)
            {
                var element = driveTypeParams[i];
                if (element.condition.Check())
                {
                    return element.param;
                }
            }
            throw new Exception("Drive types undefined");
        }
        #endregion
        #region body offset, mass, wheelie bar
        /// <summary>
        /// Returns the sum of every passing massDelta, or 0 when nothing passes.
        /// </summary>
        public float GetBodyMass(Car targetCar)
        {
            DB.Conditions.Condition.varCurrentCar = targetCar;

            var mass = 0f;
            for (int i = 0; i < massList.Count; i++)
            {
                var element = massList[i];
                if (element.condition.Check())
                {
                    mass += element.massDelta;
                }
            }

            return mass;
        }
        /// <summary>
        /// Vector sum of every passing offset. For example, (0.1, 0.6) plus (0, -0.05) gives (0.1,
        /// 0.55).
        /// </summary>
        public Vector2 GetBodyMassCenter(Car targetCar)
        {
            DB.Conditions.Condition.varCurrentCar = targetCar;

            var res = Vector2.zero;
            for (int i = 0; i < massCenterList.Count; i++)
            {
                var element = massCenterList[i];
                if (element.condition.Check())
                {
                    res += element.offset;
                }
            }

            return res;
        }
        /// <summary>
        /// Only the condition is evaluated here. The bar data itself comes from GetWheelieBarData.
        /// </summary>
        public bool GetWheelieBarAvailable(Car targetCar)
        {
            DB.Conditions.Condition.varCurrentCar = targetCar;
            return wheelieBarCondition.Check();
        }
        /// <summary>
        /// Returns the same data for any car, and the argument is not used. It is the field's
        /// default when the JSON had no whBar block.
        /// </summary>
        public WheelieBarData GetWheelieBarData(Car targetCar)
        {
            return wheelieBarData;
        }

        #endregion
        #region styling
        /// <summary>
        /// Returns the stored jagged array itself, so writing into it changes this prefab's data.
        /// </summary>
        public StylingVariantDescription[][] stylingVariant { get { return _stylingVariant; } }
        /// <summary>
        /// Searches the slot's array from index 0, so the base entry is checked first and the
        /// lowest index wins when ids repeat. A slot outside the array throws
        /// IndexOutOfRangeException. An id not found throws an Exception naming slot and id.
        /// </summary>
        public StylingVariantDescription GetStylingVariant(int slot, int variantId)
        {
            foreach (var element in _stylingVariant[slot])
            {
                if (element.variantId == variantId)
                {
                    return element;
                }
            }

            throw new Exception("Styling wariant not found " + slot + ":" + variantId + " ");
        }
        #endregion

        #region upgrades
        /// <summary>
        /// Returns the array itself, indexed by upgrade id and including unused default slots.
        /// </summary>
        public UpgradeDesc[] GetUpgradesList() { return upgradesList; }
        /// <summary>
        /// An id at or past maxIndex + 1 throws IndexOutOfRangeException.
        /// </summary>
        public UpgradeDesc GetUpgrade(int id) { return upgradesList[id]; }
        #endregion
        #region effects
        public CockpitCameraParams cockpitCameraPosition { get { return _cockpitCameraPosition; } }
        public CockpitHandsParams cockpitHandsParams { get { return _cockpitHandsParams; } }
        public PilotParamsParams pilotParams { get { return _pilotParams; } }
        public ParticleCollider particleCollider { get { return _particleCollider; } }
        /// <summary>
        /// Last passing variant wins. When none pass, a BlowoffParams with BlowoffID.disabled is
        /// returned instead of throwing.
        /// </summary>
        public BlowoffParams GetBlowoffParams(Car targetCar)
        {
            DB.Conditions.Condition.varCurrentCar = targetCar;
            for (int i = _blowoffVariants.Length - 1; i >= 0; i--)
            {
                var element = _blowoffVariants[i];
                if (element.condition.Check())
                {
                    return element.variant;
                }
            }
            return new BlowoffParams(DB.Cars.Effects.BlowoffID.disabled);
        }
        #endregion
        #region car animation
        /// <summary>
        /// Last passing entry wins, returning (roll, pitch) already scaled by 1000. Throws when
        /// none pass.
        /// </summary>
        public Vector2 GerAnimationTorque(Car targetCar)
        {
            DB.Conditions.Condition.varCurrentCar = targetCar;
            for (int i = animationTorquesList.Count - 1; i >= 0; i--)
            {
                var element = animationTorquesList[i];
                if (element.condition.Check())
                {
                    return element.torque;
                }
            }
            throw new Exception("Animation Torques undefined");
        }
        #endregion
        #endregion
    }
}
