/*
 * Defines two paint types, a skid smoke and sound effect, and the styling unlock store for each
 * car prefab. Each paint's Prepare creates or reuses a material on a fixed cached shader. Each
 * paint's CloneParamsTo copies its own fields before the base copy. SkidSmokeEmitter runs a timed
 * updater whose completion calls StopEmmit. Styling keeps static state: Load fills the slot
 * bitmasks and the opening thresholds, Init picks the current partition and subscribes to
 * collection changes, and Save writes the bitmasks back as JSON.
 */
using System;
using System.Collections.Generic;
using LanteTra;
using LanteTra.Common;
using UnityEngine;
using Resources = UnityEngine.Resources;
using Random = UnityEngine.Random;

namespace DB.Cars
{
    public class Paint_Chrome : Paint
    {
        public Paint_Chrome(Color baseColor)
        {
            _type = MaterialShader.chrome;
            this.baseColor = baseColor;
        }

        /// <summary>
        /// The first call creates a material from cached shader 6. Later calls keep that material
        /// object and only set its shader again, then push baseColor before the base preparation.
        /// </summary>
        public override void Prepare()
        {
            if (material == null)
            {
                _material = new Material(shaderCach[6]);
            }
            else
            {
                _material.shader = shaderCach[6];
            }
            material.SetColor("_baseColor", baseColor);

            base.Prepare();
        }

        public override Paint Clone()
        {
            Paint_Chrome ins = new Paint_Chrome(baseColor);
            CloneParamsTo(ins);
            return ins;
        }

        /// <summary>
        /// Precondition: target must be a Paint_Chrome, since the as-cast gives null for any other
        /// type and the next line dereferences it.
        /// </summary>
        protected override void CloneParamsTo(Paint target)
        {
            Paint_Chrome chrome = target as Paint_Chrome;
            chrome.baseColor = baseColor;
            base.CloneParamsTo(target);
        }
    }

    public class Paint_Anodized : Paint
    {
        private string textureName;
        public Paint_Anodized(string textureName, Color baseColor)
        {
            this.textureName = textureName;
            this.baseColor = baseColor;
        }

        /// <summary>
        /// Uses the same create-or-reuse pattern as Paint_Chrome, with cached shader 7. The two
        /// texture names locked here are the ones Remove releases.
        /// </summary>
        public override void Prepare()
        {
            if (material == null)
            {
                _material = new Material(shaderCach[7]);
            }
            else
            {
                _material.shader = shaderCach[7];
            }
            material.SetTexture("_Falloff", LockTexture(textureName));
            material.SetTexture("_noise", LockTexture("shared.noiseWB"));

            base.Prepare();
        }

        public override Paint Clone()
        {
            Paint_Anodized ins = new Paint_Anodized(textureName, baseColor);
            CloneParamsTo(ins);
            return ins;
        }

        /// <summary>
        /// Only textureName is copied here; baseColor reaches the clone through the constructor
        /// call in Clone. The target must be a Paint_Anodized.
        /// </summary>
        protected override void CloneParamsTo(Paint target)
        {
            Paint_Anodized chrome = target as Paint_Anodized;
            chrome.textureName = textureName;

            base.CloneParamsTo(target);
        }

        /// <summary>
        /// Releases the same two texture names that Prepare locks, but only while prepared is set,
        /// and then hands off to the base removal.
        /// </summary>
        public override void Remove()
        {
            if(prepared) {
                ReleaseTexture(textureName);
                ReleaseTexture("shared.noiseWB");
            }
            base.Remove();
        }
    }

    public class SkidSmokeEmitter
    {
        private Physic.Car.CarPhysic car;

        private GameObject emmiter;
        private GameObject emmiter2;
        private AudioSource audioSource;

