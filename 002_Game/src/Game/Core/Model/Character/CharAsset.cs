/*
 * Holds one character's assets in two stages. The first stage is what to load: AssetUri entries
 * for body parts keyed by CharPartType, animation clips keyed by name and one optional animation
 * controller. The second is what has been loaded: AssetData entries under the same keys. Every
 * loaded entry takes a reference through AssetsManager.IncreaseAssetRefCount, and replacing or
 * unloading it gives that reference back, so the holder keeps one reference per loaded asset until
 * Unload. IsLoaded compares the two stages, and Clone builds a second holder that takes its own
 * references.
 */
using System.Collections.Generic;
using Game.Core.Asset;
using Game.Core.Common;

namespace Game.Core.Model.Character
{
    public sealed class CharAsset
    {
        /// <summary>
        /// Parts wanted for this character. AddPartToLoad overwrites any existing entry for the
        /// same part type.
        /// </summary>
        private Dictionary<CharPartType, AssetUri> _partsToLoad;
        /// <summary>
        /// Parts loaded so far. Each value carries one reference count taken in AddPartLoaded.
        /// </summary>
        private Dictionary<CharPartType, AssetData> _partsLoaded;

        private Dictionary<string, AssetUri> _animClipsToLoad;
        private Dictionary<string, AssetData> _animClipsLoaded;

        /// <summary>
        /// Null means there is no controller to load, and IsLoaded then ignores the controller.
        /// </summary>
        private AssetUri _animCtrllerToLoad;
        private AssetData _animCtrllerLoaded;

        public CharAsset(CharType charType, string charName)
        {
            CharType = charType;
            CharName = charName;

            _partsToLoad = new Dictionary<CharPartType, AssetUri>();
            _partsLoaded = new Dictionary<CharPartType, AssetData>();

            _animClipsToLoad = new Dictionary<string, AssetUri>();
            _animClipsLoaded = new Dictionary<string, AssetData>();

            _animCtrllerToLoad = null;
            _animCtrllerLoaded = null;
        }

        public CharType CharType { get; private set; }

        public string CharName { get; private set; }

        public int ResType
        {
            get { return 1; }
        }

        public string ResUid { get; set; }

        public bool HasPartToLoad(CharPartType partType)
        {
            return _partsToLoad.ContainsKey(partType);
        }

        public bool HasPartLoaded(CharPartType partType)
        {
            return _partsLoaded.ContainsKey(partType);
        }

        public void AddPartToLoad(CharPartType partType, AssetUri partUri)
        {
            _partsToLoad[partType] = partUri;
        }

        public void AddPartLoaded(CharPartType partType, AssetData partData)
        {
            // The previous data for the part type is released first, keeping one reference per
            // slot. Passing the same AssetData again lowers and then raises its count, leaving it
            // unchanged.
            if (IsPartLoaded(partType))
            {
                UnloadPart(partType);
            }

            SingletonBase<AssetsManager>.Instance.IncreaseAssetRefCount(partData);
            _partsLoaded[partType] = partData;
        }

        public AssetUri GetPartToLoad(CharPartType partType)
        {
            AssetUri partUri;
            // TryGetValue leaves null when the key is absent, so a missing part and a part stored
            // as null both throw.
            _partsToLoad.TryGetValue(partType, out partUri);
            if (partUri == null)
            {
                throw new CharException(16, partType);
            }
            return partUri;
        }

        public AssetData GetPartLoaded(CharPartType partType)
        {
            AssetData partData;
            _partsLoaded.TryGetValue(partType, out partData);
            if (partData == null)
            {
                throw new CharException(17, partType);
            }
            return partData;
        }

        public IEnumerable<KeyValuePair<CharPartType, AssetUri>> IteratePartsToLoad()
        {
            // Enumerated lazily over the live dictionary, so adding or removing entries while
            // iterating throws InvalidOperationException.
            foreach (var pair in _partsToLoad)
            {
                yield return pair;
            }
        }

        public IEnumerable<KeyValuePair<CharPartType, AssetData>> IteratePartsLoaded()
        {
            foreach (var pair in _partsLoaded)
            {
                yield return pair;
            }
        }

        public bool HasAnimClipToLoad(string animClipName)
        {
            return _animClipsToLoad.ContainsKey(animClipName);
        }

        public bool HasAnimClipLoaded(string animClipName)
        {
            return _animClipsLoaded.ContainsKey(animClipName);
        }

        public void AddAnimClipToLoad(string animClipName, AssetUri animClipUri)
        {
            // Overwrites any URI already set for the name.
            _animClipsToLoad[animClipName] = animClipUri;
        }

        public void AddAnimClipLoaded(string animClipName, AssetData animClipData)
        {
            // Uses the same release-then-acquire order as AddPartLoaded.
            if (IsAnimClipLoaded(animClipName))
            {
                UnloadAnimClip(animClipName);
            }

            SingletonBase<AssetsManager>.Instance.IncreaseAssetRefCount(animClipData);
            _animClipsLoaded[animClipName] = animClipData;
        }

        public AssetUri GetAnimClipToLoad(string animClipName)
        {
            AssetUri animClipUri;
            _animClipsToLoad.TryGetValue(animClipName, out animClipUri);
            if (animClipUri == null)
            {
                throw new CharException(18, animClipName);
            }
            return animClipUri;
        }

        public AssetData GetAnimClipLoaded(string animClipName)
        {
            AssetData animClipData;
            _animClipsLoaded.TryGetValue(animClipName, out animClipData);
            if (animClipData == null)
            {
                throw new CharException(19, animClipName);
            }
            return animClipData;
        }

