using System;
using System.Collections.Generic;
using System.Text;
using LanteTra.Common;
using UnityEngine;

namespace DB.Cars
{
    /// <summary>
    /// A car paint: a sample of the paint library (its id is saved with the car's styling) and the
    /// material it is drawn with. Cars never use a library sample itself but a Clone of it, which
    /// owns its material; Prepare builds the material, Remove destroys it. The static part holds
    /// the library and which paint partitions the player has unlocked.
    /// Sample ids: partition * 100 + index in the partition; 1000 is the glass.
    /// </summary>
    public class Paint
    {
        public const int GLASS_SAMPLE = 1000;

        protected static Shader[] shaderCach;

        static readonly string[] shaderNames = new string[]
        {
            "cars/paint_gloss",
            "cars/paint_metallic",
            "cars/paint_pearl",
            "cars/paint_matte",
            "cars/paint_carbon",
            "cars/glass",
            "cars/paint_chrome",
            "cars/paint_anodized",
        };

        int _sample;
        PaintPartition _partition;
        protected MaterialShader _type;
        protected Color baseColor;
        protected Material _material;
        bool _prepared;
        bool forWheels;

        public Texture _cubemap;
        Texture aerographyTexture;

        public Paint()
        {
            _type = MaterialShader.gloss;
            baseColor = Color.white;
        }

        public Paint(int sample, PaintPartition partition, MaterialShader type, Color baseColor)
        {
            _sample = sample;
            _partition = partition;
            _type = type;
            this.baseColor = baseColor;
        }

        public int sample { get { return _sample; } }
        public PaintPartition paintPartition { get { return _partition; } }
        public MaterialShader type { get { return _type; } }
        public Color color { get { return baseColor; } }
        public Material material { get { return _material; } }
        protected bool prepared { get { return _prepared; } }

        /// <summary>
        /// Builds the material when there is none yet (derived paints make their own first) and
        /// sets colour, reflection and vinyl texture on it.
        /// </summary>
        public virtual void Prepare()
        {
            if (_material == null)
            {
                if (shaderCach == null)
                    PrepareShaders();
                _material = new Material(shaderCach[(int)_type]);
                _material.name = "paint " + _sample + (forWheels ? " wheels" : "");
            }

            _material.SetColor("_baseColor", baseColor);
            if (_cubemap != null)
                _material.SetTexture("_Cube", _cubemap);
            if (aerographyTexture != null)
                _material.SetTexture("_aerography", aerographyTexture);

            _prepared = true;
        }

        /// <summary>
        /// A copy with its own (not yet prepared) material.
        /// </summary>
        public virtual Paint Clone()
        {
            var result = new Paint();
            CloneParamsTo(result);
            return result;
        }

        protected virtual void CloneParamsTo(Paint target)
        {
            target._sample = _sample;
            target._partition = _partition;
            target._type = _type;
            target.baseColor = baseColor;
            target.forWheels = forWheels;
            target._cubemap = _cubemap;
            target.aerographyTexture = aerographyTexture;
        }

        /// <summary>
        /// Marks the paint as the wheels' paint (the disks carry their own wheel data).
        /// </summary>
        public Paint PrepareToWheels()
        {
            forWheels = true;
            return this;
        }

        /// <summary>
        /// Takes over what the car had given the paint it replaces: reflection and vinyl texture.
        /// </summary>
        public void Replace(Paint old)
        {
            if (old == null || old == this)
                return;
            if (_cubemap == null)
                _cubemap = old._cubemap;
            if (aerographyTexture == null)
                aerographyTexture = old.aerographyTexture;
            forWheels = old.forWheels;
        }

        /// <summary>
        /// Drops the references to resources the car shares with the paint (they are not
        /// destroyed: other paints still use them).
        /// </summary>
        public void ReleaseResource()
        {
            _cubemap = null;
            aerographyTexture = null;
        }

        public virtual void Remove()
        {
            if (_material != null)
            {
                UnityEngine.Object.Destroy(_material);
                _material = null;
            }
            _prepared = false;
        }

        public void SetCubemap(Texture cubemap)
        {
            _cubemap = cubemap;
            if (_material != null)
                _material.SetTexture("_Cube", cubemap);
        }

        public void SetAerography(Texture texture)
        {
            aerographyTexture = texture;
            if (_material != null)
                _material.SetTexture("_aerography", texture);
        }

        #region textures
        static Dictionary<string, Texture> lockedTextures = new Dictionary<string, Texture>();
        static Dictionary<string, int> lockCount = new Dictionary<string, int>();

