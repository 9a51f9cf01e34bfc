/*
 * Tracks one audio type's clips in two name-keyed maps: the clips requested (name to AssetUri) and
 * the clips that have arrived (name to AssetData). A builder fills the requested map first, then
 * adds each clip as its load finishes. Every AddClipLoaded takes one reference in AssetsManager
 * and every UnloadClip gives one back, so the loaded map and the reference counts change together.
 * IsLoaded reports completion by comparing the sizes of the two maps, and Unload gives back every
 * held reference.
 */
using System.Collections.Generic;
using Game.Core.Asset;
using Game.Core.Common;

namespace Game.Core.Audio
{
    /// <summary>
    /// Audio asset groups the clips to load and the clips loaded for an audio type.
    /// Loaded clips keep a reference count in the assets manager until they are unloaded.
    /// </summary>
    public sealed class AudioAsset
    {
        /// <summary>
        /// Requested clips by name; AddClipToLoad overwrites an existing name, so each name appears
        /// once.
        /// </summary>
        private Dictionary<string, AssetUri> _clipsToLoad;
        /// <summary>
        /// Each entry here holds exactly one AssetsManager reference until UnloadClip removes it.
        /// </summary>
        private Dictionary<string, AssetData> _clipsLoaded;

        public AudioAsset(AudioType audioType)
        {
            AudioType = audioType;
            _clipsToLoad = new Dictionary<string, AssetUri>();
            _clipsLoaded = new Dictionary<string, AssetData>();
        }

        public AudioType AudioType
        {
            get;
            private set;
        }

        public bool HasClipToLoad(string clipName)
        {
            return _clipsToLoad.ContainsKey(clipName);
        }

        public bool HasClipLoaded(string clipName)
        {
            return _clipsLoaded.ContainsKey(clipName);
        }

        public void AddClipToLoad(string clipName, AssetUri clipUri)
        {
            _clipsToLoad[clipName] = clipUri;
        }

        public void AddClipLoaded(string clipName, AssetData clipData)
        {
            // Re-adding a name first releases the old entry's reference, so adding "a" twice
            // leaves one entry holding one reference.
            if (IsClipLoaded(clipName))
            {
                UnloadClip(clipName);
            }

            // The reference is taken before the entry is stored, matching UnloadClip, which
            // releases before removing.
            SingletonBase<AssetsManager>.Instance.IncreaseAssetRefCount(clipData);
            _clipsLoaded[clipName] = clipData;
        }

        public AssetUri GetClipToLoad(string clipName)
        {
            // Unlike TryGetClipToLoad, this throws NoClipToLoad with the clip name when the name
            // is absent.
            AssetUri clipToLoad = TryGetClipToLoad(clipName);
            if (clipToLoad == null)
            {
                throw new AudioException(AudioException.NoClipToLoad, clipName);
            }

            return clipToLoad;
        }

        public AssetData GetClipLoaded(string clipName)
        {
            AssetData clipLoaded = TryGetClipLoaded(clipName);
            if (clipLoaded == null)
            {
                throw new AudioException(AudioException.NoClipLoaded, clipName);
            }

            return clipLoaded;
        }

        public AssetUri TryGetClipToLoad(string clipName)
        {
            AssetUri clipToLoad;
            // TryGetValue leaves the default on a miss, so an absent name returns null.
            _clipsToLoad.TryGetValue(clipName, out clipToLoad);
            return clipToLoad;
        }

        public AssetData TryGetClipLoaded(string clipName)
        {
            AssetData clipLoaded;
            _clipsLoaded.TryGetValue(clipName, out clipLoaded);
            return clipLoaded;
        }

        public int CountClipsToLoad()
        {
            return _clipsToLoad.Count;
        }

        public int CountClipsLoaded()
        {
            return _clipsLoaded.Count;
        }

        /// <summary>
        /// Enumeration is lazy over the live dictionary; adding or unloading clips while iterating
        /// makes the enumerator throw.
        /// </summary>
        public IEnumerable<KeyValuePair<string, AssetUri>> IterateClipsToLoad()
        {
            foreach (KeyValuePair<string, AssetUri> pair in _clipsToLoad)
            {
                yield return pair;
            }
        }

        public IEnumerable<KeyValuePair<string, AssetData>> IterateClipsLoaded()
        {
            foreach (KeyValuePair<string, AssetData> pair in _clipsLoaded)
            {
                yield return pair;
            }
        }

        public bool IsLoaded()
        {
            if (!IsAllClipsLoaded())
            {
                return false;
            }

            return true;
        }

        public void Unload()
        {
            UnloadAllClips();
        }

        /// <summary>
        /// Loaded clips go through AddClipLoaded, so the clone takes its own references and must be
        /// unloaded separately from this asset.
        /// </summary>
        public AudioAsset Clone()
        {
            AudioAsset clone = new AudioAsset(AudioType);

            foreach (KeyValuePair<string, AssetUri> pair in _clipsToLoad)
            {
                clone.AddClipToLoad(pair.Key, pair.Value);
            }

            foreach (KeyValuePair<string, AssetData> pair in _clipsLoaded)
            {
                clone.AddClipLoaded(pair.Key, pair.Value);
            }

            return clone;
        }

        private bool IsClipLoaded(string clipName)
        {
            return _clipsLoaded.ContainsKey(clipName);
        }

        private bool IsAllClipsLoaded()
        {
            // Only counts are compared: 3 requested and 3 loaded gives true without matching
            // names, and 0 and 0 also gives true.
            return _clipsToLoad.Count == _clipsLoaded.Count;
        }

        private void UnloadClip(string clipName)
        {
            // An absent name returns early, so unloading twice never releases a reference twice.
            if (!IsClipLoaded(clipName))
            {
                return;
            }

            SingletonBase<AssetsManager>.Instance.DecreaseAssetRefCount(_clipsLoaded[clipName]);
            _clipsLoaded.Remove(clipName);
        }

        private void UnloadAllClips()
        {
            // Keys are copied first because UnloadClip removes entries, and removing while
            // enumerating the dictionary's own keys would throw.
            List<string> clipNames = new List<string>(_clipsLoaded.Keys);

            int i; for (i = 0; i < clipNames.Count; ++i)
            {
                UnloadClip(clipNames[i]);
            }
        }
    }


}
