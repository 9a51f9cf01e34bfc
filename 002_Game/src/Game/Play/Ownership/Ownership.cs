/*
 * Tracks which characters and CGs the player owns, filled in by server replies that may arrive in
 * several JSON batches. PlayerOwnership creates managed async ops for getting ownership, buying a
 * character, getting CGs, polling CGs and polling the ownership queue. OnClientCmdReceived
 * deserializes each reply, merges it into the local lists, completes the matching op when the
 * batch marked finish arrives, and raises OwnershipEvent notifications through Event. CG loading
 * runs in two stages: a full fetch, whose last batch sets the loaded flag, and then polls, only
 * one of which runs at a time. OwnershipRpcRequest turns server error numbers and async-op
 * failures into OwnershipException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

using Game.Core.Async;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Form;
using Game.Form.Row;
using Game.Form.Table;
using SolbeNix;

namespace Game.Play.Ownership
{
	/// <summary>
	/// JSON shape of an ownership reply batch: chars holds character ids, and finish is true on the
	/// last batch of a reply.
	/// </summary>
	public class OwnershipStruct
	{
		public OwnershipStruct()
		{
		}

		public List<int> chars  {get;set;}
		public bool finish      {get;set;}
	}

	/// <summary>
	/// JSON shape of a CG reply batch; finish marks the last batch of a reply.
	/// </summary>
	public class CgsStruct
	{
		public CgsStruct ()
		{
		}

		public List<int> cgs    {get;set;}
		public bool      finish {get;set;}
	}

	public partial class OwnershipEvent : EventBase
	{
		public OwnershipEvent()
		{
			this.Exception = null;
		}

		/// <summary>
		/// Carries the error for BUY_CHARACTER_ERROR; other dispatches use the parameterless form,
		/// which leaves Exception null.
		/// </summary>
		public OwnershipEvent(OwnershipException exception)
		{
			this.Exception = exception;
		}
		
		public OwnershipException Exception
		{
			get; private set;
		}
	}

	public sealed class PlayerOwnership
	{
		/// <summary>
		/// Listeners receive GET_OWNERSHIP_DATA and BUY_CHARACTER for each merged character batch,
		/// BUY_CHARACTER_ERROR on a failed purchase, and GET_CGS when a full CG fetch finishes.
		/// </summary>
		public EventDispatcher<OwnershipEvent> Event;

		/// <summary>
		/// Union of every character id received; this class only adds ids.
		/// </summary>
		private List<int> _characters;
		private Dictionary<int, List<int>> _cgs; // key: CharacterId, value: [CGId]
		/// <summary>
		/// Replaced wholesale by each non-empty poll-ownership batch rather than merged.
		/// </summary>
		private List<int> _charsQueue;

		/// <summary>
		/// Set when the first full CG fetch delivers its finishing batch; from then on,
		/// GetOrPollCgsReq polls instead of fetching.
		/// </summary>
		private bool _alreadyGetCgs;
		/// <summary>
		/// True while a CG poll is outstanding. GetOrPollCgsReq sets it, and it is cleared when the
		/// poll's final batch or an empty reply arrives.
		/// </summary>
		private bool _cgPolling;

		public PlayerOwnership()
		{
			this._characters = new List<int>();
			this._charsQueue = new List<int>();
			this._cgs = new Dictionary<int, List<int>>();
			this._alreadyGetCgs = false;
			this._cgPolling = false;

			this.Event = new EventDispatcher<OwnershipEvent>();
		}

		public bool IsGetCgs
		{
			get
			{
				return _alreadyGetCgs;
			}
		}

		public bool IsCgPolling
		{
			get
			{
				return _cgPolling;
			}
		}

		public bool CheckCharacterValidity(int id)
		{
			return _characters.Contains(id);
		}

		public bool CheckCgValidity(int cgID)
		{
			// Id 0 is never treated as owned, so it is rejected before the album table lookup.
			if (cgID == 0)
			{
				return false;
			}

			AlbumDesignTable tab = SingletonBase<DesignTableManager>.Instance.GetDesignTable<AlbumDesignTable>();
			// CGs are stored per character, so the owning character is looked up in the album
			// design table first.
			int charID = tab.GetCharID(cgID);

			return (_cgs.ContainsKey(charID) && _cgs[charID].Contains(cgID));
		}

		public List<int> GetCharacters()
		{
			return _characters;
		}

		public List<int> GetCharactersQueue()
		{
			return _charsQueue;
		}

		// dirty data structure for commu
		public List<int> GetCGs(int charID)
		{
			// When the character has CGs, the stored list itself is returned, so the removals
			// below and any changes by the caller affect the cached data; otherwise a new empty
			// list is returned.
			List<int> cgs = _cgs.ContainsKey(charID) ? _cgs[charID] : new List<int>();

			if (GameRuntime.DisableSomeThing)
			{
				BlacklistDesignTable blacklistTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<BlacklistDesignTable>();
				AlbumDesignTable designTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<AlbumDesignTable>();
				if (blacklistTable != null)
				{
					// Stepping i back after RemoveAt re-checks the element that shifted into the
					// slot. For example, with [5, 7, 9] and 7 blacklisted, 7 is removed at i = 1,
					// and 9 is then checked at i = 1.
					for (int i = 0; i < cgs.Count; ++i)
					{
						AlbumDesignData data = designTable.GetDesignData(cgs[i]);
						// The check uses the cgId from the entry's album design data.
						if (blacklistTable.CheckIdInBlacklist(data.cgId))
						{
							cgs.RemoveAt(i);
							--i;
						}
					}
				}
			}

			return cgs;
		}

		/// <summary>
		/// The first call fetches all CGs; once they are loaded, each call polls for new ones, or
		/// returns null while a poll is still running.
		/// </summary>
		public OwnershipRpcRequest GetOrPollCgsReq()
		{
			if (_alreadyGetCgs)
			{
				if (!_cgPolling)
				{
					// The flag is raised before sending so that a second call made while the poll
					// is running returns null.
					_cgPolling = true;
					return PollCgsRequest();
				}
				return null;
			}

			return GetCgsRequest();
		}

		private void SetOwnership(List<int> characters, int type)
		{
			// only assign a collection of character id, player have or not is not import to client
			for (int i = 0; i < characters.Count; ++i)
			{
				int id = characters[i];

				// Duplicates are skipped: with [1, 2] held and a batch of [2, 3], the list becomes
				// [1, 2, 3].
				if (!_characters.Contains(id))
				{
					_characters.Add(id);
				}
			}

			// Dispatched for every merged batch, not only the last one.
			this.Event.Dispatch(type, new OwnershipEvent());
		}

		private void SetCgs(List<int> cgs)
		{
			// A batch without a cgs field is ignored.
			if (cgs == null)
			{
				return;
			}
			AlbumDesignTable cgsTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<AlbumDesignTable>();

			for (int i = 0; i < cgs.Count; ++i)
			{
				int cgId = cgs[i];
				AlbumDesignData data = cgsTable.GetDesignData(cgId);

				// Each CG is filed under the character named in its album data, and that
				// character's list is created on first use; repeated ids are skipped.
				if (!_cgs.ContainsKey(data.charId))
				{
					_cgs[data.charId] = new List<int>();
				}
				
				if (!_cgs[data.charId].Contains(cgId))
				{
					_cgs[data.charId].Add(cgId);
				}
			}
		}

		private void SetOwnershipQueue(OwnershipStruct o)
		{
			// Keeps the deserialized list itself, so callers holding a list from an earlier
			// GetCharactersQueue call do not see later replacements.
			_charsQueue = o.chars;
		}

		public GetOwnershipRpcRequest SendGetOwnershipData()
		{
			GetOwnershipRpcRequest rpcReq = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<GetOwnershipRpcRequest>(7f);

			// As with the other senders, an op that already reports an error after creation is
			// returned without being sent.
			if (rpcReq.Error == null)
			{
				rpcReq.Execute();
			}

			return rpcReq;
		}

		public BuyCharacterRpcRequest BuyCharacter(int selectCharID)
		{
			BuyCharacterRpcRequest rpcReq = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<BuyCharacterRpcRequest>(7f);

			if (rpcReq.Error == null)
			{
				// The character id travels as args[0] to BuyCharacterRpcRequest.OnExecute.
				rpcReq.Execute(selectCharID);
			}

			return rpcReq;
		}
		
		public GetCgsRpcRequest GetCgsRequest()
		{
			GetCgsRpcRequest rpcReq = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<GetCgsRpcRequest>(7f);

			if (rpcReq.Error == null)
			{
				rpcReq.Execute();
			}

			return rpcReq;
		}

		public PollCgsRpcRequest PollCgsRequest()
		{
			PollCgsRpcRequest rpcReq = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<PollCgsRpcRequest>(7f);

			if (rpcReq.Error == null)
			{
				rpcReq.Execute();
			}

			return rpcReq;
		}

		public PollOwnershipRpcRequest PollOwnershipRequest()
		{
			PollOwnershipRpcRequest rpcReq = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<PollOwnershipRpcRequest>(7f);

			if (rpcReq.Error == null)
			{
				rpcReq.Execute();
			}

			return rpcReq;
		}
		public void OnClientCmdReceived(OwnershipRpcCmd cmd, ulong id, uint no, string json)
		{
			// no is the server error number shared by every reply type and mapped through
			// ToOwnershipException when an op is completed.
			OwnershipRpcErrno errno = (OwnershipRpcErrno)no;

			switch (cmd)
			{
			case OwnershipRpcCmd.GetOwnershipReply:
				{
					var deserializedObject = JsonConvert.DeserializeObject<OwnershipStruct>(json);
					// Characters are merged for every batch whatever the errno; the op is
					// completed with the errno's exception only on the batch marked finish.
					SetOwnership(deserializedObject.chars, OwnershipEventType.GET_OWNERSHIP_DATA);

					if (deserializedObject.finish && SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
					{
						var req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<GetOwnershipRpcRequest>(id);
						req.Done(OwnershipRpcRequest.ToOwnershipException((OwnershipRpcErrno)no));
					}
				}
				break;
			case OwnershipRpcCmd.BuyCharacterReply:
				{
					// Only a successful purchase merges the returned characters.
					if (errno == OwnershipRpcErrno.Success)
					{
						var deserializedObject = JsonConvert.DeserializeObject<OwnershipStruct>(json);
						SetOwnership(deserializedObject.chars, OwnershipEventType.BUY_CHARACTER);
					}
					
					// Like the other replies, the op is completed only if it is still managed.
					if (SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
					{
						BuyCharacterRpcRequest req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<BuyCharacterRpcRequest>(id);
						req.Done(OwnershipRpcRequest.ToOwnershipException((OwnershipRpcErrno)no));
					}
					// The error event fires even when the op is no longer managed, so listeners
					// still learn of failures whose op has already ended.
					if (errno != OwnershipRpcErrno.Success)
					{
						this.Event.Dispatch(OwnershipEventType.BUY_CHARACTER_ERROR, new OwnershipEvent(OwnershipRpcRequest.ToOwnershipException((OwnershipRpcErrno)no)));
					}
				}
				break;
			case OwnershipRpcCmd.GetCgsReply:
				{
					var deserializedObject = JsonConvert.DeserializeObject<CgsStruct>(json);
					// Every batch is merged, but completing the op, setting the loaded flag and
					// raising GET_CGS wait for the finishing batch.
					SetCgs(deserializedObject.cgs);

					if (deserializedObject.finish)
					{
						if (SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
						{
							var req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<GetCgsRpcRequest>(id);
							req.Done(OwnershipRpcRequest.ToOwnershipException((OwnershipRpcErrno)no));
						}

						if (!_alreadyGetCgs)
						{
							_alreadyGetCgs = true;
						}

						this.Event.Dispatch(OwnershipEventType.GET_CGS, new OwnershipEvent());
					}
				}
				break;
			case OwnershipRpcCmd.PollCgsReply:
				{
					CgsStruct deserializedObject = null;
					// An empty JSON string means the poll found nothing, and it counts as the
					// final batch below.
					if (!json.Equals(string.Empty))
					{
						deserializedObject = JsonConvert.DeserializeObject<CgsStruct>(json);
						SetCgs(deserializedObject.cgs);
					}

					// Completes the poll on its last batch, so the next opening polls again.
					if ((deserializedObject != null && deserializedObject.finish) || deserializedObject == null)
					{
						_cgPolling = false;
						if (SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
						{
							var req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<PollCgsRpcRequest>(id);
							req.Done(OwnershipRpcRequest.ToOwnershipException((OwnershipRpcErrno)no));
						}
					}
				}
				break;
			case OwnershipRpcCmd.PollOwnershipReply:
				{
					OwnershipStruct deserializedObject = null;
					// Same batching as the CG poll: an empty reply or the finish flag ends the op,
					// and this branch has no polling flag to clear.
					if (!json.Equals(string.Empty))
					{
						deserializedObject = JsonConvert.DeserializeObject<OwnershipStruct>(json);
						SetOwnershipQueue(deserializedObject);
					}

					if ((deserializedObject != null && deserializedObject.finish) || deserializedObject == null)
					{
						if (SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
						{
							var req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<PollOwnershipRpcRequest>(id);
							req.Done(OwnershipRpcRequest.ToOwnershipException((OwnershipRpcErrno)no));
						}
					}
				}
				break;
			}
		}
	}

	public class GetOwnershipRpcRequest : OwnershipRpcRequest
	{
		public GetOwnershipRpcRequest(ulong id, float timeout) : base(id, timeout)
		{

		}
		
		/// <summary>
		/// Sends no arguments; the reply batches come back as GetOwnershipReply.
		/// </summary>
		protected override void OnExecute(params object[] args)
		{
			var intargs = new List<uint>();
			OwnershipRpcRequest.SendOwnershipServerCmd(OwnershipRpcCmd.GetOwnershipReq, this.Id, intargs);
		}
	}

	public class BuyCharacterRpcRequest : OwnershipRpcRequest
	{
		public BuyCharacterRpcRequest(ulong id, float timeout) : base(id, timeout)
		{

		}
		
		protected override void OnExecute(params object[] args)
		{
			// args[0] must be a boxed int and is sent as the single integer argument; for example,
			// character 12 becomes [12].
			int charId = (int)args[0];
			var intargs = new List<uint>() { (uint)charId };
			OwnershipRpcRequest.SendOwnershipServerCmd(OwnershipRpcCmd.BuyCharacterReq, this.Id, intargs);
		}
	}

	public class GetCgsRpcRequest : OwnershipRpcRequest
	{
		public GetCgsRpcRequest(ulong id, float timeout) : base(id, timeout)
		{
		}

		protected override void OnExecute(params object[] args)
		{
			var intargs = new List<uint>();
			OwnershipRpcRequest.SendOwnershipServerCmd(OwnershipRpcCmd.GetCgsReq, this.Id, intargs);
		}
	}

	public class PollCgsRpcRequest : OwnershipRpcRequest
	{
		public PollCgsRpcRequest(ulong id, float timeout) : base(id, timeout)
		{
		}

		protected override void OnExecute(params object[] args)
		{
			var intargs = new List<uint>();
			OwnershipRpcRequest.SendOwnershipServerCmd(OwnershipRpcCmd.PollCgsReq, this.Id, intargs);
		}
	}

	public class PollOwnershipRpcRequest : OwnershipRpcRequest
	{
		public PollOwnershipRpcRequest(ulong id, float timeout) : base(id, timeout)
		{
		}

		protected override void OnExecute(params object[] args)
		{
			var intargs = new List<uint>();
			OwnershipRpcRequest.SendOwnershipServerCmd(OwnershipRpcCmd.PollOwnershipReq, this.Id, intargs);
		}
	}

	public class OwnershipRpcRequest : AsyncOpBase
	{
		public OwnershipRpcRequest(ulong id, float timeout) : base(id, timeout)
		{

		}

		protected OwnershipException RpcException
		{
			get;
			private set;
		}

		public override ExceptionBase Error
		{
			get
			{
				// An error set through Done takes precedence. Otherwise an internal async-op
				// failure is converted once and cached: timeouts become RPC_ASYNC_OP_TIMEOUT, and
				// others become RPC_ASYNC_OP_ERROR with the internal error text.
				if (RpcException == null && InternalError != null)
				{
					switch (InternalError.No)
					{
					case AsyncOpException.TIMEOUT:
						RpcException = new OwnershipException(OwnershipExcptionNo.RPC_ASYNC_OP_TIMEOUT);
						break;
					default:
						RpcException = new OwnershipException(OwnershipExcptionNo.RPC_ASYNC_OP_ERROR, InternalError.ToString());
						break;
					}
				}

				return RpcException;
			}
		}

		/// <summary>
		/// The base sends nothing; each subclass supplies its own command.
		/// </summary>
		protected override void OnExecute(params object[] args)
		{

		}

		/// <summary>
		/// Stores the ownership error before completing the base op with null, so Error reports it.
		/// </summary>
		public void Done(OwnershipException exception)
		{
			this.RpcException = exception;
			base.Done(null);
		}

		/// <summary>
		/// Success maps to null, so Done completes without error; errnos not listed become
		/// RPC_UNKNOWN_ERROR carrying the raw errno.
		/// </summary>
		public static OwnershipException ToOwnershipException(OwnershipRpcErrno errno, params object[] args)
		{
			switch (errno)
			{
			case OwnershipRpcErrno.Success:
				return null;
			case OwnershipRpcErrno.AlreadyHaveCharacter:
				return new OwnershipException(OwnershipExcptionNo.ALREADY_HAVE_CHARACTER);
			case OwnershipRpcErrno.AlreadyHaveClothes:
				return new OwnershipException(OwnershipExcptionNo.ALREADY_HAVE_CLOTHES);
			case OwnershipRpcErrno.GemNotEnough:
				return new OwnershipException(OwnershipExcptionNo.GEM_NOT_ENOUGH);
			case OwnershipRpcErrno.GemWithdrawFailure:
				return new OwnershipException(OwnershipExcptionNo.GEM_WITHDRAW_FAILURE);
			case OwnershipRpcErrno.NotHaveDefaultClothes:
				return new OwnershipException(OwnershipExcptionNo.NOT_HAVE_DEFAULT_CLOTHES);
			case OwnershipRpcErrno.SdClothesDesignError:
				return new OwnershipException(OwnershipExcptionNo.SD_CLOTHES_DESIGN_ERROR);
			case OwnershipRpcErrno.CooldownNotOver:
				return new OwnershipException(OwnershipExcptionNo.RPC_COOLDOWN_NOT_OVER);
			default:
				return new OwnershipException(OwnershipExcptionNo.RPC_UNKNOWN_ERROR, errno);
			}
		}

		protected static void SendOwnershipServerCmd(OwnershipRpcCmd cmd, ulong id, List<uint> intargs)
		{
			// NOTE: playerId is not specified
			ServerRpc.PlayerOwnershipServerCmd((uint)cmd, id, intargs);
		}
	}

	public partial class OwnershipException : ExceptionBase
	{
		public OwnershipException(int no, params object[] args) : base(no, args)
		{

		}

		protected override string ToMessage(int no, params object[] args)
		{
			switch (no)
			{
			case OwnershipExcptionNo.RPC_COOLDOWN_NOT_OVER:
				return "RPC cooldown is not over";
			case OwnershipExcptionNo.RPC_UNKNOWN_ERROR:
				// Prints the errno as four hex digits; for example, 300 gives "(0x012C)".
				return String.Format("RPC unknown error: (0x{0:X4})", (int)args[0]);
			case OwnershipExcptionNo.ALREADY_HAVE_CHARACTER:
				return "Server error : You already have this character.";
			case OwnershipExcptionNo.ALREADY_HAVE_CLOTHES:
				return "Server error : You already have this clothes.";
			case OwnershipExcptionNo.GEM_NOT_ENOUGH:
				return "Server error : Your gem is not enough.";
			case OwnershipExcptionNo.GEM_WITHDRAW_FAILURE:
				return "Server error : Withdraw gem failure.";
			case OwnershipExcptionNo.NOT_HAVE_DEFAULT_CLOTHES:
				return "Server error : Design character don't have default clothes.";
			case OwnershipExcptionNo.SD_CLOTHES_DESIGN_ERROR:
				return "Server error : Design sd clothes error.";
			default:
				return string.Empty;
			}
		}
	}
}
