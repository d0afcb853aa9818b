namespace DB
{
    /// <summary>
    /// An atlas named in the AssetsCach component's list, to be loaded ahead: its resource path
    /// and the texture asset set in the inspector.
    /// </summary>
    [System.Serializable]
    public class AtlasCachInstance
    {
        public string path;
        public UnityEngine.Object asset;
    }
}
