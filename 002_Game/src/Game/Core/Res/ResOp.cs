/*
 * Async-op form of ResManager.Acquire. OnExecute requests the spec, and Done stores the object and
 * error before completing the base op. Failures raised by the op machinery itself are turned
 * lazily into a ResException. If the op is no longer managed when the resource arrives, the object
 * is destroyed instead of stored.
 */
using System;
using Object = UnityEngine.Object;

using Game.Core.Common;
using Game.Core.Async;

namespace Game.Core.Res
{
	public class ResOp<T> : AsyncOpBase where T : Object
	{
		private T _resObj;

		private ResException _resException;

		public T ResObj
		{
			get
			{
				return this._resObj;
			}
		}

		public ResException ResException
		{
			get
			{
				if (this._resException == null && this.InternalError != null)
				{
					// Number 4 becomes ASYNC_OP_TIMEOUT, and any other number becomes
					// ASYNC_OP_ERROR carrying the error text; the result is kept, so later reads
					// return the same instance.
					switch (this.InternalError.No)
					{
					case 4:
						this._resException = new ResException(ResExceptionNo.ASYNC_OP_TIMEOUT, new object[0]);
						break;
					default:
						this._resException = new ResException(ResExceptionNo.ASYNC_OP_ERROR, new object[]
						{
							this.InternalError.ToString()
						});
						break;
					}
				}
				return this._resException;
			}
		}

		public override ExceptionBase Error
		{
			get
			{
				return this.ResException;
			}
		}

		public ResOp(ulong id, float timeout) : base(id, timeout)
		{
			this._resObj = (T)((object)null);
			this._resException = null;
		}

		public void Done(Object resObj, ResException resException)
		{
			this._resObj = ((resObj != null) ? ((T)((object)resObj)) : null);
			this._resException = resException;
			// The base op gets no error of its own, and failures are exposed through the
			// overridden Error, which returns ResException.
			base.Done(null);
		}

		protected override void OnExecute(params object[] args)
		{
			ResSpecBase spec = (ResSpecBase)args[0];
			SingletonBase<ResManager>.Instance.Acquire<T>(spec, delegate(T resObj, ResException resException, object[] acquireArgs)
			{
				// Once the manager no longer holds this op, no one will read ResObj, so the
				// delivered object is destroyed here.
				if (!SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(this.Id))
				{
					if (resObj != null)
					{
						ResUtil.Destroy(resObj);
					}
					return;
				}
				this.Done(resObj, resException);
			}, new object[0]);
		}
	}
}
