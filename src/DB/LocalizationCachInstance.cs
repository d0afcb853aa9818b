namespace DB
{
    /// <summary>
    /// A localisation text named in the AssetsCach component's list, to be loaded ahead: its resource path
    /// and the text asset set in the inspector.
    /// </summary>
    [System.Serializable]
    public class LocalizationCachInstance
    {
        public string path;
        public UnityEngine.Object asset;
    }
}
