/*
 * Holds the player's finale data and runs the two finale RPCs. SendRPCToGetFinaleData and
 * SendRPCToOver create managed async ops that send commands to the server. The answer comes back
 * through OnClientCmdReceived, which finds the op by the id it was sent with and completes it. For
 * the data reply it first fills the futures, addition, first-time flag and reward table, then
 * raises GET_DATA_FIN on Event. The getters return 0 or false until a successful data reply has
 * been handled, and a GM reply switches to the finale scene.
 */
using System.Collections.Generic;
using Game.Core.Async;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Scene;
using JetBrains.Annotations;
using SolbeNix;

namespace Game.Play.Finale
{
    public sealed class PlayerFinale
    {
        private Future _charGratitude;
        private Future _knightFuture;
        private Future _relationshipFuture;
        private int _addition;
        /// <summary>
        /// Keyed by the value read at reply positions 9, 12, 15 and 18. Entries are only added or
        /// overwritten, so keys from an earlier reply stay.
        /// </summary>
        private Dictionary<int, FinaleReward> _rewardGem;
        private bool _firstTime;

        public PlayerFinale()
        {
            Event = new EventDispatcher<FinaleEvent>();
            _addition = 0;
            _rewardGem = new Dictionary<int, FinaleReward>();
        }

        public EventDispatcher<FinaleEvent> Event { get; private set; }

        public Future CharGratitude
        {
            get
            {
                return _charGratitude;
            }
        }

        public Future KnightFuture
        {
            get
            {
                return _knightFuture;
            }
        }

        public Future RelationshipFuture
        {
            get
            {
                return _relationshipFuture;
            }
        }
        
        public bool FirstFinale
        {
            get
            {
                return _firstTime;
            }
        }

        /// <summary>
        /// Zero until a data reply has created the Future.
        /// </summary>
        public int GetKnightFutureAvg()
        {
            return _knightFuture == null ? 0 : _knightFuture.Avg;
        }

        public int GetRelationshipFutureAvg()
        {
            return _relationshipFuture == null ? 0 : _relationshipFuture.Avg;
        }

        public int GetCharGratitudeAvg()
        {
            return _charGratitude == null ? 0 : _charGratitude.Avg;
        }

        public int GetFinaleAddition()
        {
            return _addition;
        }

        /// <summary>
        /// Returns 0 for a key the last data replies did not contain.
        /// </summary>
        public int GetRewardItem(int type)
        {
            return _rewardGem.ContainsKey(type) ? _rewardGem[type].Item : 0;
        }

        public int GetRewardCount(int type)
        {
            return _rewardGem.ContainsKey(type) ? _rewardGem[type].Count : 0;
        }

        /// <summary>
        /// Each Future is replaced only when its array holds exactly two values, id then average.
        /// Any other length keeps the previous Future, which may still be null.
        /// </summary>
        private void SetFutures(uint[] future1, uint[] future2, uint[] future3)
        {            
            if (future1.Length == 2)
            {
                _knightFuture = new Future((int)future1[0], (int)future1[1]);
            }
            if (future2.Length == 2)
            {
                _relationshipFuture = new Future((int)future2[0], (int)future2[1]);
            }
            if (future3.Length == 2)
            {
                _charGratitude = new Future((int)future3[0], (int)future3[1]);
            }
        }

        /// <summary>
        /// 發送RPC來取得結局所需資料
        /// </summary>
        /// <returns>返回FinaleRpcRequest</returns>
        [CanBeNull]
        public FinaleRpcRequest SendRPCToGetFinaleData()
        {
            // Creates a managed op with a timeout of 7 and sends it only when creation left no
            // error. The request is returned either way so the caller can check Error, and the
            // GetFinaleReply handler completes it.
            var req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<FinaleGetDataRequest>(7f);

            if (req.Error == null)
            {
                req.Execute();
            }

            return req;
        }

        /// <summary>
        /// 發送結局結束後給的獎勵的RPC
        /// </summary>
        /// <returns>返回FinaleRpcRequest</returns>
        [CanBeNull]
        public FinaleRpcRequest SendRPCToOver()
        {
            // Same pattern as the data request. The OverReply handler completes this op without
            // raising any event, so the caller learns the outcome only from the returned request.
            var req = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<FinaleOverRequest>(7f);

            if (req.Error == null)
            {
                req.Execute();
            }

            return req;
        }

