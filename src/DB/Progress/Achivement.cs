/*
 * Keeps a static registry of achievements keyed by id; Load rebuilds it from a JSON list and Save
 * writes it back. Each entry is made by the Create factory, filled by ParceJSON and then given
 * Init, so a subclass's Init sees the restored reached flag. Subclasses extend ParceJSON and
 * ToJSON with their own fields and call OnReach to mark completion. Load must run before Save,
 * since only Load creates the dictionary.
 */
using LanteTra;
using LanteTra.Common;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace DB.Progress
{
    public class Achivement
    {
        public readonly AchivementId id;
        protected bool _reached;

        static Dictionary<AchivementId, Achivement> currentList;

        #region properties =====================================================================================

        public bool reached { get { return _reached; } }

        #endregion
        #region constructors =====================================================================================

        public Achivement(AchivementId id)
        {
            this.id = id;
        }

        #endregion

        #region interface =====================================================================================

        protected virtual void Init() { }
        protected virtual void OnReach()
        {
            _reached = true;
        }

        protected virtual void ParceJSON(Dictionary<string, object> root)
        {
            // Any nonzero "reached" value counts as reached. A missing key defaults to 0, which is
            // false.
            _reached = root.GetInt("reached", 0) == 0 ? false : true;

            if (_reached == true)
                Debug.Log("распарсили, и уже готово!");
        }






        protected virtual void ToJSON(StringBuilder stream)
        {
            // This writes bare key/value pairs without braces. Save wraps each entry, and
            // overrides append after the base with a leading comma.
            stream.Append("\"id\":").Append((int)id);
            stream.Append(",\"reached\":").Append(_reached ? 1 : 0);
        }

        /// <summary>
        /// Only test_1 maps to a class; every other id returns null.
        /// </summary>
        private static Achivement Create(AchivementId id)
        {
            Achivement a = null;

            switch (id)
            {
                case AchivementId.test_1: { a = new DB.Progress.Achivements.TestAchivements(); break; }

            }

            return a;
        }

        #endregion

        public static void Load(Dictionary<string, object> root)
        {
            // Replacing the dictionary discards entries from any earlier load.
            currentList = new Dictionary<AchivementId, Achivement>(20);

            List<object> arrray = root.GetArray("list");

            for (int i = 0; i < arrray.Count; i++)
            {
                Dictionary<string, object> item = arrray.GetJSON(i);

                AchivementId id = (AchivementId)item.GetInt("id", 0);
                Achivement a = Create(id);
                a.ParceJSON(item);
                a.Init();


                // A repeated id makes Dictionary.Add throw.
                AddAchivement(a);

            }

            // An empty list yields one unreached test achievement.
            if (arrray.Count == 0)
            {
                AddAchivement(new DB.Progress.Achivements.TestAchivements());
            }

        }

        static void AddAchivement(Achivement achivement)
        {
            currentList.Add(achivement.id, achivement);
        }

        public static void Save(StringBuilder stream)
        {
            stream.Append('{');
            stream.Append("\"list\":[");

            // A comma goes before every entry except the first, giving {"list":[{...},{...}]} in
            // dictionary enumeration order.
            bool isFirst = true;
            foreach (KeyValuePair<AchivementId, Achivement> kvp in currentList)
            {
                if (isFirst == true)
                    isFirst = false;
                else
                    stream.Append(',');

                stream.Append('{');
                kvp.Value.ToJSON(stream);
                stream.Append('}');
            }

            stream.Append(']');
            stream.Append('}');
        }

    }
}
