/*
 * Unity component whose serialized arrays hold references, set in the Inspector, to font, atlas,
 * localization and other assets.
 */
using UnityEngine;

namespace DB
{
    public class AssetsCach : MonoBehaviour
    {
        [SerializeField]
        public FontCachInstance[] fontPrecach;

        [SerializeField]
        public AtlasCachInstance[] altlases;

        [SerializeField]
        public LocalizationCachInstance[] localization;

        [SerializeField]
        public Object[] other;
    }
}
