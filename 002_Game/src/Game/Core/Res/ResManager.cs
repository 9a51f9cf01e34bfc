/*
 * Singleton that turns a resource spec into a Unity object. It hands out a clone of a pooled
 * prototype when one exists, and otherwise loads the spec's assets through ResLoader and passes
 * them to the spec's builder. Every result goes through Done, which checks the object against the
 * requested type, sets its active state and calls the caller's callback. Specs marked Prototyped
 * have the built object and its source assets cached in the ResPool. Awake sets the pool's create
 * and destroy hooks so that prototypes are parked inactive under this object's transform.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Object = UnityEngine.Object;

using Game.Core.Common;
using Game.Core.Asset;
using Game.Core.Async;

namespace Game.Core.Res
{
	public sealed class ResManager : SingletonBase<ResManager>
	{
		#region Inner Class

		/// <summary>
		/// Compares URIs by their string form, so two AssetUri instances naming the same asset
		/// count as one.
		/// </summary>
		private sealed class AssetUriEqualityComparer : EqualityComparer<AssetUri>
		{
			public override bool Equals(AssetUri uri1, AssetUri uri2)
			{
				return uri1.ToString() == uri2.ToString();
			}

			public override int GetHashCode(AssetUri uri)
			{
				return uri.ToString().GetHashCode();
			}
		}

		#endregion

		#region Member

		private ResPool _pool;

		private ResLoader _loader;

		#endregion

		#region Public Interface

		public delegate void CbAcquire<T>(T resObj, ResException resException, params object[] args) where T : Object;

		public ResPool Pool
		{
			get
			{
				return this._pool;
			}
		}

		public ResOp<T> Acquire<T>(ResSpecBase spec) where T : Object
		{
			// An op that already carries an error when created is returned without being executed;
			// callers read Error or ResObj from it.
			ResOp<T> resOp = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<ResOp<T>>(30f);
			if (resOp.Error == null)
			{
				resOp.Execute(new object[]
				{
					spec,
				});
			}
			return resOp;
		}

		public void Acquire<T>(ResSpecBase spec, ResManager.CbAcquire<T> cb, params object[] args) where T : Object
		{
			// On a pool hit the caller gets a new Instantiate copy and the prototype itself stays
			// in the pool; Done runs before Acquire returns.
			Object @object = this._pool.TryGetResPrototype(spec.Type, spec.GetUid());
			if (@object != null)
			{
				this.Done<T>(spec, cb, Object.Instantiate(@object), null, args);
			}
			else
			{
				this.LoadAndBuild<T>(spec, cb, args);
			}
		}

		public void Release(ResSpecBase spec)
		{
			this.Release(spec.Type, spec.GetUid());
		}

		public void Release(int type, string uid)
		{
			this._pool.Uncache(type, uid);
		}

		public void Release(int type)
		{
			this._pool.Uncache(type);
		}

		public void ReleaseAll()
		{
			this._pool.UncacheAll();
		}

		#endregion

		#region MonoBehaviour Interface

		private void Awake()
		{
			this._pool = new ResPool();
			this._pool.OnCreatePrototype = new ResPool.PrototypeCreater(this.OnCreatePrototype);
			this._pool.OnDestroyPrototype = new ResPool.PrototypeDestroyer(this.OnDestroyPrototype);
			this._loader = new ResLoader();
		}

		private void OnDestroy()
		{
			// While the game is shutting down the pool is not released and the fields keep their
			// references.
			if (GameRuntime.IsShuttingDown)
			{
				return;
			}
			this.ReleaseAll();
			this._pool = null;
			this._loader = null;
		}

		#endregion

		#region Private Implementation

		private void Done<T>(ResSpecBase spec, ResManager.CbAcquire<T> cb, Object resObj, ResException resException, object[] args) where T : Object
		{
			// An object of the wrong type is destroyed and replaced by a RESOURCE_CAST_ERROR, so
			// the callback then receives null together with that exception.
			if (resObj != null)
			{
				if (resObj is T)
				{
					ResUtil.TrySetActive(resObj, spec.Active);
				}
				else
				{
					resException = new ResException(ResExceptionNo.RESOURCE_CAST_ERROR, new object[]
					{
						resObj.GetType().ToString(),
						typeof(T).ToString()
					});
					ResUtil.Destroy(resObj);
					resObj = null;
				}
			}
			if (resException != null)
			{
				TitanUtil.Log.Error("{0}", new object[]
				{
					resException.ToString()
				});
			}
			// If the callback throws, the object handed to it is destroyed before the exception is
			// rethrown, so it is not left behind in the scene.
			try
			{
				if (cb != null)
				{
					cb((resObj != null) ? ((T)((object)resObj)) : null, resException, args);
				}
			}
			catch (Exception ex)
			{
				if (resObj != null)
				{
					ResUtil.Destroy(resObj);
				}
				throw ex;
			}
		}

		private void LoadAndBuild<T>(ResSpecBase spec, ResManager.CbAcquire<T> cb, params object[] args) where T : Object
		{
			// Duplicates are dropped so each asset is requested once. BuildFromAssets pairs
			// uris[j] with assetData[j], which relies on the loader returning data in request
			// order.
			AssetUri[] uris = this.FilterDuplicateUris(spec.GetUris());
			// The scene is captured now. If another scene is loaded by the time the assets arrive,
			// the result becomes an ASYNC_OP_ABORT error and nothing is built.
			Guid sceneUid = GameRuntime.LoadedSceneUid;
			string sceneName = GameRuntime.LoadedSceneName;
			this._loader.Load(uris, delegate (AssetData[] assetData, AssetException assetException, object[] loadArgs)
			{
				Object @object = null;
				ResException ex = null;
				if (sceneUid != GameRuntime.LoadedSceneUid)
				{
					ex = new ResException(ResExceptionNo.ASYNC_OP_ABORT, new object[]
					{
						sceneName,
						GameRuntime.LoadedSceneName
					});
				}
				else if (assetException != null)
				{
					ex = new ResException(ResExceptionNo.ASSET_LOAD_ERROR, new object[]
					{
						assetException.ToString()
					});
				}
				else
				{
					try
					{
						@object = this.BuildFromAssets(spec, uris, assetData);
					}
					catch (Exception ex2)
					{
						ex = new ResException(ResExceptionNo.RESOURCE_BUILD_ERROR, new object[]
						{
							ex2.ToString()
						});
					}
				}
				this.Done<T>(spec, cb, @object, ex, args);
			}, new object[0]);
		}

		private Object BuildFromAssets(ResSpecBase spec, AssetUri[] uris, AssetData[] assetData)
		{
			List<Object> list = new List<Object>();
			Dictionary<string, Object> dictionary = new Dictionary<string, Object>();
			for (int i = 0; i < assetData.Length; i++)
			{
				AssetData assetData2 = assetData[i];
				// A pooled asset prototype takes precedence over the freshly loaded asset, so a
				// build uses the same source object as resources already cached.
				Object @object = this._pool.TryGetAssetPrototype(assetData2.Uri);
				Object object2 = (@object != null) ? @object : assetData2.Asset;
				list.Add(object2);
				if (spec.Prototyped)
				{
					dictionary.Add(assetData2.Uri, object2);
				}
			}
			ResBuilderBase builder = spec.GetBuilder();
			builder.SetSpec(spec);
			for (int j = 0; j < list.Count; j++)
			{
				builder.SetAssetPrototype(uris[j], list[j]);
			}
			Object object3 = builder.Build();
			if (spec.Prototyped)
			{
				// The pool stores its own copy made through OnCreatePrototype, so object3,
				// returned to the caller, is separate from the cached prototype.
				this._pool.Cache(spec.Type, spec.GetUid(), object3, dictionary);
			}
			return object3;
		}

		private AssetUri[] FilterDuplicateUris(AssetUri[] uris)
		{
			ResManager.AssetUriEqualityComparer comparer = new ResManager.AssetUriEqualityComparer();
			HashSet<AssetUri> hashSet = new HashSet<AssetUri>(uris, comparer);
			uris = new AssetUri[hashSet.Count];
			hashSet.CopyTo(uris);
			return uris;
		}

		#endregion

		#region Instantiate Function

		private Object OnCreatePrototype(Object src)
		{
			Object @object;
			// CtrlBase objects are copied with their own Clone rather than Instantiate. Every
			// prototype is then placed under this manager and deactivated.
			if (src is CtrlBase)
			{
				@object = CtrlBase.Clone((CtrlBase)src);
			}
			else
			{
				@object = Object.Instantiate(src);
			}
			ResUtil.TrySetParent(@object, base.transform);
			ResUtil.TrySetActive(@object, false);
			return @object;
		}

		private void OnDestroyPrototype(Object proto)
		{
			// The prototype is detached from this manager's transform before it is destroyed.
			ResUtil.TrySetParent(proto, null);
			if (proto is CtrlBase)
			{
				((CtrlBase)proto).Destroy();
			}
			else
			{
				ResUtil.Destroy(proto);
			}
		}

		#endregion
	}
}
