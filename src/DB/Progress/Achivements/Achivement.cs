/*
 * Keeps a fixed set of achievement objects and mirrors each one's reached flag and progress to the
 * social service through Social_Controller. Load drops any earlier set and creates the three
 * concrete achievements. It registers each by enum id and by service id, then applies the saved
 * reached flags from the JSON list. Init must follow Load: it subscribes the unreached
 * achievements and asks the service for its list, which SincAchivements uses to correct local
 * state. Save writes the set back in the shape Load reads.
 */
using System;
using System.Collections.Generic;
using LanteTra.Common;
using LanteTra.Develop;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace DB.Progress.Achivements
{
    public abstract class Achivement
    {
        public readonly AchivementId id;
        /// <summary>
        /// Service-side identifier used for unlock and progress calls and as the key in
        /// achivementsBySocialId, so each subclass needs a distinct value or AddAchivement throws
        /// on the duplicate key.
        /// </summary>
        protected abstract string GPS_ID { get; }

        public Achivement(AchivementId id)
        {
            this.id = id;
        }

        public bool reached { get; private set; }

        /// <summary>
        /// Subclasses subscribe here to the events that drive them; Init calls it for unreached
        /// achievements, and SincAchivements calls it again when the service reports one as not
        /// completed.
        /// </summary>
        public virtual void BindEvents()
        {
        }

        protected virtual void UnbindEvents()
        {
        }

        protected void Reach()
        {
            reached = true;
            // A reached achievement stops listening, as Init and SincAchivements have it, so it is
            // unlocked once and not again on every later event.
            UnbindEvents();
            Social_Controller.active.Achivement_Unlock(GPS_ID, res => { });
        }

        public float progress { get; protected set; }
        protected void SetProgress(float progress)
        {
            this.progress = progress;
            // The fraction is sent as a rounded whole percent: 0.456 gives (int)(45.6 + 0.5) = 46.
            Social_Controller.active.Achivement_SetProgress(GPS_ID, (int)(progress * 100f + 0.5f), res => { });
        }

        protected virtual void ParceJSON(Dictionary<string, object> root)
        {
            // A missing "reached" key reads as 0, meaning not reached; overrides can read further
            // fields from the same entry.
            reached = root.GetInt("reached", 0) != 0;
            if (reached)
            {
                Debug.Log("распарсили, и уже готово!");
            }
        }

        /// <summary>
        /// Writes bare fields without braces, because Save wraps each call in {}; an override that
        /// adds fields must start each with a comma.
        /// </summary>
        protected virtual void ToJSON(System.Text.StringBuilder stream)
        {
            stream.Append("\"id\":").Append((int)id);
            stream.Append(",\"reached\":").Append(reached ? 1 : 0);
        }

        #region ----- STATIC -----
        private static List<Achivement>            achivementsList;
        private static Dictionary<AchivementId, Achivement> achivementsById;
        private static Dictionary<string, Achivement> achivementsBySocialId;

        public static void Load(Dictionary<string, object> root)
        {
            DevTools.Report("Load achivements", string.Empty, ReportLevel.log);
            // The achievements of a profile loaded before stop listening; the new ones replace them.
            if (achivementsList != null)
            {
                foreach (Achivement old in achivementsList)
                    old.UnbindEvents();
            }
            achivementsById = new Dictionary<AchivementId, Achivement>(50);
            achivementsBySocialId = new Dictionary<string, Achivement>(50);
            achivementsList = new List<Achivement>(50);

            AddAchivement(new Race.Winner());
            AddAchivement(new Race.Burnout());
            AddAchivement(new Resources.SixthSense());

            DevTools.Report("Created", string.Empty, ReportLevel.log);
            List<object> list = root.GetArray("list", 10);

            // Non-object entries are skipped, and a missing id reads as 0. Ids with no created
            // achievement are ignored, so such entries are not written by the next Save.
            for (int i = 0; i < list.Count; i++)
            {
                Dictionary<string, object> item = list.GetJSON(i);
                if (item == null)
                    continue;
                AchivementId id = (AchivementId)item.GetInt("id", 0);

                if (achivementsById.ContainsKey(id))
                {
                    Achivement achive = achivementsById[id];
                    if (achive != null)
                    {
                        achive.ParceJSON(item);
                    }
                    else
                    {
                        DevTools.Report("Is Null " + id, string.Empty, ReportLevel.log);
                    }
                }
            }

            DevTools.Report("Parsed!", string.Empty, ReportLevel.log);
        }

        /// <summary>
        /// The service's state wins in both directions. A completed service entry marks the local
        /// one reached and unbinds it without calling Reach, so no unlock is sent again. A local
        /// reached flag the service doesn't confirm is cleared and its events rebound. Unknown
        /// service ids are ignored.
        /// </summary>
        private static void SincAchivements(IAchievement[] achivements)
        {
            if (achivements == null)
            {
                Metrics.LogEvent("issue", new MetricEventParam("achivements", "SincDataNull"));
                return;
            }

            for (int i = 0; i < achivements.Length; i++)
            {
                IAchievement achievement = achivements[i];
                if (achivementsBySocialId.ContainsKey(achievement.id))
                {
                    Achivement achive = achivementsBySocialId[achievement.id];
                    if (achive != null)
                    {
                        if (!achive.reached && achievement.completed)
                        {
                            achive.reached = true;
                            achive.UnbindEvents();
                        }
                        else if (achive.reached && !achievement.completed)
                        {
                            achive.reached = false;
                            achive.BindEvents();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Load must run first, since it creates achivementsList; a null list throws here.
        /// </summary>
        public static void Init()
        {
            foreach (Achivement ach in achivementsList)
            {
                if (!ach.reached)
                {
                    ach.BindEvents();
                }
            }
            // The service's list settles which are reached (it answers once signed in).
            Social_Controller.active.Achivement_GetList(SincAchivements);
        }

        static Action<bool> aon;
        static Action<bool> aoo;

        private static void AddAchivement(Achivement achivement)
        {
            achivementsList.Add(achivement);
            achivementsById.Add(achivement.id, achivement);
            // Read once here so that the lookup by service id matches the id later used in Reach
            // and SetProgress.
            string gpsId = achivement.GPS_ID;

            achivementsBySocialId.Add(gpsId, achivement);

        }

        /// <summary>
        /// Produces {"list":[{"id":…,"reached":…},…]} in achivementsList order, the shape Load
        /// parses.
        /// </summary>
        public static void Save(System.Text.StringBuilder stream)
        {
            stream.Append('{');
            stream.Append("\"list\":[");

            for (int i = 0; i < achivementsList.Count; i++)
            {
                // A separator goes before every entry but the first, so an empty list yields
                // {"list":[]}.
                if (i != 0) stream.Append(',');
                Achivement achiv = achivementsList[i];
                stream.Append('{');
                achiv.ToJSON(stream);
                stream.Append('}');
            }

            stream.Append(']');
            stream.Append('}');
        }
        #endregion
    }
}
