/*
 * Keeps prototype copies of built resources keyed by an int type and a uid, plus prototypes of
 * their source assets keyed by URI. Each asset prototype counts the cached resources that use it.
 * The first use raises the AssetsManager ref count for that URI, and dropping to zero destroys the
 * prototype and lowers that count again. Prototypes are made and destroyed through replaceable
 * hooks that fall back to Object.Instantiate and Object.Destroy. Each prototype gets the
 * "(Prototype)" name suffix and is marked DontDestroyOnLoad.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

using Game.Core.Common;
using Game.Core.Asset;

namespace Game.Core.Res
{
	public sealed class ResPool
	{
		#region Constants

		private const string _RES_NAME_SUFFIX = "(Prototype)";

		#endregion

		#region Inner Class

		/// <summary>
		/// One cached resource prototype, together with the set of asset URIs pooled along with it.
		/// </summary>
		private class ResInfo
		{
			public Object Prototype
			{
				get;
				private set;
			}

			public HashSet<string> AssetUris
			{
				get;
				private set;
			}

			public ResInfo(Object proto, HashSet<string> uris)
			{
				this.Prototype = proto;
				this.AssetUris = uris;
			}
		}

		/// <summary>
		/// RefCount is the number of cached resources whose AssetUris contain this asset's URI.
		/// </summary>
		private class AssetInfo
		{
			public Object Prototype
			{
				get;
				private set;
			}

			public int RefCount
			{
				get;
				set;
			}

			public AssetInfo(Object proto)
			{
				this.Prototype = proto;
				this.RefCount = 0;
			}
		}

		#endregion

		#region Delegate

		public delegate Object PrototypeCreater(Object src);
		public delegate void PrototypeDestroyer(Object proto);

		#endregion

		#region Member

		private ResPool.PrototypeCreater _prototypeCreater;

		private ResPool.PrototypeDestroyer _prototypeDestroyer;

		private Dictionary<int, Dictionary<string, ResPool.ResInfo>> _resCache;

		private Dictionary<string, ResPool.AssetInfo> _assetCache;

		#endregion

		#region Public Interface

		public ResPool()
		{
			this._prototypeCreater = null;
			this._prototypeDestroyer = null;
			this._resCache = new Dictionary<int, Dictionary<string, ResInfo>>();
			this._assetCache = new Dictionary<string, ResPool.AssetInfo>();
		}

		public ResPool.PrototypeCreater OnCreatePrototype
		{
			get
			{
				if (this._prototypeCreater != null)
				{
					return this._prototypeCreater;
				}
				// With no hook set, each read returns a new default delegate rather than a stored
				// one.
				return new ResPool.PrototypeCreater((Object src) => { return Object.Instantiate(src); });
			}
			set
			{
				this._prototypeCreater = value;
			}
		}

		public ResPool.PrototypeDestroyer OnDestroyPrototype
		{
			get
			{
				if (this._prototypeDestroyer != null)
				{
					return this._prototypeDestroyer;
				}
				return new ResPool.PrototypeDestroyer((Object proto) => { Object.Destroy(proto); });
			}
			set
			{
				this._prototypeDestroyer = value;
			}
		}

		public void Cache(int type, string uid, Object resSrc, Dictionary<string, Object> assetSrcs)
		{
			this.CreateAndAddResPrototype(type, uid, resSrc, assetSrcs);
		}

		public void Uncache(int type, string uid)
		{
			this.DestroyAndRemoveResPrototype(type, uid);
		}

		public void Uncache(int type)
		{
			if (!this._resCache.ContainsKey(type))
			{
				return;
			}
			// The keys are copied first because Uncache(type, uid) removes entries from this same
			// dictionary, which would break a live enumeration.
			string[] array = new string[this._resCache[type].Keys.Count];
			this._resCache[type].Keys.CopyTo(array, 0);
			for (int i = 0; i < array.Length; i++)
			{
				this.Uncache(type, array[i]);
			}
		}

		public void UncacheAll()
		{
			// Uncache(type) only removes from the inner dictionaries, and each outer key already
			// exists, so the outer key set does not change while it is enumerated.
			foreach (int current in this._resCache.Keys)
			{
				this.Uncache(current);
			}
		}

		public Object TryGetResPrototype(int type, string uid)
		{
			ResPool.ResInfo resInfo = this.TryGetResInfo(type, uid);
			return (resInfo != null) ? resInfo.Prototype : null;
		}

		public Object TryGetAssetPrototype(string uri)
		{
			ResPool.AssetInfo assetInfo = this.TryGetAssetInfo(uri);
			return (assetInfo != null) ? assetInfo.Prototype : null;
		}

		#endregion

		#region Private Implementation

		private void CreateAndAddResPrototype(int type, string uid, Object resSrc, Dictionary<string, Object> assetSrcs)
		{
			Object @object = this.OnCreatePrototype(resSrc);
			@object.name = resSrc.name + "(Prototype)";
			Object.DontDestroyOnLoad(@object);
			ResPool.ResInfo resInfo = new ResPool.ResInfo(@object, new HashSet<string>(assetSrcs.Keys));
			ResPool.ResInfo resInfo2 = this.TryGetResInfo(type, uid);
			if (resInfo2 != null)
			{
				if (resInfo2.Prototype != null)
				{
					this.OnDestroyPrototype(resInfo2.Prototype);
				}
				// The URIs the new build still uses skip the release here and are re-created
				// below, where they are counted again, so the old build's count on them goes now.
				foreach (string current in resInfo.AssetUris)
				{
					if (resInfo2.AssetUris.Contains(current))
					{
						this._assetCache[current].RefCount--;
					}
				}
				// What remains are URIs the old build used and the new one does not; those are
				// released now. Example: old {a,b}, new {b,c}: b goes 1 to 0 above and back to 1
				// below, a drops to 0 and is destroyed, and c starts at 1 with a new AssetsManager
				// reference.
				resInfo2.AssetUris.ExceptWith(resInfo.AssetUris);
				foreach (string current in resInfo2.AssetUris)
				{
					this.DestroyAndRemoveAssetPrototype(current);
				}
			}
			foreach (string current2 in resInfo.AssetUris)
			{
				this.CreateAndAddAssetPrototype(current2, assetSrcs[current2]);
			}
			// The inner dictionary for this type exists because TryGetResInfo above creates it
			// when it is missing.
			this._resCache[type][uid] = resInfo;
		}

		private void CreateAndAddAssetPrototype(string uri, Object src)
		{
			Object @object = this.OnCreatePrototype(src);
			@object.name = src.name + "(Prototype)";
			Object.DontDestroyOnLoad(@object);
			ResPool.AssetInfo assetInfo = new ResPool.AssetInfo(@object);
			ResPool.AssetInfo assetInfo2 = this.TryGetAssetInfo(uri);
			if (assetInfo2 != null)
			{
				if (assetInfo2.Prototype != null)
				{
					this.OnDestroyPrototype(assetInfo2.Prototype);
				}
				// A replaced asset prototype keeps its count. The AssetsManager count is raised
				// only for a URI new to the pool, matching the single decrease when its count
				// reaches zero.
				assetInfo.RefCount = assetInfo2.RefCount;
			}
			else
			{
				SingletonBase<AssetsManager>.Instance.IncreaseAssetRefCount(uri);
			}
			assetInfo.RefCount++;
			this._assetCache[uri] = assetInfo;
		}

		private void DestroyAndRemoveResPrototype(int type, string uid)
		{
			ResPool.ResInfo resInfo = this.TryGetResInfo(type, uid);
			if (resInfo == null)
			{
				return;
			}
			if (resInfo.Prototype != null)
			{
				this.OnDestroyPrototype(resInfo.Prototype);
			}
			foreach (string current in resInfo.AssetUris)
			{
				this.DestroyAndRemoveAssetPrototype(current);
			}
			this._resCache[type].Remove(uid);
		}

		private void DestroyAndRemoveAssetPrototype(string uri)
		{
			ResPool.AssetInfo assetInfo = this.TryGetAssetInfo(uri);
			if (assetInfo == null)
			{
				return;
			}
			// The prototype and its AssetsManager reference are released only when no cached
			// resource still uses this URI.
			assetInfo.RefCount--;
			if (assetInfo.RefCount > 0)
			{
				return;
			}
			if (assetInfo.Prototype != null)
			{
				this.OnDestroyPrototype(assetInfo.Prototype);
			}
			this._assetCache.Remove(uri);
			SingletonBase<AssetsManager>.Instance.DecreaseAssetRefCount(uri);
		}

		private ResPool.ResInfo TryGetResInfo(int type, string uid)
		{
			if (!this._resCache.ContainsKey(type))
			{
				// As a side effect, looking up an unknown type adds an empty inner dictionary for
				// it; CreateAndAddResPrototype relies on that.
				this._resCache[type] = new Dictionary<string, ResPool.ResInfo>();
			}
			ResPool.ResInfo result;
			this._resCache[type].TryGetValue(uid, out result);
			return result;
		}

		private ResPool.AssetInfo TryGetAssetInfo(string uri)
		{
			ResPool.AssetInfo result;
			this._assetCache.TryGetValue(uri, out result);
			return result;
		}

		#endregion
	}
}