        /// <summary>
        /// The prefab is loaded and instantiated, and that instance is cloned for the second
        /// emitter. Both emitters sit under the mass centre, 0.2 above the last contact points of
        /// suspensions 0 and 1, so suspensionPhysic needs at least two entries. Only the first
        /// emitter carries the sound.
        /// </summary>
        public SkidSmokeEmitter(Physic.Car.CarPhysic carPhysic)
        {
            car = carPhysic;
            emmiter = Resources.Load("misc/burnoutRand") as GameObject;
            emmiter = MonoBehaviour.Instantiate(emmiter) as GameObject;
            emmiter2 = MonoBehaviour.Instantiate(emmiter);

            var trans = emmiter.transform;
            trans.parent = carPhysic.car.massCenterTransform;
            trans.position = carPhysic.suspensionPhysic[0].lastContactPoint + Vector3.up * 0.2f;

            trans = emmiter2.transform;
            trans.parent = carPhysic.car.massCenterTransform;
            trans.position = carPhysic.suspensionPhysic[1].lastContactPoint + Vector3.up * 0.2f;

            AudioClip audioClip = CachManager.GetSound("race.tire_skid");

            audioSource = emmiter.AddComponent<AudioSource>();
            audioSource.clip = audioClip;
            audioSource.spread = 40;
            audioSource.minDistance = 40;
            audioSource.maxDistance = 45;
            audioSource.loop = true;
            audioSource.rolloffMode = AudioRolloffMode.Linear;
            audioSource.Play();

            // The lambda captures time and adds each dT to it. Volume is a 0.4 to 1.0 wobble
            // scaled by a factor that falls from 0.4 to 0.2 as time reaches 2.8; at time 0 that
            // gives 0.7 × 0.4 = 0.28. Pitch swings between 0.91 and 1.03.
            var time = 0f;
             
            new UpdatableObject((dT)=> {
                time += dT;
                if (audioSource) {
                    audioSource.volume = (0.7f + Mathf.Sin(time * 6) * 0.3f)*Mathf.Lerp(0.4f,0.2f, time / 2.8f);
                    audioSource.pitch = 0.97f + Mathf.Sin(time*8) * 0.06f;
                }
                }, 2.8f).Enable().onComplited = StopEmmit;
        }

        /// <summary>
        /// Destroying the AudioSource component makes the updater's Unity null check skip its
        /// writes. Both particle systems are then stopped.
        /// </summary>
        public void StopEmmit()
        {
            MonoBehaviour.Destroy(audioSource);
            emmiter.GetComponent<ParticleSystem>().Stop();
            emmiter2.GetComponent<ParticleSystem>().Stop();
        }
    }

    public struct StylingOpeningData
    {
        public readonly int tier;
        public readonly int collectionCount;

        public StylingOpeningData(int tier,int collectionCount)
        {
            this.tier = tier;
            this.collectionCount = collectionCount;
        }
    }

    public class Styling
    {
        static StylingOpeningData[] openingSequence;
        /// <summary>
        /// Index of the first partition whose threshold the current count has not reached. It
        /// equals openingSequence.Length once every threshold is reached.
        /// </summary>
        static int openedPartitionIndex;
        /// <summary>
        /// Maps a prefab id to its bitmask record. Load creates it, so every static accessor needs
        /// Load to have run.
        /// </summary>
        static Dictionary<int,Styling> state;