        /// <summary>
        /// Loads a paint texture (Resources "textures/paint/&lt;name&gt;") and counts its users;
        /// each LockTexture needs one ReleaseTexture with the same name.
        /// </summary>
        protected Texture LockTexture(string name)
        {
            Texture texture;
            if (!lockedTextures.TryGetValue(name, out texture))
            {
                texture = Resources.Load<Texture2D>("textures/paint/" + name);
                lockedTextures[name] = texture;
                lockCount[name] = 0;
            }
            lockCount[name]++;
            return texture;
        }

        protected void ReleaseTexture(string name)
        {
            int count;
            if (!lockCount.TryGetValue(name, out count))
                return;
            count--;
            if (count > 0)
            {
                lockCount[name] = count;
                return;
            }
            lockCount.Remove(name);
            lockedTextures.Remove(name);
        }
        #endregion

        #region library
        static Dictionary<int, Paint> samples;
        static Dictionary<PaintPartition, List<Paint>> partitions;

        public static void PrepareShaders()
        {
            shaderCach = new Shader[shaderNames.Length];
            for (int i = 0; i < shaderNames.Length; i++)
                shaderCach[i] = Shader.Find(shaderNames[i]);
        }

        static void AddSample(PaintPartition partition, MaterialShader type, params Color[] colors)
        {
            var list = new List<Paint>(colors.Length);
            for (int i = 0; i < colors.Length; i++)
            {
                int id = (int)partition * 100 + i;
                Paint paint;
                switch (type)
                {
                    case MaterialShader.chrome: paint = new Paint_Chrome(colors[i]); break;
                    case MaterialShader.anodized: paint = new Paint_Anodized("anodized_" + i, colors[i]); break;
                    default: paint = new Paint(); paint._type = type; paint.baseColor = colors[i]; break;
                }
                paint._sample = id;
                paint._partition = partition;
                samples[id] = paint;
                list.Add(paint);
            }
            partitions[partition] = list;
        }

        static void InitLibrary()
        {
            if (samples != null)
                return;
            samples = new Dictionary<int, Paint>(64);
            partitions = new Dictionary<PaintPartition, List<Paint>>(10);

            AddSample(PaintPartition.standart, MaterialShader.gloss,
                new Color(0.9f, 0.9f, 0.9f), new Color(0.05f, 0.05f, 0.05f), new Color(0.75f, 0.08f, 0.08f),
                new Color(0.1f, 0.2f, 0.7f), new Color(0.95f, 0.8f, 0.1f), new Color(0.1f, 0.55f, 0.2f));
            AddSample(PaintPartition.polish, MaterialShader.gloss,
                new Color(1f, 0.45f, 0f), new Color(0.55f, 0f, 0.6f), new Color(0f, 0.7f, 0.8f), new Color(0.9f, 0.2f, 0.5f));
            AddSample(PaintPartition.mate, MaterialShader.matte,
                new Color(0.2f, 0.2f, 0.2f), new Color(0.35f, 0.4f, 0.3f), new Color(0.6f, 0.55f, 0.45f), new Color(0.15f, 0.2f, 0.35f));
            AddSample(PaintPartition.matallic, MaterialShader.metallic,
                new Color(0.7f, 0.72f, 0.75f), new Color(0.3f, 0.05f, 0.05f), new Color(0.05f, 0.15f, 0.35f), new Color(0.4f, 0.35f, 0.1f));
            AddSample(PaintPartition.pearl, MaterialShader.pearl,
                new Color(0.95f, 0.93f, 0.88f), new Color(0.6f, 0.8f, 0.9f), new Color(0.9f, 0.7f, 0.8f));
            AddSample(PaintPartition.chamelion, MaterialShader.pearl,
                new Color(0.3f, 0.1f, 0.6f), new Color(0.1f, 0.5f, 0.4f), new Color(0.6f, 0.3f, 0.1f));
            AddSample(PaintPartition.anodized, MaterialShader.anodized,
                new Color(0.8f, 0.1f, 0.1f), new Color(0.1f, 0.3f, 0.8f), new Color(0.7f, 0.6f, 0.1f));
            AddSample(PaintPartition.chrome, MaterialShader.chrome,
                new Color(0.9f, 0.9f, 0.92f), new Color(0.85f, 0.7f, 0.3f));

            var glass = new Paint(GLASS_SAMPLE, PaintPartition.glass, MaterialShader.glass, new Color(0.1f, 0.12f, 0.15f, 0.6f));
            samples[GLASS_SAMPLE] = glass;
            partitions[PaintPartition.glass] = new List<Paint> { glass };
        }

        /// <summary>
        /// The library paint with this id; an unknown id gives the first standard paint, so old
        /// saves still load.
        /// </summary>
        public static Paint GetSample(int sample)
        {
            InitLibrary();
            Paint paint;
            if (samples.TryGetValue(sample, out paint))
                return paint;
            Debug.LogWarning("Unknown paint sample " + sample);
            return samples[0];
        }

