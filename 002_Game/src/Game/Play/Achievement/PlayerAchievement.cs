/*
 * Gives game code one entry point to achievements. Request methods send commands to the server as
 * managed async operations with a 7 second timeout, and OnClientCmdReceived takes the replies. A
 * successful reply is parsed into the AchievementModel and reported to the registered handler.
 * After that, the operation with the reply's ID is completed with an error mapped from the reply.
 * Query methods throw DATA_MODEL_NOT_READY until init data is fully loaded, and every request
 * method needs a handler registered first.
 */
using System.Collections.Generic;
using Game.Core.Common;
using Game.Core.Async;
using ExceptionNo = Game.Play.Achievement.AchievementExceptionNo;

namespace Game.Play.Achievement
{
    public sealed class PlayerAchievement
    {
        private const float TimeOutSec = 7f;

        /// <summary>
        /// Receives outsourced event handler
        /// </summary>
        private IAchievementHandler _handler = null;

        /// <summary>
        /// Achievement data model
        /// </summary>
        private AchievementModel _model = new AchievementModel();

        public bool IsReady { get { return _model.IsReady; } }

        /// <summary>
        /// Throws INVALID_HANDLER; each request method calls it before creating an operation.
        /// </summary>
        private void TestHandler()
        {
            if (_handler == null) {
                throw new AchievementException(ExceptionNo.INVALID_HANDLER);
            }
        }

        private void TestModelStatus()
        {
            if (!_model.IsReady) {
                throw new AchievementException(ExceptionNo.DATA_MODEL_NOT_READY);
            }
        }
        
        /// <summary>
        /// The parse result is ignored. The handler hears OnAchievementReady only after the last
        /// init block has been applied.
        /// </summary>
        private void OnJsonInitDataReceived(string jsonInitData)
        {
            _model.ProcessJsonInitData(jsonInitData);
            if (_model.IsReady && _handler != null) {
                _handler.OnAchievementReady();
            }
        }

        private void OnJsonResultReceived(string jsonResult)
        {
            // The handler is notified even when parsing failed; the results themselves are read
            // via GetNextResult.
            _model.ProcessJsonResult(jsonResult);
            if (_handler != null) {
                _handler.OnAchievementResult();
            }
        }

        private void OnEmptyResultReceived()
        {
            if (_handler != null) {
                _handler.OnAchievementResultEmpty();
            }
        }

        private void OnAchievementReceivedItem(string jsonReward)
        {
            _model.ProcessJsonReward(jsonReward);
            if (_handler != null) {
                _handler.OnAchievementReceiveItem();
            }
        }

        private void OnAchievementReceivedItemAll(string jsonType)
        {
            _model.ProcessJsonRewardAll(jsonType);
            if (_handler != null) {
                _handler.OnAchievementReceiveItemAll();
            }
        }

        /// <summary>
        /// Replaces any earlier handler. A null handler is accepted, but every request method then
        /// throws.
        /// </summary>
        public void RegisterHandler(IAchievementHandler handler)
        {
            _handler = handler;
        }

        public int GetPoint()
        {
            TestModelStatus();
            return _model.GetPoint();
        }

        public AchievementResult GetNextResult()
        {
            TestModelStatus();
            return _model.GetNextResult();
        }

        public bool HasUnrewarded()
        {
            TestModelStatus();
            return _model.HasUnrewarded();
        }

        public AchievementReward GetReward()
        {
            TestModelStatus();
            return _model.GetReceivedReward();
        }

        public List<Achievement> GetTopLevelListByTypeAndCharacter(GroupTypes type, int charID = 0)
        {
            TestModelStatus();
            return _model.GetTopLevelListByTypeAndCharacter(type, charID);
        }

        /// <summary>
        /// Only checks the handler, since the model cannot be ready before init data arrives. The
        /// command is sent only if the new operation has no error, and the operation is returned
        /// either way so the caller can inspect it.
        /// </summary>
        public AchievementRpcReq RequestInitData()
        {
            TestHandler();
            AchievementRpcReq op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<AchievementRpcReq>(TimeOutSec);
            if (op.Error == null) {
                op.Execute(AchievementRpcRequestCmd.InitData, 0);
            }
            return op;
        }

        public AchievementRpcReq PollMoreResults()
        {
            TestHandler();
            TestModelStatus();
            AchievementRpcReq op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<AchievementRpcReq>(TimeOutSec);
            if (op.Error == null) {
                op.Execute(AchievementRpcRequestCmd.Poll, 0);
            }
            return op;
        }

        /// <summary>
        /// achvID goes out as the integer argument and must not be negative, because the operation
        /// converts it to an unsigned value.
        /// </summary>
        public AchievementRpcReq ReceiveRewardItem(int achvID)
        {
            TestHandler();
            TestModelStatus();
            AchievementRpcReq op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<AchievementRpcReq>(TimeOutSec);
            if (op.Error == null) {
                op.Execute(AchievementRpcRequestCmd.Reward, achvID);
            }
            return op;
        }

        /// <summary>
        /// achvType goes out as the integer argument; the reply's JSON is a group type handled by
        /// ProcessJsonRewardAll.
        /// </summary>
        public AchievementRpcReq ReceiveRewardItemAll(int achvType)
        {
            TestHandler();
            TestModelStatus();
            AchievementRpcReq op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<AchievementRpcReq>(TimeOutSec);
            if (op.Error == null) {
                op.Execute(AchievementRpcRequestCmd.RewardAll, achvType);
            }
            return op;
        }

        /// <summary>
        /// Entry point for every server reply: intArg carries the error number and id names the
        /// operation to complete. On any error number the model is left untouched, and only the
        /// operation is completed with the mapped exception.
        /// </summary>
        public void OnClientCmdReceived(AchievementRpcReplyCmd cmd, ulong id, uint intArg, string jsonData)
        {
            AchievementRpcErrno errno = (AchievementRpcErrno)intArg;
            if (errno != AchievementRpcErrno.Success) {
                switch (errno) {
                    case AchievementRpcErrno.InitError: {
                        break;
                    }
                    case AchievementRpcErrno.PollError: {
                        break;
                    }
                    case AchievementRpcErrno.RewardError: {
                        break;
                    }
                    case AchievementRpcErrno.RewardAllError: {
                        break;
                    }
                }
            }
            else {
                switch (cmd) {
                    case AchievementRpcReplyCmd.InitData: {
                        OnJsonInitDataReceived(jsonData);
                        if (!_model.IsReady) {
                            // Returning here skips completing the operation, so RequestInitData's
                            // operation stays pending until the final block arrives or its timeout
                            // runs out.
                            return;       // InitData may consist of multiple blocks
                        }
                        break;
                    }
                    case AchievementRpcReplyCmd.Result: {
                        OnJsonResultReceived(jsonData);
                        break;
                    }
                    case AchievementRpcReplyCmd.Empty: {
                        OnEmptyResultReceived();
                        break;
                    }
                    case AchievementRpcReplyCmd.Reward: {
                        OnAchievementReceivedItem(jsonData);
                        break;
                    }
                    case AchievementRpcReplyCmd.RewardAll: {
                        OnAchievementReceivedItemAll(jsonData);
                        break;
                    }
                    default: {
                        TitanUtil.Log.Warn("unknown rpc cmd {0}", cmd);
                        break;
                    }
                }
            }
            // Replies whose operation is no longer managed only update the model.
            if (SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id)) {
                AchievementRpcReq op = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<AchievementRpcReq>(id);
                op.Done(AchievementRpcReq.ToAchievementException(errno));
            }
        }
    }
}
