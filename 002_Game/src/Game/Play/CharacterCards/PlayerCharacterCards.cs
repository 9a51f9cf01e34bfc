/*
 * Keeps the player's character cards on the client: cards by uid, the extra slots the server has
 * confirmed, and changes staged locally. The panel first calls RequestInitData, which either
 * completes at once if the data is already loaded or asks the server. Replies arrive through
 * OnClientCmdReceived, which updates state and dispatches events before completing the matching
 * request. Slot expansions and deletions are staged locally with instant events and sent as one
 * batch by ClosePanelAndSendReq; their replies later adjust the confirmed slot count and dispatch
 * result events.
 */
using Game.Core.Async;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Form;
using Game.Form.Table;
using Game.Play.Currency;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Game.Play.Attrs;

namespace Game.Play.CharacterCards
{
    public sealed class PlayerCharacterCards
    {
        /// <summary>
        /// Loaded cards keyed by the uid string from the server; filled by the panel data reply and
        /// shrunk by DeleteCard.
        /// </summary>
        private Dictionary<string, CharacterCard> _charCards;
        /// <summary>
        /// Cards removed from _charCards but not yet sent to the server for deletion; cleared when
        /// the delete request is sent.
        /// </summary>
        private Dictionary<string, CharacterCard> _deleteCards;
        /// <summary>
        /// Extra slots the server has confirmed; set by the panel data reply and increased by each
        /// expand reply.
        /// </summary>
        private int _expandSlots;
        /// <summary>
        /// Slots bought locally but not yet sent; counted in CardSlots and in the price, and reset
        /// to zero when sent.
        /// </summary>
        private int _fakeExpandSlots;

        /// <summary>
        /// Becomes true once the panel data reply's end marker arrives and is never reset here, so
        /// later RequestInitData calls skip the server.
        /// </summary>
        private bool _isReady;

        public PlayerCharacterCards()
        {
            _charCards = new Dictionary<string, CharacterCard>();
            _deleteCards = new Dictionary<string, CharacterCard>();

            _expandSlots = 0;
            _fakeExpandSlots = 0;

            _isReady = false;

            Event = new EventDispatcher<CharCardsEvent>();
        }

        public bool IsReady {
            get { return _isReady; }
        }

        /// <summary>
        /// Returns null for an unknown uid instead of throwing.
        /// </summary>
        public CharacterCard this[string uid] {
            get {
                CharacterCard card = null;
                _charCards.TryGetValue(uid, out card);
                return card;
            }
        }
        public EventDispatcher<CharCardsEvent> Event { get; private set; }

        public int CardSlots {
            // Five base slots plus confirmed and staged extras; e.g. 2 confirmed and 1 staged give
            // 8.
            get { return 5 + _expandSlots + _fakeExpandSlots; }
        }
        public bool CanSaveCard()
        {
            // Staged deletions are already out of _charCards, so they free space before the server
            // is told.
            return (_charCards.Count < CardSlots);
        }

        public CharCardsRpcRequest RequestInitData()
        {
            // When data is already loaded, a request is still created and completed at once with
            // no error. Callers get the same request type on both paths, and no server traffic is
            // sent.
            if (_isReady)
            {
                var op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<CharCardsPanelGetDataRpcRequest>(7f);
                op.Done(null);
                return op;
            }
            return SendGetCharCardsPanelShowData();
        }

        public string[] GetAllUids()
        {
            // Copies the keys into a new array, so callers can delete cards while iterating over
            // the result.
            string[] keys = new string[_charCards.Keys.Count];
            _charCards.Keys.CopyTo(keys, 0);
            return keys;
        }
        public int GetAttrsByUid(string uid, int type)
        {
            // An unknown uid yields 0, the same as an undefined attribute type.
            if (null == this[uid])
            {
                return 0;
            }


            // Basic attributes are checked first, so a number defined in both enums reads the
            // basic value.
            if (Enum.IsDefined(typeof(BasicAttrType), type))
            {
                return _charCards[uid].BasicAttrs[(BasicAttrType)type];
            }
            if (Enum.IsDefined(typeof(BattleAttrType), type))
            {
                return _charCards[uid].BattleAttrs[(BattleAttrType)type];
            }

            return 0;
        }
        public int GetRank(string uid)
        {
            // -1 marks an unknown uid; a known card always gets at least 1 from the other
            // overload.
            CharacterCard charCard = this[uid];
            if (null == charCard)
            {
                return -1;
            }
            return GetRank(charCard.Addition);
        }
        public int GetRank(int addition)
        {
            // Enum.GetValues returns the thresholds sorted by value. The rank is one more than the
            // index of the last threshold strictly below addition, and the loop stops at the first
            // threshold not exceeded. With thresholds 0, 100, 200 and addition 150: 150 > 0 gives
            // 1, 150 > 100 gives 2, and 150 is not > 200, so the rank is 2.
            Array ranks = Enum.GetValues(typeof(CardRnak));
            int rank = -1;
            for (int i = 0; i < ranks.Length; ++i)
            {
                int need = (int)ranks.GetValue(i);
                if (addition > need)
                {
                    rank = i + 1;
                }
                else
                {
                    break;
                }
            }
            // An addition at or below the first threshold leaves rank at -1, which is raised to 1.
            rank = (rank < 1) ? 1 : rank;
            return rank;
        }

