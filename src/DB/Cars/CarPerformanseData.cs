/*
 * Plain data types for a car's tuning and looks. They cover the player settings for suspension,
 * tire pressure, nitro and gearbox, plus engine curve, heating, timing, gear ratio ranges and
 * styling records. CarSettings gathers the four settings structs: ParceJSON reads each section
 * with that struct's static Parce, and ToJSON writes it back with the same short keys, so a key
 * changed on one side must change on the other. GearboxSettingsRanges turns a car's base gear
 * ratios into one range per gear. GearboxSettingsRange.GetRatiosBySettings then maps a setting
 * onto that range, where -1 gives minRatios, 0 gives baseRatios and 1 gives maxRatios.
 */
using System.Collections.Generic;

using UnityEngine;

namespace DB.Cars
{
    using LanteTra;
    using LanteTra.Common;
    using System.Text;
    using System.Globalization;
    using DB.Cars.Effects;

    public struct BlowoffParams
    {
        public BlowoffID id;

        public BlowoffParams(BlowoffID id)
        {
            this.id = id;
        }
    }

    internal struct EngineCurveParams
    {
        public int upgradeId;

        /// <summary>
        /// Missing keys fall back to defaults: torque 60 to 160, peak 0.5, and zero for both sides
        /// and all seven lerp values. JSON names differ from field names: peakKoef fills shapePeak,
        /// sideLow and sideHigh fill shapeLow and shapeHigh, and lerp_n fills value_n. The torques
        /// are read with GetInt and stored in float fields.
        /// </summary>
        static public EngineCurveParams ParceJSON(Dictionary<string, object> root)
        {

            return new EngineCurveParams() {
                upgradeId = root.GetInt     ("upgrade", 0),

                minTorque = root.GetInt     ("minTorque", 60),
                maxTorque = root.GetInt     ("maxTorque", 160),

                shapePeak = root.GetFloat   ("peakKoef", 0.5f),
                shapeLow  = root.GetFloat   ("sideLow",  0),
                shapeHigh = root.GetFloat   ("sideHigh", 0),

                value_0   = root.GetFloat   ("lerp_0", 0),
                value_1   = root.GetFloat   ("lerp_1", 0),
                value_2   = root.GetFloat   ("lerp_2", 0),
                value_3   = root.GetFloat   ("lerp_3", 0),
                value_4   = root.GetFloat   ("lerp_4", 0),
                value_5   = root.GetFloat   ("lerp_5", 0),
                value_6   = root.GetFloat   ("lerp_6", 0),
            };
        }

        public float minTorque;
        public float maxTorque;

        public float shapeLow;
        public float shapePeak;
        public float shapeHigh;

        public float value_0;
        public float value_1;
        public float value_2;
        public float value_3;
        public float value_4;
        public float value_5;
        public float value_6;

        /// <summary>
        /// upgradeId is not included in the text.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Engine torque: {0}-{1} shape:{2} {3} {4}  values {5} {6} {7} {8} {9} {10} {11}",
                                    minTorque,
                                    maxTorque,
                                    shapeLow,
                                    shapePeak,
                                    shapeHigh,

