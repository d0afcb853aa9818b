using LanteTra.UI;

namespace DB.GUI.Race.Achivements
{
    /// <summary>
    /// The race's achievement pop-ups share one atlas, loaded for the time of a race: Prepare when
    /// the race environment is built, Release when it is removed. Calls nest (a count), so the
    /// atlas is freed by the last Release.
    /// </summary>
    public static class Acivement
    {
        const string atlasPath = "texture/gui/atlas/raceAchivements/";
        const string atlasName = "raceAchivements";

        static int prepareCount;

        public static Atlas atlas
        {
            get;
            private set;
        }

        public static bool prepared
        {
            get { return prepareCount > 0; }
        }

        public static void Prepare()
        {
            if (prepareCount++ == 0)
                atlas = Atlas.LockTemporary(atlasPath, atlasName);
        }

        public static void Release()
        {
            if (prepareCount == 0)
                return;
            if (--prepareCount == 0)
            {
                Atlas.UnlockTemporary(atlasName);
                atlas = null;
            }
        }
    }
}
