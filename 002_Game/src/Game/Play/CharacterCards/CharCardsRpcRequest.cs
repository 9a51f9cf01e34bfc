/*
 * Server calls for the character card panel, each wrapped as a managed async operation. Each
 * sealed subclass overrides OnExecute to turn its loosely typed arguments into a list of strings.
 * It then sends that list, with a command code and the operation id, through
 * SendCharCardsServerCmd. The reply is matched back by that id, and Done is called with an
 * exception built by ToCharCardsException, or null on success. Error merges that reply result with
 * timeouts and other failures reported by the async base.
 */
using Game.Core.Async;
using Game.Core.Common;
using System.Collections.Generic;

namespace Game.Play.CharacterCards
{
    public sealed class CharCardsPanelGetDataRpcRequest : CharCardsRpcRequest
    {
        public CharCardsPanelGetDataRpcRequest(ulong id, float timeout) : base(id, timeout) { }

        protected override void OnExecute(params object[] args)
        {
            var cmd = CharCardsRpcCmd.GetCardsDataReq;
            // Fetching panel data needs no arguments, so an empty list is sent rather than null.
            SendCharCardsServerCmd(cmd, Id, new List<string>());
        }
    }

    public sealed class CharCardsExpandSlotRpcRequest : CharCardsRpcRequest
    {
        public CharCardsExpandSlotRpcRequest(ulong id, float timeout) : base(id, timeout) { }

        protected override void OnExecute(params object[] args)
        {
            var cmd = CharCardsRpcCmd.ExpandSlotReq;
            // args[0] must be a boxed int; any other type throws InvalidCastException here. The
            // count is sent as decimal text, e.g. 3 becomes "3".
            var expandSlots = (int)args[0];
            List<string> strArgs = new List<string>() { expandSlots.ToString() };
            SendCharCardsServerCmd(cmd, Id, strArgs);
        }
    }

    public sealed class CharCardsDeleteCardRpcRequest : CharCardsRpcRequest
    {
        public CharCardsDeleteCardRpcRequest(ulong id, float timeout) : base(id, timeout) { }

        protected override void OnExecute(params object[] args)
        {
            var cmd = CharCardsRpcCmd.DeleteCardReq;
            // The as cast yields null when args[0] is not a List<string>, and that null is passed
            // on unchanged.
            List<string> strArgs = args[0] as List<string>;
            SendCharCardsServerCmd(cmd, Id, strArgs);
        }
    }

    public sealed class CharCardsSaveCharRpcRequest : CharCardsRpcRequest
    {
        public CharCardsSaveCharRpcRequest(ulong id, float timeout) : base(id, timeout) { }

        protected override void OnExecute(params object[] args)
        {
            var cmd = CharCardsRpcCmd.SaveCharReq;
            var cgFace = (int)args[0];
            var saveType = (int)args[1];
            // The order is fixed as face then save type; e.g. Execute(12, 1) sends ["12", "1"].
            List<string> strArgs = new List<string>() { cgFace.ToString(),saveType.ToString() };
            SendCharCardsServerCmd(cmd, Id, strArgs);
        }
    }

    /// <summary>
    /// Holds the result set from a server reply and exposes one Error for both reply errors and
    /// async failures.
    /// </summary>
    public class CharCardsRpcRequest : AsyncOpBase
    {
        public CharCardsRpcRequest(ulong id, float timeout)
            : base(id, timeout)
        {

        }
        public override ExceptionBase Error {
            get {
                // A result stored by Done takes precedence. Only when none is stored and the base
                // recorded an internal error is that error translated, once, and cached in
                // RpcException, so later reads return the same object.
                if (null == RpcException && null != InternalError)
                {
                    switch (InternalError.No)
                    {
                        case AsyncOpException.TIMEOUT:
                            // Timeouts are reported with the operation id as argument; any other
                            // internal error is wrapped with its text.
                            RpcException = new CharCardsException(CharCardsExcptionNo.RPC_ASYNC_OP_TIMEOUT, Id);
                            break;
                        default:
                            RpcException = new CharCardsException(CharCardsExcptionNo.RPC_ASYNC_OP_ERROR, InternalError.ToString());
                            break;
                    }
                }

                return RpcException;
            }
        }

        protected CharCardsException RpcException { get; private set; }

        public void Done(CharCardsException exception)
        {
            // The result is stored before base.Done, so Error is already set when the operation
            // completes. The base gets null, so a null exception leaves Error null, meaning
            // success.
            RpcException = exception;
            base.Done(null);
        }

        public static CharCardsException ToCharCardsException(CharCardsRpcErrno errno, params object[] args)
        {
            switch (errno)
            {
                // Success maps to null, meaning no error. Each listed server code gets its own
                // exception number, and any other value falls to the unknown case carrying the raw
                // code.
                case CharCardsRpcErrno.Success: return null;
                case CharCardsRpcErrno.CardsSlotsIsFull: return new CharCardsException(CharCardsExcptionNo.SLOT_IS_FULL);
                case CharCardsRpcErrno.DesignError: return new CharCardsException(CharCardsExcptionNo.DESIGN_ERROR);
                case CharCardsRpcErrno.GoldNotEnough: return new CharCardsException(CharCardsExcptionNo.GOLD_NOT_ENOUGH);
                case CharCardsRpcErrno.UidNotFind: return new CharCardsException(CharCardsExcptionNo.UID_NOT_FIND);
                case CharCardsRpcErrno.GemNotEnoughToExpand: return new CharCardsException(CharCardsExcptionNo.GEM_NOT_ENOUGH);
                case CharCardsRpcErrno.MaxSlots: return new CharCardsException(CharCardsExcptionNo.MAX_SLOTS);
                case CharCardsRpcErrno.DontHaveCgOwnership: return new CharCardsException(CharCardsExcptionNo.DONT_HAVE_CG);
                case CharCardsRpcErrno.Saved: return new CharCardsException(CharCardsExcptionNo.SAVED);
                case CharCardsRpcErrno.WithdrawFailure: return new CharCardsException(CharCardsExcptionNo.WITHDRAW_FAILURE);
                default: return new CharCardsException(CharCardsExcptionNo.RPC_UNKNOWN_ERROR, errno);
            }
        }

        protected static void SendCharCardsServerCmd(CharCardsRpcCmd cmd, ulong id, List<string> strargs)
        {
            // The command enum is sent as its uint value.
            SolbeNix.ServerRpc.PlayerCharCardsServerCmd((uint)cmd, id, strargs);
        }
    }
}