        public void DeleteCard(string uid)
        {
            var card = this[uid];
            if (null == card)
            {
                return;
            }
            // The card is moved, not dropped, so ClosePanelAndSendReq can later send its uid.
            // Deleting an unknown or already staged uid does nothing.
            _charCards.Remove(uid);
            _deleteCards[uid] = card;

            Event.Dispatch(CharCardsEventType.CLIENT_DELETE_CARD);
        }
        public bool CanExpandSlot()
        {
            TitanUtil.Log.Info("_fakeExpandSlots = {0}", _fakeExpandSlots);

            // The cost row with id 2 supplies both the currency type and the per-slot amount.
            int expandId = 2;
            SystemCostDesignTable expandTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SystemCostDesignTable>();
            var expandDesign = expandTable.GetDesignData(expandId);
            // The next slot costs the base amount times the staged count plus one, so each staged
            // slot raises the price: with amount 50 and two slots staged, 150 is needed. Only the
            // next slot's price is checked against the balance, and the balance is not reduced
            // here.
            return (SingletonBase<Player>.Instance.PlayerCurrency.Balance((CurrencyType)expandDesign.type) >= (expandDesign.amount * (_fakeExpandSlots + 1)));
        }
        public int GetExpandSlotPrice()
        {
            int expandId = 2;
            SystemCostDesignTable expandTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SystemCostDesignTable>();
            var expandDesign = expandTable.GetDesignData(expandId);
            // Uses the same formula as CanExpandSlot, so the shown price and the balance check
            // agree.
            return (expandDesign.amount * (_fakeExpandSlots + 1));
        }
        public void ExpandSlot()
        {
            // The slot is only staged; nothing is spent or sent until ClosePanelAndSendReq.
            _fakeExpandSlots++;

            Event.Dispatch(CharCardsEventType.CLIENT_EXPAND_SLOT);
        }
        public void ClosePanelAndSendReq()
        {
            // The whole staged count goes in one request and then resets, so CardSlots drops back
            // to the confirmed count until the expand reply adds the granted slots.
            if (_fakeExpandSlots > 0)
            {
                SendCharCardsExpandSlot(_fakeExpandSlots);
                _fakeExpandSlots = 0;
            }

            if (_deleteCards.Count > 0)
            {
                // All staged uids go in one delete request. The staging map is cleared right after
                // sending, so the removed cards are no longer held anywhere here.
                List<string> toDeleteUids = new List<string>();
                foreach (var pair in _deleteCards)
                {
                    toDeleteUids.Add(pair.Key);
                }
                SendCharCardsDeleteCard(toDeleteUids);
                _deleteCards.Clear();
            }
        }
        public void OnClientCmdReceived(CharCardsRpcCmd cmd, ulong id, uint no, List<string> strargs)
        {
            // Replies whose id has no managed operation are dropped before any state changes.
            if (!SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
            {
                return;
            }
            var op = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<CharCardsRpcRequest>(id);

            // The raw code is cast without a range check; values outside the enum reach
            // ToCharCardsException as unknown errors.
            CharCardsRpcErrno errno = (CharCardsRpcErrno)no;
            
            // Handlers run before op.Done, so state and events are already updated when the
            // request completes. An unlisted cmd still completes the request.
            switch (cmd)
            {
                case CharCardsRpcCmd.GetCardsDataReply:
                    HadleGetPanelDataReply(errno, strargs); break;
                case CharCardsRpcCmd.ExpandSlotReply:
                    HadleExpaneSlotReply(errno, strargs); break;
                case CharCardsRpcCmd.DeleteCardReply:
                    HadleDeleteCardReply(errno, strargs); break;
                case CharCardsRpcCmd.SaveCharReply:
                    HandleSaveCardReply(errno, strargs); break;
            }

            op.Done(CharCardsRpcRequest.ToCharCardsException(errno));
        }

        public CharCardsRpcRequest SendSaveCharToCard(int cgFace, int saveType)
        {
            // Each send method creates a managed request with a timeout value of 7 and executes it
            // at once. The returned request completes when the reply with its id arrives or the
            // timeout hits.
            CharCardsSaveCharRpcRequest op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<CharCardsSaveCharRpcRequest>(7f);
            op.Execute(cgFace, saveType);
            return op;
        }
        public CharCardsRpcRequest SendGetCharCardsPanelShowData()
        {
            CharCardsPanelGetDataRpcRequest op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<CharCardsPanelGetDataRpcRequest>(7f);
            op.Execute();
            return op;
        }
        public CharCardsRpcRequest SendCharCardsDeleteCard(List<string> uids)
        {
            CharCardsDeleteCardRpcRequest op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<CharCardsDeleteCardRpcRequest>(7f);
            op.Execute(uids);
            return op;
        }
        public CharCardsRpcRequest SendCharCardsExpandSlot(int count)
        {
            CharCardsExpandSlotRpcRequest op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<CharCardsExpandSlotRpcRequest>(7f);
            op.Execute(count);
            return op;
        }

        private void HadleGetPanelDataReply(CharCardsRpcErrno rpcErrno, List<string> replyData)
        {
            // Each entry is one of three kinds: a JSON card record, the literal end marker, or a
            // plain number giving the confirmed extra slot count. The errno is not consulted here.
            for (int i = 0; i < replyData.Count; ++i)
            {
                var replyString = replyData[i];
                if (replyString.Contains("[") || replyString.Contains("{"))
                {
                    JArray jsonArray = JArray.Parse(replyString);
                    if (jsonArray.Count < 1)
                    {
                        continue;
                    }
                    // Record layout by index: 0 uid, 1 character id, 2 skill level list, 3 rank
                    // type, 4 face, 5 addition, 6 attribute list, 7 future data.
                    string uid = jsonArray[0].ToString();

                    int charId = (int)jsonArray[1];
                    int rankType = (int)jsonArray[3];
                    int addition = (int)jsonArray[5];
                    int cgFace = (int)jsonArray[4];

                    List<int> level = JsonConvert.DeserializeObject<List<int>>(jsonArray[2].ToString());
                    Dictionary<int, int> skillLevel = new Dictionary<int, int>();

                    // Skill levels are keyed from 1 by position, e.g. [3, 5] becomes {1: 3, 2: 5}.
                    for (int sl = 0; sl < level.Count; ++sl)
                    {
                        skillLevel[sl + 1] = level[sl];
                    }
                    List<int> attributes = JsonConvert.DeserializeObject<List<int>>(jsonArray[6].ToString());

                    // Default future data stays in place when deserializing fails. Only
                    // JsonSerializationException is caught and logged; other errors propagate.
                    CharCardFuture future = new CharCardFuture();
                    try
                    {
                        CharCardFutureDecode futureDecode = JsonConvert.DeserializeObject<CharCardFutureDecode>(jsonArray[7].ToString());
                        future = new CharCardFuture(futureDecode.gratitude, futureDecode.knight, futureDecode.relationship);
                    }
                    catch(JsonSerializationException ex)
                    {
                        TitanUtil.Log.Error("finale data deserialize error: {0} raw json: '{1}'", ex.Message, jsonArray[7]);
                    }

                    CharacterCard chardCard = new CharacterCard(charId, addition, rankType, cgFace, attributes, skillLevel, future);
                    // A uid already loaded is overwritten, and cards absent from the reply are
                    // kept.
                    _charCards[uid] = chardCard;
                }
                else if (replyString.Equals("end"))
                {
                    // The end marker sets ready and tells listeners the panel data is complete;
                    // entries after it are still processed.
                    _isReady = true;
                    Event.Dispatch(CharCardsEventType.GET_PANEL_NEED_DATA);
                }
                else
                {
                    // Anything without brackets that is not the end marker is parsed as an
                    // integer; non-numeric text throws FormatException.
                    _expandSlots = Convert.ToInt32(replyData[i]);
                }
            }
        }
        private void HadleExpaneSlotReply(CharCardsRpcErrno rpcErrno, List<string> replyData)
        {
            // The reply's first entry is the number of slots granted. It is added to the confirmed
            // count; the staged count was reset when the request was sent.
            var slotString = replyData[0];
            var slotCount = Convert.ToInt32(slotString);
            _expandSlots += slotCount;

            Event.Dispatch(CharCardsEventType.EXPAND_SLOT, new CharCardsEvent(CharCardsRpcRequest.ToCharCardsException(rpcErrno)));
        }
        private void HadleDeleteCardReply(CharCardsRpcErrno rpcErrno, List<string> replyData)
        {
            // Staged deletions were cleared when the request was sent; on error the cards are not
            // put back into _charCards.
            Event.Dispatch(CharCardsEventType.DELETE_CARD, new CharCardsEvent(CharCardsRpcRequest.ToCharCardsException(rpcErrno)));
        }

        private void HandleSaveCardReply(CharCardsRpcErrno rpcErrno,List<string> replyData)
        {
            // Save results only raise an event. No card is added locally, so a saved card appears
            // in _charCards only after another panel data reply.
            Event.Dispatch(CharCardsEventType.SAVE_CHAR, new CharCardsEvent(CharCardsRpcRequest.ToCharCardsException(rpcErrno)));
        }
    }
}