        /// <summary>
        /// The library paints of one partition, in display order.
        /// </summary>
        public static List<Paint> GetPartitionSamples(PaintPartition partition)
        {
            InitLibrary();
            List<Paint> list;
            return partitions.TryGetValue(partition, out list) ? list : new List<Paint>();
        }
        #endregion

        #region unlocking
        static HashSet<PaintPartition> unlocked = new HashSet<PaintPartition> { PaintPartition.standart };
        static PaintOpeningData[] openingSequence;
        static int openedPartitionIndex;

        static void InitOpeningSequence()
        {
            if (openingSequence != null)
                return;
            // Cumulative paint-collection counts that open each partition, with its shop prices.
            openingSequence = new PaintOpeningData[]
            {
                new PaintOpeningData(PaintPartition.standart, 0, 500, 5),
                new PaintOpeningData(PaintPartition.polish, 5, 1000, 10),
                new PaintOpeningData(PaintPartition.mate, 30, 1500, 15),
                new PaintOpeningData(PaintPartition.matallic, 70, 2500, 20),
                new PaintOpeningData(PaintPartition.pearl, 120, 4000, 30),
                new PaintOpeningData(PaintPartition.chamelion, 180, 6000, 40),
                new PaintOpeningData(PaintPartition.anodized, 250, 8000, 50),
            };
        }

        public static bool IsUnlocked(PaintPartition partition)
        {
            return unlocked.Contains(partition) || Progress.PlayerState.accauntType == Progress.AccauntType.gold;
        }

        public static void UnlockPartition(PaintPartition partition)
        {
            unlocked.Add(partition);
        }

        /// <summary>
        /// Load must come first. Finds the first partition the collection has not reached yet and
        /// watches the collection for the next one.
        /// </summary>
        public static void Init()
        {
            InitOpeningSequence();
            var count = Progress.Collections.Storage.GetItems(Progress.Collections.CollectionItemID.paints).count;
            openedPartitionIndex = openingSequence.Length;
            for (int i = 0; i < openingSequence.Length; i++)
            {
                if (openingSequence[i].collectionCount > count)
                {
                    openedPartitionIndex = i;
                    break;
                }
            }
            Events.Manager.onCollection_ItemCountChange -= CollectionItemsChanged;
            Events.Manager.onCollection_ItemCountChange += CollectionItemsChanged;
        }

        static void CollectionItemsChanged(Events.Collection_ItemsContChange evnt)
        {
            if (evnt.item != Progress.Collections.CollectionItemID.paints)
                return;
            if (openedPartitionIndex >= openingSequence.Length)
                return;

            var next = openingSequence[openedPartitionIndex];
            if (next.collectionCount <= evnt.count)
            {
                Activty.RewardAction.EnqueueRewards(new GUI.Rewards.PaintOpened((int)next.partition));
                openedPartitionIndex++;
            }
        }

        /// <summary>
        /// Progress inside the partition opening next, before and after adding delta items.
        /// </summary>
        public static Range GetProgressDelta(int delta)
        {
            InitOpeningSequence();
            var total = Progress.Collections.Storage.GetItems(Progress.Collections.CollectionItemID.paints).count;
            int index = Mathf.Min(openedPartitionIndex, openingSequence.Length - 1);
            var prev = index == 0 ? 0 : openingSequence[index - 1].collectionCount;
            var length = Mathf.Max(1, openingSequence[index].collectionCount - prev);
            return new Range((total - prev) / (float)length, (total + delta - prev) / (float)length);
        }

        /// <summary>
        /// The count after adding delta, and the count the next partition needs.
        /// </summary>
        public static Range GetCollectionCount(int delta)
        {
            InitOpeningSequence();
            var total = Progress.Collections.Storage.GetItems(Progress.Collections.CollectionItemID.paints).count;
            int index = Mathf.Min(openedPartitionIndex, openingSequence.Length - 1);
            return new Range(total + delta, openingSequence[index].collectionCount);
        }

        /// <summary>
        /// Reads {"open":[partition,...]}; standart is always open.
        /// </summary>
        public static void Load(Dictionary<string, object> data)
        {
            unlocked = new HashSet<PaintPartition> { PaintPartition.standart };
            if (data == null)
                return;
            var open = data.GetArray("open", -1);
            if (open == null)
                return;
            for (int i = 0; i < open.Count; i++)
                unlocked.Add((PaintPartition)open.GetInt(i, 0));
        }

        public static void Save(StringBuilder stream)
        {
            stream.Append("{\"open\":[");
            bool first = true;
            foreach (var partition in unlocked)
            {
                if (!first)
                    stream.Append(',');
                first = false;
                stream.Append((int)partition);
            }
            stream.Append("]}");
        }
        #endregion
    }
}