        public IEnumerable<KeyValuePair<string, AssetUri>> IterateAnimClipsToLoad()
        {
            foreach (var pair in _animClipsToLoad)
            {
                yield return pair;
            }
        }

        public IEnumerable<KeyValuePair<string, AssetData>> IterateAnimClipsLoaded()
        {
            foreach (var pair in _animClipsLoaded)
            {
                yield return pair;
            }
        }

        public void SetAnimCtrllerToLoad(AssetUri animCtrllerUri)
        {
            _animCtrllerToLoad = animCtrllerUri;
        }

        public void SetAnimCtrllerLoaded(AssetData animCtrllerData)
        {
            // A controller already held is released before the new one's count is raised.
            if (IsAnimCtrllerLoaded())
            {
                UnloadAnimCtrller();
            }

            SingletonBase<AssetsManager>.Instance.IncreaseAssetRefCount(animCtrllerData);
            _animCtrllerLoaded = animCtrllerData;
        }

        public AssetUri GetAnimCtrllerToLoad()
        {
            // Unlike the part and clip getters, the controller getters return null instead of
            // throwing when nothing is set.
            return _animCtrllerToLoad;
        }

        public AssetData GetAnimCtrllerLoaded()
        {
            return _animCtrllerLoaded;
        }

        public bool IsLoaded()
        {
            // All checks are counts or null tests. The part counts must match and the clip counts
            // must match, and a controller is needed only if one was requested.
            if (!IsAllPartsLoaded())
            {
                return false;
            }

            if (!IsAllAnimClipsLoaded())
            {
                return false;
            }

            // 没有动作控制器不代表不是完备的形象数据
            if (_animCtrllerToLoad != null && !IsAnimCtrllerLoaded())
            {
                return false;
            }

            return true;
        }

        public void Unload()
        {
            // Releases every reference this holder took. The to-load entries are kept, so the same
            // URIs can be loaded again.
            UnloadAllParts();
            UnloadAllAnimClips();
            UnloadAnimCtrller();
        }

        public CharAsset Clone()
        {
            // The clone shares the same AssetUri and AssetData instances but fills itself through
            // AddPartLoaded and the other setters. Each loaded asset therefore gets a second
            // reference, which the clone's own Unload must release.
            CharAsset charAsset = new CharAsset(CharType, CharName);
            foreach (var pair in _partsToLoad)
            {
                charAsset.AddPartToLoad(pair.Key, pair.Value);
            }

            foreach (var pair in _partsLoaded)
            {
                charAsset.AddPartLoaded(pair.Key, pair.Value);
            }

            foreach (var pair in _animClipsToLoad)
            {
                charAsset.AddAnimClipToLoad(pair.Key, pair.Value);
            }

            foreach (var pair in _animClipsLoaded)
            {
                charAsset.AddAnimClipLoaded(pair.Key, pair.Value);
            }

            if (_animCtrllerToLoad != null)
            {
                charAsset.SetAnimCtrllerToLoad(_animCtrllerToLoad);
            }

            if (_animCtrllerLoaded != null)
            {
                charAsset.SetAnimCtrllerLoaded(_animCtrllerLoaded);
            }

            return charAsset;
        }

        private bool IsPartLoaded(CharPartType partType)
        {
            return _partsLoaded.ContainsKey(partType);
        }

        private bool IsAllPartsLoaded()
        {
            // Only the counts are compared, not the keys. Example: three parts to load and three
            // loaded gives true.
            return _partsToLoad.Count == _partsLoaded.Count;
        }

        private void UnloadPart(CharPartType partType)
        {
            if (!IsPartLoaded(partType))
            {
                return;
            }

            SingletonBase<AssetsManager>.Instance.DecreaseAssetRefCount(_partsLoaded[partType]);
            _partsLoaded.Remove(partType);
        }

        private void UnloadAllParts()
        {
            // Keys are copied first because UnloadPart removes entries from the dictionary being
            // walked.
            List<CharPartType> partTypeToUnload = new List<CharPartType>(_partsLoaded.Keys);
            for (int i = 0; i < partTypeToUnload.Count; ++i)
            {
                UnloadPart(partTypeToUnload[i]);
            }
        }

        private bool IsAnimClipLoaded(string animClipName)
        {
            return _animClipsLoaded.ContainsKey(animClipName);
        }

        private bool IsAllAnimClipsLoaded()
        {
            return _animClipsToLoad.Count == _animClipsLoaded.Count;
        }

        private void UnloadAnimClip(string animClipName)
        {
            if (!IsAnimClipLoaded(animClipName))
            {
                return;
            }

            SingletonBase<AssetsManager>.Instance.DecreaseAssetRefCount(_animClipsLoaded[animClipName]);
            _animClipsLoaded.Remove(animClipName);
        }

        private void UnloadAllAnimClips()
        {
            // Copies the keys for the same reason as UnloadAllParts.
            List<string> animClipsToUnload = new List<string>(_animClipsLoaded.Keys);
            for (int i = 0; i < animClipsToUnload.Count; ++i)
            {
                UnloadAnimClip(animClipsToUnload[i]);
            }
        }

        private bool IsAnimCtrllerLoaded()
        {
            return _animCtrllerLoaded != null;
        }

        private void UnloadAnimCtrller()
        {
            if (!IsAnimCtrllerLoaded())
            {
                return;
            }

            SingletonBase<AssetsManager>.Instance.DecreaseAssetRefCount(_animCtrllerLoaded);
            // Nulled after the release, so a second call returns early and does not release twice.
            _animCtrllerLoaded = null;
        }
    }
}