        /// <summary>
        /// Load must run before this because openingSequence is created there. If the collection
        /// count already reaches every threshold, the index is set past the last partition.
        /// </summary>
        public static void Init() {
            Events.Manager.onCollection_ItemCountChange += CollectionItemsChanged;
            var collectionCount = Progress.Collections.Storage.GetItems(Progress.Collections.CollectionItemID.styling).count;
            // With 50 collected items, the loop stops at index 3 (threshold 80). With 0 items it
            // stops at index 1, because threshold 0 is not greater than 0.
            openedPartitionIndex = openingSequence.Length;
            for(int i=0;i<openingSequence.Length; i++) {
                if (openingSequence[i].collectionCount> collectionCount) {
                    Debug.Log("Это нужный ! " + collectionCount + "   " + openingSequence[i].collectionCount);
                    openedPartitionIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Events for other collection items are ignored. Only the current partition is compared
        /// with the new count, so one event advances at most one partition and enqueues a reward
        /// for the index it leaves.
        /// </summary>
        static void CollectionItemsChanged(Events.Collection_ItemsContChange evnt) {
            if (evnt.item == Progress.Collections.CollectionItemID.styling) {
                Debug.Log("Aerograph count changed " + evnt.count + " -> " + evnt.delta);
                if (openedPartitionIndex >= openingSequence.Length) return;

                var partition = openingSequence[openedPartitionIndex];
                if (partition.collectionCount <= evnt.count) {
                    Activty.RewardAction.EnqueueRewards(new GUI.Race.RaceEnded.StylngOpened(openedPartitionIndex));
                    openedPartitionIndex++;
                }
            }
        }

        /// <summary>
        /// tier indexes openingSequence directly, so it must be 0..6. A tier is open when the
        /// collected count reaches its threshold or the account is gold. For example, tier 2 is
        /// open with 40 items and closed with 39 on a non-gold account.
        /// </summary>
        public static StylingCost GetTierOpenState(int tier) {            
            StylingCost cost;
            cost = new StylingCost();//по дефолту (приодит из внапы) закрыт

            var openState = openingSequence[tier];
            var total = Progress.Collections.Storage.GetItems(Progress.Collections.CollectionItemID.styling).count;

            cost.openningCount = openState.collectionCount;
            cost.openned = openState.collectionCount <= total;
            cost.openned |= Progress.PlayerState.accauntType == Progress.AccauntType.gold;

            return cost;
        }

        /// <summary>
        /// Progress fractions inside the current partition, before and after adding delta. For
        /// example, with prev 40, next 80, total 50 and delta 10, the result is 0.25 to 0.5. Once
        /// every partition is open, the last one is measured.
        /// </summary>
        public static Range GetProgressDelta(int delta) {
            var total = Progress.Collections.Storage.GetItems(Progress.Collections.CollectionItemID.styling).count;
            var index = Mathf.Min(openedPartitionIndex, openingSequence.Length - 1);
            var prev = index == 0 ? 0 : openingSequence[index-1].collectionCount;
            var target = delta + total;
            var length = openingSequence[index].collectionCount - prev;

            return new Range((total - prev) / (float)length, (target - prev) / (float)length);
        }

        /// <summary>
        /// Pairs the count after adding delta with the current partition's threshold, using the
        /// last partition once all are open. With 50 items, delta 10 and index 3, the result is
        /// (60, 80).
        /// </summary>
        public static Range GetCollectionCount(int delta) {
            var total = Progress.Collections.Storage.GetItems(Progress.Collections.CollectionItemID.styling).count;
            return new Range(delta + total, openingSequence[Mathf.Min(openedPartitionIndex, openingSequence.Length - 1)].collectionCount);
        }

        /// <summary>
        /// Each bougth entry is keyed by a prefab id as a decimal string and holds a list of slot
        /// masks. A null result leaves state empty, and int.Parse throws on a non-numeric key. The
        /// opening thresholds are rebuilt here as well.
        /// </summary>
        public static void Load(Dictionary<string, object> data) {
            state = new Dictionary<int, Styling>(30);
            var cont = data.GetJSON("bougth", -1);

            if (cont == null)
                cont = new Dictionary<string, object>(5);

            foreach (var i in cont) {
                var id = int.Parse(i.Key);
                var ins = new Styling();

                ins.ParseJSON(i.Value as List<object>);

                state[id] = ins;
            }

            openingSequence = new StylingOpeningData[]{
                new StylingOpeningData(0,0),
                new StylingOpeningData(1,5),
                new StylingOpeningData(2,40),
                new StylingOpeningData(3,80),
                new StylingOpeningData(4,130),
                new StylingOpeningData(5,190),
                new StylingOpeningData(6,260)
            };
        }

        /// <summary>
        /// Writes {"bougth":{"id":[...],...}} in dictionary order. first records that an entry was
        /// already written, so commas go only between entries. Records whose eight masks OR to zero
        /// are skipped, while a default record with every mask at 1 is still written.
        /// </summary>
        public static void Save(System.Text.StringBuilder stream) {
            stream.Append('{');
            stream.Append("\"bougth\":{");
            var first = false;

            foreach (var i in state) {
                var s = i.Value;

                if ((s._frontBumber | s._frontLight | s._hood | s._skirt | s._backBumber | s._spoiler | s._backLight | s._decor) != 0) {
                    if (first)
                        stream.Append(',');
                    first = true;
                    stream.Append('"').Append(i.Key).Append("\":");
                    s.SaveInstance(stream);
                }
            }
            stream.Append('}');
            stream.Append('}');
        }

        static Action<Events.Collection_ItemsContChange> abs;
        
        /// <summary>
        /// Each field is a bitmask of owned variants for one slot: bit n set means variant n is
        /// available. The default of 1 leaves only variant 0.
        /// </summary>
        ulong _frontBumber = 1;
        ulong _frontLight = 1;
        ulong _hood = 1;
        ulong _skirt = 1;
        ulong _backBumber = 1;
        ulong _backLight = 1;
        ulong _spoiler = 1;
        ulong _decor  = 1;

        /// <summary>
        /// Gold accounts get every bit set. A prefab with no record reports 1, the same as a fresh
        /// record.
        /// </summary>
        public static ulong GetAvailable(int prefab,StylingSlots slot) {
            if (Progress.PlayerState.accauntType == Progress.AccauntType.gold)
                return ulong.MaxValue;

            if (state.ContainsKey(prefab)) {
                var s = state[prefab];
                return s.GetAvailable(slot);
            }
            return 1;
        }

        /// <summary>
        /// Creates the prefab's record on first use, then ORs in the variant bit. A mask of 1 with
        /// variant 3 becomes 9 (binary 1001), and existing bits are never cleared.
        /// </summary>
        public static void SetAvailable(int prefab, StylingSlots slot, int variant) {
            Styling stylimg = null;

            if (state.ContainsKey(prefab)) {
                stylimg = state[prefab];
            } else {
                stylimg = new Styling();
                state[prefab] = stylimg;
            }

            stylimg.SetAvailable(slot, variant);
        }

        /// <summary>
        /// Only tier 0 has an effect, which is to set a progress flag.
        /// </summary>
        public static void UnlockTier(int tierIndex) {
            if (tierIndex == 0)
                Progress.GameProgress.SetFlag(Progress.ProgressFlag.__Legacy__partition_available_upgrade_styling_body);
        }

        /// <summary>
        /// The slot order here must match the indexes that ParseJSON reads.
        /// </summary>
        private void SaveInstance(System.Text.StringBuilder stream) {
            stream.Append('[');
            stream.Append(_frontBumber).Append(',');
            stream.Append(_frontLight).Append(',');
            stream.Append(_hood).Append(',');
            stream.Append(_skirt).Append(',');
            stream.Append(_backBumber).Append(',');
            stream.Append(_backLight).Append(',');
            stream.Append(_spoiler).Append(',');
            stream.Append(_decor);
            stream.Append(']');
        }

        /// <summary>
        /// A null list keeps every default, and a missing index falls back to 1.
        /// </summary>
        private void ParseJSON(List<object> list) {
            if (list == null) return;
            _frontBumber = list.GetUlong(0, 1ul);
            _frontLight = list.GetUlong(1, 1ul);
            _hood = list.GetUlong(2, 1ul);
            _skirt = list.GetUlong(3, 1ul);
            _backBumber = list.GetUlong(4, 1ul);
            _backLight = list.GetUlong(5, 1ul);
            _spoiler = list.GetUlong(6, 1ul);
            _decor = list.GetUlong(7, 1ul);
        }

        private ulong GetAvailable(StylingSlots slot) {
            switch (slot) {
                case StylingSlots.frontBumber:return _frontBumber;
                case StylingSlots.frontLight: return _frontLight;
                case StylingSlots.hood: return _hood;
                case StylingSlots.skirt: return _skirt;
                case StylingSlots.backBumber: return _backBumber;
                case StylingSlots.backLight: return _backLight;
                case StylingSlots.spoiler: return _spoiler;
                case StylingSlots.decor: return _decor;
            }
            return 0;
        }

        /// <summary>
        /// C# takes a ulong shift count modulo 64, so only variants 0..63 map to distinct bits. For
        /// an unmatched slot, GetAvailable gives 0, so the returned mask is just the variant bit
        /// and nothing is stored.
        /// </summary>
        private ulong SetAvailable(StylingSlots slot,int variant) {
            var current = GetAvailable(slot) | (1ul << variant);
            switch (slot) {
                case StylingSlots.frontBumber:_frontBumber = current;break;
                case StylingSlots.frontLight: _frontLight = current; break;
                case StylingSlots.hood: _hood = current;break;
                case StylingSlots.skirt: _skirt = current; break;
                case StylingSlots.backBumber: _backBumber = current; break;
                case StylingSlots.backLight: _backLight = current; break;
                case StylingSlots.spoiler: _spoiler = current; break;
                case StylingSlots.decor: _decor = current; break;
            }
            return current;
        }
    }
}