                                    value_0,
                                    value_1,
                                    value_2,
                                    value_3,
                                    value_4,
                                    value_5,
                                    value_6
                );
        }
    }

    public struct HeatingParams
    {
        float _preheat;
        public int baseWidth;
        public float efficiency;

        /// <summary>
        /// efficiency defaults to 1 and preheat starts at 0.
        /// </summary>
        public HeatingParams(int width, float efficiency = 1.0f)
        {
            this.baseWidth = width;
            this.efficiency = efficiency;
            _preheat = 0;
        }

        /// <summary>
        /// preheat can only rise. A value not above the stored one is ignored, so setting 0.3 and
        /// then 0.2 leaves 0.3.
        /// </summary>
        public float preheat
        {
            get
            {
                return _preheat;
            }
            set
            {
                if (value > _preheat)
                {
                    _preheat = value;
                }
            }
        }

        /// <summary>
        /// Sums width and efficiency. The other value's preheat is not combined, so this instance
        /// keeps its own.
        /// </summary>
        public void Add(HeatingParams add)
        {
            baseWidth += add.baseWidth;
            efficiency += add.efficiency;
        }
    }

    public struct TransmissionTiming
    {
        public float min;
        public float max;

        /// <summary>
        /// Adds both bounds separately: {0.1, 0.3} plus {0.05, 0.1} gives {0.15, 0.4}.
        /// </summary>
        public void Add(TransmissionTiming add)
        {
            min += add.min;
            max += add.max;
        }
    };

    public class CarSettings
    {
        public SuspensionSettings suspension;
        public TirePressureSettings pressure;
        public NitroSettings nitro;
        public GearboxSettings gearbox;

        public CarSettings()
        {
        }
        
        /// <summary>
        /// Each section is parsed by its own struct. The keys here and inside each struct must
        /// match the ones ToJSON writes.
        /// </summary>
        public void ParceJSON(Dictionary<string, object> root)
        {
            var suspensionJson = root.GetJSON("susp", 10);
            suspension = SuspensionSettings.Parce(suspensionJson);

            var pressureJson = root.GetJSON("press", 10);
            pressure = TirePressureSettings.Parce(pressureJson);

            var nitroJson = root.GetJSON("nitro", 10);
            nitro = NitroSettings.Parce(nitroJson);

            var gearboxJson = root.GetJSON("gbx", 10);
            gearbox = GearboxSettings.Parce(gearboxJson);
        }

        /// <summary>
        /// Writes one compact object with the sections in the order susp, press, nitro, gbx.
        /// Default nitro, for example, comes out as "nitro":{"exp":0}.
        /// </summary>
        public void ToJSON(StringBuilder stream)
        {
            stream.Append('{');

            stream.Append("\"susp\":");
            suspension.ToJSON(stream);

            stream.Append(",\"press\":");
            pressure.ToJSON(stream);

            stream.Append(",\"nitro\":");
            nitro.ToJSON(stream);

            stream.Append(",\"gbx\":");
            gearbox.ToJSON(stream);

            stream.Append('}');
        }

        /// <summary>
        /// All four members are structs holding only floats, so the clone gets independent copies.
        /// A later change to either object does not affect the other.
        /// </summary>
        public CarSettings Clone()
        {
            return new CarSettings()
            {
                suspension  = suspension,
                pressure    = pressure,
                nitro       = nitro,
                gearbox     = gearbox
            };
        }

        /// <summary>
        /// Each section's Equals compares every float with exact ==. A null or non-CarSettings
        /// argument gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as CarSettings;
            if (other == null)
            {
                return false;
            }

            return suspension.Equals(other.suspension)
                && pressure.Equals(other.pressure)
                && gearbox.Equals(other.gearbox)
                && nitro.Equals(other.nitro);
        }

        /// <summary>
        /// Copies the values into this same instance, so every holder of a reference to it sees the
        /// new settings. A null source throws NullReferenceException before anything is copied.
        /// </summary>
        public void CopyFrom(CarSettings source)
        {
            suspension  = source.suspension;
            pressure    = source.pressure;
            nitro       = source.nitro;
            gearbox     = source.gearbox;
        }

        //****************************************
        static public CarSettings byDefault
        {
            // Builds a new instance on every read, so changing the result never alters later
            // defaults.
            get
            {
                return new CarSettings()
                {
                    suspension  = SuspensionSettings.byDefault,
                    pressure    = TirePressureSettings.byDefault,
                    nitro       = NitroSettings.byDefault,
                    gearbox     = GearboxSettings.byDefault
                };
            }
        }
    }

    public struct GearboxSettingsRange
    {
        public float minRatios;
        public float baseRatios;
        public float maxRatios;

        /// <summary>
        /// Interpolates linearly toward maxRatios for positive settings and toward minRatios for
        /// negative ones. With min 2.8, base 3.0 and max 3.4, a setting of 0.5 gives 3.2 and -0.5
        /// gives 2.9.
        /// </summary>
        public float GetRatiosBySettings(float settings)
        {
            return settings > 0
                    ? baseRatios + (maxRatios - baseRatios) * settings
                    : baseRatios - (minRatios - baseRatios) * settings;
        }

        /// <summary>
        /// maxRatios moves toward the previous gear's ratio and minRatios toward the next one's. A
        /// neighbour passed as 0 or less counts as missing, and that side falls back to 1.3 or 0.7
        /// times current. For example, pref 0, current 3.5 and next 2.0 give max 4.55 and min 2.78.
        /// </summary>
        public static GearboxSettingsRange CreateFromGears(float pref, float current, float next)
        {
            // Keeping this below half the gap stops neighbouring ranges from overlapping when
            // ratios descend. For gears 3.0 and 2.0, the first gear's min is 2.52 and the next
            // gear's max is 2.48.
            float sensevity = 0.48f;

            return new GearboxSettingsRange()
            {
                maxRatios   = pref > 0 ? current + (pref - current) * sensevity : current * 1.3f,
                baseRatios  = current,
                minRatios   = next > 0 ? current + (next - current) * sensevity : current * 0.7f
            };
        }
    }

    public struct GearboxSettingsRanges
    {
        public readonly GearboxSettingsRange gear_1;
        public readonly GearboxSettingsRange gear_2;
        public readonly GearboxSettingsRange gear_3;
        public readonly GearboxSettingsRange gear_4;
        public readonly GearboxSettingsRange gear_5;
        public readonly GearboxSettingsRange gear_6;

        public readonly GearboxSettingsRange final;

        public readonly int gearsCount;

        /// <summary>
        /// Slides a previous/current/next window over baseParams.gear_0 to gear_5, so field gear_1
        /// is built from baseParams.gear_0 and so on. The first gear has no previous ratio and the
        /// sixth has no next, so each uses the fallback on that side. All six ranges are built
        /// whatever gearsCount says.
        /// </summary>
        public GearboxSettingsRanges(TransmissionParams baseParams)
        {
            gearsCount  = baseParams.gearsCount;

            float pref    = 0;
            float current = baseParams.gear_0;
            float next    = baseParams.gear_1;

            gear_1 = GearboxSettingsRange.CreateFromGears(pref, current, next);

            pref      = current;
            current   = next;
            next      = baseParams.gear_2;

            gear_2 = GearboxSettingsRange.CreateFromGears(pref, current, next);

            pref      = current;
            current   = next;
            next      = baseParams.gear_3;

            gear_3 = GearboxSettingsRange.CreateFromGears(pref, current, next);

            pref      = current;
            current   = next;
            next      = baseParams.gear_4;

            gear_4 = GearboxSettingsRange.CreateFromGears(pref, current, next);

            pref      = current;
            current   = next;
            next      = baseParams.gear_5;

            gear_5 = GearboxSettingsRange.CreateFromGears(pref, current, next);

            pref      = current;
            current   = next;
            next      = 0;

            gear_6 = GearboxSettingsRange.CreateFromGears(pref, current, next);

            current   = baseParams.finalGear;

            // The final drive has no neighbours, so its range runs from 0.7 to 1.3 times the base:
            // 4.0 gives 2.8 to 5.2.
            final = GearboxSettingsRange.CreateFromGears(0, current, 0);
        }

        /// <summary>
        /// Zero-based. Any index outside 0 to 5, including a negative one, returns gear_6 instead
        /// of failing, and final cannot be reached through the indexer.
        /// </summary>
        public GearboxSettingsRange this[int index]
        {
            get
            {
                {
                    switch (index)
                    {
                        case 0: return gear_1;
                        case 1: return gear_2;
                        case 2: return gear_3;
                        case 3: return gear_4;
                        case 4: return gear_5;
                        case 5: return gear_6;
                    }

                    return gear_6;
                }
            }
        }
    }
    
    public struct GearboxSettings
    {
        public float gear_1;
        public float gear_2;
        public float gear_3;
        public float gear_4;
        public float gear_5;
        public float gear_6;

        public float final;
        
        /// <summary>
        /// Numbers are written with the invariant culture, so the decimal mark is always a dot.
        /// </summary>
        public void ToJSON(StringBuilder stream)
        {
            stream.Append('{');
            stream.Append("\"g1\":").Append(gear_1.ToString(CultureInfo.InvariantCulture));
            stream.Append(",\"g2\":").Append(gear_2.ToString(CultureInfo.InvariantCulture));
            stream.Append(",\"g3\":").Append(gear_3.ToString(CultureInfo.InvariantCulture));
            stream.Append(",\"g4\":").Append(gear_4.ToString(CultureInfo.InvariantCulture));
            stream.Append(",\"g5\":").Append(gear_5.ToString(CultureInfo.InvariantCulture));
            stream.Append(",\"g6\":").Append(gear_6.ToString(CultureInfo.InvariantCulture));
            stream.Append(",\"f\":").Append(final.ToString(CultureInfo.InvariantCulture));

            stream.Append('}');
        }

        /// <summary>
        /// Every missing key reads as 0, which matches byDefault.
        /// </summary>
        public static GearboxSettings Parce(Dictionary<string, object> root)
        {
            return new GearboxSettings()
            {
                gear_1 = root.GetFloat("g1", 0),
                gear_2 = root.GetFloat("g2", 0),
                gear_3 = root.GetFloat("g3", 0),
                gear_4 = root.GetFloat("g4", 0),
                gear_5 = root.GetFloat("g5", 0),
                gear_6 = root.GetFloat("g6", 0),

                final  = root.GetFloat("f", 0),

            };
        }

        static public GearboxSettings byDefault
        {
            get
            {
                return new GearboxSettings()
                {
                    gear_1 = 0,
                    gear_2 = 0,
                    gear_3 = 0,
                    gear_4 = 0,
                    gear_5 = 0,
                    gear_6 = 0,

                    final = 0
                };
            }
        }

        /// <summary>
        /// Exact float comparison on all six gears and the final ratio.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is GearboxSettings)
            {
                var other = (GearboxSettings)obj;
                return gear_1   == other.gear_1
                    && gear_2   == other.gear_2
                    && gear_3   == other.gear_3
                    && gear_4   == other.gear_4
                    && gear_5   == other.gear_5
                    && gear_6   == other.gear_6

                    && final    == other.final;
            }
            return false;
        }

        /// <summary>
        /// Zero-based like the ranges indexer, but here any index outside 0 to 5 throws on both get
        /// and set. final has no index.
        /// </summary>
        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0:     return gear_1;
                    case 1:     return gear_2;
                    case 2:     return gear_3;
                    case 3:     return gear_4;
                    case 4:     return gear_5;
                    case 5:     return gear_6;
                }

                throw new System.Exception("GEarIndex overflow " + index);
            }

            set
            {
                switch (index)
                {
                    case 0:     gear_1 = value; break;
                    case 1:     gear_2 = value; break;
                    case 2:     gear_3 = value; break;
                    case 3:     gear_4 = value; break;
                    case 4:     gear_5 = value; break;
                    case 5:     gear_6 = value; break;

                    default:
                        throw new System.Exception("GEarIndex overflow " + index);
                }
            }

        }
    };

    public struct NitroSettings
    {
        public float expenditure;

        public void ToJSON(StringBuilder stream)
        {
            stream.Append('{');
            stream.Append("\"exp\":").Append(expenditure.ToString(CultureInfo.InvariantCulture));
            stream.Append('}');
        }

        /// <summary>
        /// A missing exp key reads as 0, the same as byDefault.
        /// </summary>
        public static NitroSettings Parce(Dictionary<string, object> root)
        {
            return new NitroSettings()
            {
                expenditure = root.GetFloat("exp", 0)
            };
        }

        static public NitroSettings byDefault
        {
            get
            {
                return new NitroSettings()
                {
                    expenditure = 0
                };
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is NitroSettings)
            {
                var other = (NitroSettings)obj;
                return expenditure == other.expenditure;
            }

            return false;
        }
    }

    public struct SuspensionSettings
    {
        public float lengthBack;
        public float lengthFrwd;
        public float strokeBack;
        public float strokeFrwd;
        public float stiffnesBack;
        public float stiffnesFrwd;

        /// <summary>
        /// Stiffness is written under fb and ff, because sb and sf already hold the stroke. Parce
        /// reads the same pairs.
        /// </summary>
        public void ToJSON(StringBuilder stream)
        {
            stream.Append('{');
            stream.Append("\"lb\":").Append(lengthBack.ToString(CultureInfo.InvariantCulture));
            stream.Append(",\"lf\":").Append(lengthFrwd.ToString(CultureInfo.InvariantCulture));
            stream.Append(",\"sb\":").Append(strokeBack.ToString(CultureInfo.InvariantCulture));
            stream.Append(",\"sf\":").Append(strokeFrwd.ToString(CultureInfo.InvariantCulture));
            stream.Append(",\"fb\":").Append(stiffnesBack.ToString(CultureInfo.InvariantCulture));
            stream.Append(",\"ff\":").Append(stiffnesFrwd.ToString(CultureInfo.InvariantCulture));

            stream.Append('}');
        }

        public static SuspensionSettings Parce(Dictionary<string, object> root)
        {
            return new SuspensionSettings()
            {
                lengthBack  = root.GetFloat("lb", 0),
                lengthFrwd  = root.GetFloat("lf", 0),
                strokeBack  = root.GetFloat("sb", 0),
                strokeFrwd  = root.GetFloat("sf", 0),
                stiffnesBack= root.GetFloat("fb", 0),
                stiffnesFrwd= root.GetFloat("ff", 0)
            };
        }

        static public SuspensionSettings byDefault
        {
            get
            {
                return new SuspensionSettings()
                {
                    lengthBack      = 0,
                    lengthFrwd      = 0,
                    strokeBack      = 0,
                    strokeFrwd      = 0,
                    stiffnesBack    = 0,
                    stiffnesFrwd    = 0
                };
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is SuspensionSettings)
            {
                var other = (SuspensionSettings)obj;
                return lengthBack   == other.lengthBack
                    && lengthFrwd   == other.lengthFrwd
                    && strokeBack   == other.strokeBack
                    && strokeFrwd   == other.strokeFrwd
                    && stiffnesBack == other.stiffnesBack
                    && stiffnesFrwd == other.stiffnesFrwd;
            }
            return false;
        }
    };

    public struct TirePressureSettings
    {
        public float pressure;

        public void ToJSON(StringBuilder stream)
        {
            stream.Append('{');
            stream.Append("\"press\":").Append(pressure.ToString(CultureInfo.InvariantCulture));
            stream.Append('}');
        }

        /// <summary>
        /// A missing press key reads as 0, the same as byDefault.
        /// </summary>
        public static TirePressureSettings Parce(Dictionary<string, object> root)
        {
            return new TirePressureSettings()
            {
                pressure    = root.GetFloat("press", 0)
            };
        }

        static public TirePressureSettings byDefault
        {
            get
            {
                return new TirePressureSettings()
                {
                    pressure    = 0
                };
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is TirePressureSettings)
            {
                var other = (TirePressureSettings)obj;
                return pressure == other.pressure;
            }

            return false;
        }
    };


    public class CarStyling
    {
        public int[] currentStyling;

        public int paintBody;

		public int paintWheels;
		public int paintWheels2;

		public int wheelModel;
		public int wheelModel2;

		public DB.Cars.Aero.Aerography aerography;

        public CarStyling()
        {
            // Eight slots, the same number of names StylingVariantDescription.GetSlotName knows.
            currentStyling = new int[8];
        }

        public static CarStyling Parse(Dictionary<string, object> root)
        {
            var result = new CarStyling();

            var currentArray = root.GetArray("currentVariants", -1);
            if (currentArray != null)
            {
                var count = currentArray.Count;
                // At most eight entries are read, one for each slot.
                if (count > result.currentStyling.Length)
                {
                    count = result.currentStyling.Length;
                }

                // Slots past the array's length keep 0. Three entries, for example, fill slots 0
                // to 2 only.
                for (var cn = 0; cn < count; ++cn)
                {
                    result.currentStyling[cn] = currentArray.GetInt(cn, 0);
                }
            }
            else
            {
                // With no array, all eight slots are set to 0.
                for (var cn = 0; cn < result.currentStyling.Length; cn ++)
                {
                    result.currentStyling[cn] = 0;
                }
            }

            result.paintBody    = root.GetInt("paintBody", 0);
			result.paintWheels	= root.GetInt("paintWheel", 0);
			// paintWheel must be read first, because a missing paintWheel2 falls back to the value
			// already read.
			result.paintWheels2	= root.GetInt("paintWheel2", result.paintWheels);

			result.aerography   = Aero.Aerography.ParseJSON(root.GetJSON("aerography", -1));

			// wheel defaults to 1. A missing wheel2 falls back to whatever wheel got, so this
			// order must hold.
			result.wheelModel	= root.GetInt("wheel", 1);
			result.wheelModel2	= root.GetInt("wheel2", result.wheelModel);

            return result;
        }
    }

    public struct StylingVariantDescription
	{
		public int variantId;
		public int costSilver;
		public int costGold;
		public int tier;

		/// <summary>
		/// Returns the text key for slots 0 to 7 and an empty string for any other index.
		/// </summary>
		public static string GetSlotName(int index)
		{
			switch (index)
			{
			case 0:
				return "bodyStyling.slot.frontBumber";

			case 1:
				return "bodyStyling.slot.frontLight";

			case 2:
				return "bodyStyling.slot.hood";

			case 3:
				return "bodyStyling.slot.skirt";

			case 4:
				return "bodyStyling.slot.backBumber";

			case 5:
				return "bodyStyling.slot.backLight";

			case 6:
				return "bodyStyling.slot.spoiler";

			case 7:
				return "bodyStyling.slot.decor";
			}

			return string.Empty;
		}
	}

	public struct PaintOpeningData
	{
		public readonly int collectionCount;
		public readonly PaintPartition partition;

		public readonly int silver;
		public readonly int gold;

		/// <summary>
		/// The count argument is stored as collectionCount. All fields are readonly, so they are
		/// fixed once built.
		/// </summary>
		public PaintOpeningData(PaintPartition partition, int count, int silver, int gold)
		{
			this.partition = partition;
			this.collectionCount = count;

			this.silver	= silver;
			this.gold	= gold;
		}
	}
}