        /// <summary>
        /// 返回方法來接受RPC
        /// </summary>
        /// <param name="cmd">為FinaleRpcCmd</param>
        /// <param name="id">為FinaleRpcReq(CoreData)的id</param>
        /// <param name="intargs">int參數list</param>
        public void OnClientCmdReceived(uint cmd, ulong id, List<uint> intargs)
        {
            //SolbeNix.RPC傳來的第1個int參數為錯誤訊息
            var cmdE = (FinaleRpcCmd)cmd;
            // Index 0 is read before the switch, so every reply, including GmReply, must carry at
            // least one int argument or the indexer throws.
            var error = (FinaleRpcErrno)intargs[0];

            switch (cmdE)
            {
                //3.5.1 取得結局參數
                case FinaleRpcCmd.GetFinaleReply:
                {
                    // The id returned here is the one FinaleGetDataRequest sent. The same op is
                    // completed on both the error path and the success path; a reply after the op
                    // timed out is dropped.
                    if (!SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id)) break;
                    var req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<FinaleGetDataRequest>(id);

                    if (error != FinaleRpcErrno.Success)
                    {
                        req.Done(FinaleRpcRequest.ToFinaleException(error));
                        // On a failed reply no finale fields are touched, and listeners get the
                        // exception through the event.
                        Event.Dispatch(FinaleEventType.GET_DATA_FIN, new FinaleEvent(req.Error as FinaleException));
                        break;
                    }
                    
                    // 結局資料: 以下為結局所需資料的格式                    
                    //正面/反面、角色好感ID、角色好感平均値、關係值ID、關係值平均値、抉擇加成、是否第一次、獎勵道具ID#1、數量#1、獎勵道具ID#2、數量#2、獎勵道具ID#3、數量#3、獎勵道具ID#4、數量#4
                    //若get不到資料，會自動送出預設値
                    var charGratitude = new uint[2];
                    // Each array takes an id at index 0 and an average at index 1. A position the
                    // reply does not reach stays 0, so a short reply still yields Futures holding
                    // zeros.
                    var relationship = new uint[2];
                    var knight = new uint[2];

                    for (int i = 1; i < intargs.Count; i++) //在java那裡丟棄了於這裡沒啥用的#0(Error),從1開始
                    {
                        // The position in the reply picks the field: 1 and 2 fill the knight
                        // array, 3 and 4 charGratitude, 5 and 6 relationship, 7 the addition and 8
                        // the first-time flag.
                        switch (i)
                        {
                            case 1:
                                {
                                    knight[0] = intargs[i];
                                    break;
                                }
                            case 2:
                                {
                                    knight[1] = intargs[i];
                                    break;
                                }
                            case 3:
                                {
                                    charGratitude[0] = intargs[i];
                                    break;
                                }
                            case 4:
                                {
                                    charGratitude[1] = intargs[i];
                                    break;
                                }
                            case 5:
                                {
                                    relationship[0] = intargs[i];
                                    break;
                                }
                            case 6:
                                {
                                    relationship[1] = intargs[i];
                                    break;
                                }
                            case 7:
                                {
                                    _addition = (int)intargs[i];
                                    break;
                                }
                            case 8:
                                {
                                    // Values 0 and 1 mark the first finale; for example 2 sets
                                    // false.
                                    _firstTime = (int)intargs[i] <= 1;
                                    break;
                                }
                            case 9:
                            case 12:
                            case 15:
                            case 18:
                                {
                                    // At positions 9, 12, 15 and 18 the value is the reward key,
                                    // and the next two are the item and the count. For example,
                                    // 9=2, 10=300, 11=5 gives _rewardGem[2] with Item 300 and
                                    // Count 5. A key at position 18 needs at least 21 values in
                                    // the reply or the index throws.
                                    _rewardGem[(int)intargs[i]] = new FinaleReward((int)intargs[i+1], (int)intargs[i+2]);
                                    break;
                                }
                        }
                    }

                    SetFutures(charGratitude, relationship, knight);
                    // error is Success here, so Done receives null, and listeners read req.Error
                    // to tell success from failure.
                    req.Done(FinaleRpcRequest.ToFinaleException(error));
                    Event.Dispatch(FinaleEventType.GET_DATA_FIN, new FinaleEvent(req.Error as FinaleException));
                    break;
                }

                //3.5.2 結局過後的結算
                case FinaleRpcCmd.OverReply:
                {
                    // A reply whose id is no longer managed is ignored, as in the data reply.
                    if (!SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id)) break;
                    var req = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<FinaleOverRequest>(id);

                    req.Done(FinaleRpcRequest.ToFinaleException(error));
                    break;
                }

                //3.5.3 GM指令結局過後的場景跳轉
                case FinaleRpcCmd.GmReply:
                {
                    //跳轉到結尾劇情場景                    
                    SingletonBase<SceneManager>.Instance.SwitchScene("finale", "GM", true);
                    break;
                }
            }
        }
    }
}
