namespace DB
{
    /// <summary>
    /// A font named in the AssetsCach component's list, to be loaded ahead: its resource path
    /// and the font asset set in the inspector.
    /// </summary>
    [System.Serializable]
    public class FontCachInstance
    {
        public string path;
        public UnityEngine.Object asset;
    }
}
