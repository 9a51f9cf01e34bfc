/*
 * Keeps a player's attributes in three layers for both basic stats and the battle stats derived
 * from them: raw server values, values with equipment only, and values with equipment plus
 * clothes. SendAttrsReq starts a tracked request. The reply arrives through OnClientCmdReceived
 * and goes to SetAttributes, which fills the raw basics, derives raw battle stats with
 * ComputeBattleAttr, rebuilds the modified layers in UpdateAdditionalAttr and then dispatches an
 * event. Backpack and clothes modifiers are read only during a rebuild, so the getters show
 * equipment changes only after UpdateAdditionalAttr runs again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Core.Async;
using Game.Core.Common;
using Game.Core.Event;

namespace Game.Play.Attrs
{
    public sealed class PlayerAttrs
    {
        /// <summary>
        /// SetAttributes fires this with key 1 and an empty AttrsEvent after each attribute reply
        /// it accepts.
        /// </summary>
        public EventDispatcher<AttrsEvent> Event;

        /// <summary>
        /// Raw battle stats, equipment-only battle stats and fully modified battle stats, in that
        /// order.
        /// </summary>
        private BattleAttrs _oriBattleAttrs;
        private BattleAttrs _equipBattleAttrs;
        private BattleAttrs _battleAttrs;

        /// <summary>
        /// Raw basics from the server, equipment-only basics and basics with both equipment and
        /// clothes applied.
        /// </summary>
        private BasicAttrs _oriBasicAttrs;
        private BasicAttrs _equipBasicAttrs;
        private BasicAttrs _basicAttrs;
        /// <summary>
        /// Written only by SetTempBasicAttrs and read only by GetTempBasicAttr, so it does not feed
        /// any derived layer.
        /// </summary>
        private BasicAttrs _basicAttrsTemp;

        public PlayerAttrs()
        {
            Event = new EventDispatcher<AttrsEvent>();
            _oriBattleAttrs = new BattleAttrs();
            _equipBattleAttrs = new BattleAttrs();
            _battleAttrs = new BattleAttrs();
            _oriBasicAttrs = new BasicAttrs();
            _equipBasicAttrs = new BasicAttrs();
            _basicAttrs = new BasicAttrs();
            _basicAttrsTemp = new BasicAttrs();
        }

        #region Attrs Getter

        public BattleAttrs GetOriginalBattleAttrs()
        {
            return _oriBattleAttrs;
        }

        public BattleAttrs GetEquipBattleAttrs()
        {
            return _equipBattleAttrs;
        }

        public BattleAttrs GetBattleAttrs()
        {
            return _battleAttrs;
        }

        public BasicAttrs GetOriginalBasicAttrs()
        {
            return _oriBasicAttrs;
        }

        public BasicAttrs GetEquipBasicAttrs()
        {
            return _equipBasicAttrs;
        }

        public BasicAttrs GetBasicAttrs()
        {
            return _basicAttrs;
        }

        /// <summary>
        /// Per-type lookups read the layers as stored at the last rebuild and do not recompute
        /// anything.
        /// </summary>
        public int GetOriginalBattleAttr(BattleAttrType type)
        {
            return _oriBattleAttrs[type];
        }

        public int GetEquipBattleAttr(BattleAttrType type)
        {
            return _equipBattleAttrs[type];
        }

        public int GetBattleAttr(BattleAttrType type)
        {
            return _battleAttrs[type];
        }

        public int GetOriginalBasicAttr(BasicAttrType type)
        {
            return _oriBasicAttrs[type];
        }

        public int GetEquipBasicAttr(BasicAttrType type)
        {
            return _equipBasicAttrs[type];
        }

        public int GetBasicAttr(BasicAttrType type)
        {
            return _basicAttrs[type];
        }

        public int GetTempBasicAttr(BasicAttrType type)
        {
            return _basicAttrsTemp[type];
        }

        /// <summary>
        /// Invisible attributes have no stored base value, so the result is only the summed
        /// additive bonuses times the combined multiplier. With no additive bonus the result is 0,
        /// whatever the multipliers are.
        /// </summary>
        public float GetInvisibleAttr(InvisibleAttrType type)
        {
            int basicEquipAdd = Player.Instance.PlayerBackpack.GetEquipmentAttrAddition((int)type);
            float basicEquipMul = Player.Instance.PlayerBackpack.GetEquipmentAttrMultiplication((int)type);
            int basicClothesAdd = Player.Instance.PlayerClothes.GetClothesAttrAdd((int)type);
            float basicClothesMul = Player.Instance.PlayerClothes.GetClothesAttrMul((int)type);
            int finalAdd = basicEquipAdd + basicClothesAdd;
            // Multipliers merge around 1, so two neutral 1.0 values stay 1.0. Equipment +5 with
            // x1.2 and clothes +3 with x1.1 give 8 * (1.2 + 1.1 - 1) = 10.4.
            float finalMul = basicEquipMul + basicClothesMul - 1;
            return finalAdd*finalMul;
        }

        #endregion

        #region RPC Calls
        /// <summary>
        /// Element 0 is a status, and any value other than 0 abandons the update without an event.
        /// The list index is used as the numeric BasicAttrType value: indices 1 to 13 are raw
        /// basics and go through the clamping setter.
        /// </summary>
        private void SetAttributes(List<uint> attrs)
        {
            string result = string.Empty;
            if(attrs[0] != 0)
            {
                return;
            }
            for(int i=1;i<attrs.Count;i++)
            {
                if(i <= 13)
                {
                    BasicAttrType attrType = (BasicAttrType)Enum.Parse(typeof(BasicAttrType),i.ToString());
                    SetOriBasicAttr(attrType,(int)attrs[i]);
                }
                else
                {
                    // Indices past 13 wrap by modulo 13 onto the current basic layer, so index 14
                    // writes type 1 and index 20 writes type 7.
                    int attrIndex = i%13;
                    BasicAttrType attrType = (BasicAttrType)Enum.Parse(typeof(BasicAttrType),attrIndex.ToString());
                    SetBasicAttr(attrType,(int)attrs[i]);
                }
                result += attrs[i] + ", ";
            }
            // Raw battle stats must come from the freshly written raw basics. UpdateAdditionalAttr
            // then recomputes each _basicAttrs entry from the raw layer.
            ComputeBattleAttr(_oriBasicAttrs,_oriBattleAttrs);
            UpdateAdditionalAttr();
            // The event is raised only after every layer has been rebuilt, so listeners read
            // consistent values.
            Event.Dispatch(1, new AttrsEvent());
        }

        /// <summary>
        /// Modifiers are looked up by casting the attribute type to int, so basic and battle types
        /// share one numeric key space in the backpack and clothes lookups. Each basic entry and
        /// the four battle values ComputeBattleAttr writes are rebuilt from the raw layer on every
        /// call, so repeated calls do not stack modifiers on those entries.
        /// </summary>
        public void UpdateAdditionalAttr()
        {
            foreach(BasicAttrType attrType in Enum.GetValues(typeof(BasicAttrType)))
            {
                // Fatigue bypasses all modifiers and is copied unchanged into both layers, so it
                // keeps the 0 to 100 range that SetOriBasicAttr enforces.
                if(attrType == BasicAttrType.Fatigue)
                {
                    _basicAttrs[attrType] = _oriBasicAttrs[attrType];
                    _equipBasicAttrs[attrType] = _oriBasicAttrs[attrType];
                }
                else
                {
                    int basicAttrOri = _oriBasicAttrs[attrType];
                    int basicEquipAdd = Player.Instance.PlayerBackpack.GetEquipmentAttrAddition((int)attrType);
                    float basicEquipMul = Player.Instance.PlayerBackpack.GetEquipmentAttrMultiplication((int)attrType);
                    int basicClothesAdd = Player.Instance.PlayerClothes.GetClothesAttrAdd((int)attrType);
                    float basicClothesMul = Player.Instance.PlayerClothes.GetClothesAttrMul((int)attrType);
                    int finalAdd = basicEquipAdd + basicClothesAdd;
                    // Raw 100, equipment +20 at x1.1 and clothes +10 at x1.0 give (100 + 30) * 1.1
                    // = 143 for the full layer and (100 + 20) * 1.1 = 132 for the equipment layer.
                    // The int cast truncates toward zero.
                    float finalMul = basicEquipMul + basicClothesMul - 1;
                    _basicAttrs[attrType] = (int)((basicAttrOri + finalAdd)*finalMul);
                    // This step applies only the 9999 upper cap and no lower clamp.
                    _basicAttrs[attrType] = _basicAttrs[attrType] > 9999 ? 9999 : _basicAttrs[attrType];

                    _equipBasicAttrs[attrType] = (int)((basicAttrOri + basicEquipAdd)*basicEquipMul);
                    _equipBasicAttrs[attrType] = _equipBasicAttrs[attrType] > 9999 ? 9999 : _equipBasicAttrs[attrType];
                }
            }
            // Battle stats are derived from the modified basics first, and the loop below applies
            // battle-type modifiers on top of them.
            ComputeBattleAttr(_basicAttrs,_battleAttrs);
            ComputeBattleAttr(_equipBasicAttrs,_equipBattleAttrs);
            foreach(BattleAttrType attrType in Enum.GetValues(typeof(BattleAttrType)))
            {
                int battleAttrOri = _battleAttrs[attrType];
                int battleEquipAdd = Player.Instance.PlayerBackpack.GetEquipmentAttrAddition((int)attrType);
                float battleEquipMul = Player.Instance.PlayerBackpack.GetEquipmentAttrMultiplication((int)attrType);
                int battleClothesAdd = Player.Instance.PlayerClothes.GetClothesAttrAdd((int)attrType);
                float battleClothesMul = Player.Instance.PlayerClothes.GetClothesAttrMul((int)attrType);
                int finalAdd = battleEquipAdd + battleClothesAdd;
                float finalMul = battleEquipMul + battleClothesMul - 1;
                // Battle values use the same add-then-multiply rule as basics but get no 9999 cap.
                _battleAttrs[attrType] = (int)((battleAttrOri + finalAdd)*finalMul);
                // The equip battle value starts from _equipBattleAttrs, derived from the
                // equip-only basics, so clothes are not included.
                _equipBattleAttrs[attrType] = (int)((_equipBattleAttrs[attrType] + battleEquipAdd)*battleEquipMul);
            }
        }

        /// <summary>
        /// Position i in the list fills BasicAttrType value i + 1, so position 0 fills type 1.
        /// Positions whose value is not a defined member are skipped. There is no status element
        /// and no clamping.
        /// </summary>
        public void SetTempBasicAttrs(List<uint> attrs)
        {
            for(int i=0;i<attrs.Count;i++)
            {
                if(Enum.IsDefined(typeof(BasicAttrType),i+1))
                {
                    BasicAttrType attrType = (BasicAttrType)Enum.Parse(typeof(BasicAttrType),(i+1).ToString());
                    _basicAttrsTemp[attrType] = (int)attrs[i];
                }
            }
        }

        #endregion

        #region Attrs Setter
        /// <summary>
        /// Battle setters clamp into 0 to 9999.
        /// </summary>
        private void SetOriBattleAttr(BattleAttrType type,int value)
        {
            if(value < 0)
            {
                _oriBattleAttrs[type] = 0;
            }
            else if(value > 9999)
            {
                _oriBattleAttrs[type] = 9999;
            }
            else
            {
                _oriBattleAttrs[type] = value;
            }
        }

        private void SetBattleAttr(BattleAttrType type,int value)
        {
            if(value < 0)
            {
                _battleAttrs[type] = 0;
            }
            else if(value > 9999)
            {
                _battleAttrs[type] = 9999;
            }
            else
            {
                _battleAttrs[type] = value;
            }
        }

        /// <summary>
        /// Fatigue is capped at 100 before the general 9999 cap, so Fatigue 150 stores 100. A uint
        /// above int.MaxValue, cast unchecked in SetAttributes, arrives negative and stores 0.
        /// </summary>
        private void SetOriBasicAttr(BasicAttrType type,int value)
        {
            if(value < 0)
            {
                _oriBasicAttrs[type] = 0;
            }
            else if(type == BasicAttrType.Fatigue && value > 100)
            {
                _oriBasicAttrs[type] = 100;
            }
            else if(value > 9999)
            {
                _oriBasicAttrs[type] = 9999;
            }
            else
            {
                _oriBasicAttrs[type] = value;
            }
        }

        private void SetBasicAttr(BasicAttrType type,int value)
        {
            if(value < 0)
            {
                _basicAttrs[type] = 0;
            }
            else if(type == BasicAttrType.Fatigue && value > 100)
            {
                _basicAttrs[type] = 100;
            }
            else if(value > 9999)
            {
                _basicAttrs[type] = 9999;
            }
            else
            {
                _basicAttrs[type] = value;
            }
        }
        #endregion

        /// <summary>
        /// Each battle stat is one tenth of the sum of three basics, floored: Strength 30, Vitality
        /// 40 and Cooking 35 give Attack floor(10.5) = 10. Fatigue is not read, and only these four
        /// battle keys are written.
        /// </summary>
        private void ComputeBattleAttr(BasicAttrs basic, BattleAttrs battle)
        {
            int strength = basic[BasicAttrType.Strength];
            int spear = basic[BasicAttrType.Spear];
            int vitality = basic[BasicAttrType.Vitality];
            int dexterity = basic[BasicAttrType.Dexterity];
            int intelligence = basic[BasicAttrType.Intelligence];
            int sociality = basic[BasicAttrType.Sociality];
            int dancing = basic[BasicAttrType.Dancing];
            int riding = basic[BasicAttrType.Riding];
            int manner = basic[BasicAttrType.Manner];
            int music = basic[BasicAttrType.Music];
            int cooking = basic[BasicAttrType.Cooking];
            int chess = basic[BasicAttrType.Chess];

            battle[BattleAttrType.Attack] = (int)Mathf.Floor((strength + vitality + cooking)*0.1f);
            battle[BattleAttrType.Precision] = (int)Mathf.Floor((intelligence + dexterity + spear)*0.1f);
            battle[BattleAttrType.Dodge] = (int)Mathf.Floor((riding + dancing + chess)*0.1f);
            battle[BattleAttrType.Luck] = (int)Mathf.Floor((manner + sociality + music)*0.1f);
        }

        /// <summary>
        /// Creates a tracked op with a timeout of 7. Its Id travels with the request and comes back
        /// in the reply, which lets OnClientCmdReceived find it. If creation already reports an
        /// error, the op is returned unsent, so callers check Error either way.
        /// </summary>
        public AttrsRpcReq SendAttrsReq()
        {
            AttrsRpcReq op = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<AttrsRpcReq>(7f);

            if (op.Error != null)
                return op;

            // No payload lists are sent, and OnExecute forwards the nulls together with the op's
            // Id.
            op.Execute(AttrRpcCmd.AttrRequire, null, null);
            return op;
        }

        /// <summary>
        /// Expects intArgs to hold at least the status element. A failed status is logged and
        /// changes no attributes, and on success only AttrReply updates state. Either way, a
        /// tracked op with a matching id is completed with the mapped exception, which is null on
        /// success. A successful reply with an unknown id still updates attributes.
        /// </summary>
        public void OnClientCmdReceived(AttrRpcCmd cmd, ulong id, List<uint> intArgs, List<string> strArgs)
        {
            AttrRpcErrno errno = (AttrRpcErrno)intArgs[0];
            if (errno != AttrRpcErrno.Success)
            {
                TitanUtil.Log.Error("get error({0})", errno);
            }
            else
            {
                switch (cmd)
                {
                    case AttrRpcCmd.AttrReply:
                        SetAttributes(intArgs);
                        break;
                    default:
                        break;
                }
            }
            if (SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
            {
                AttrsRpcReq op = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<AttrsRpcReq>(id);
                op.Done(AttrsRpcReq.ToAttrsException(errno));
            }
        }
    }


    /// <summary>
    /// Errors come from two sources: a status-derived exception set by Done, or the base op's
    /// InternalError, which the AttrsException property converts on first read.
    /// </summary>
    public class AttrsRpcReq : AsyncOpBase
    {
        private AttrsException _attrsException;

        public AttrsRpcReq(ulong id, float timeout) : base(id, timeout)
        {
            _attrsException = null;
        }

        #region Property AttrsException & Error
        /// <summary>
        /// Internal error 4 becomes code 16 and any other becomes code 17 carrying the internal
        /// error text. The result is cached, so later reads return the same instance, and a
        /// non-null exception set by Done takes precedence.
        /// </summary>
        public AttrsException AttrsException
        {
            get
            {
                if (_attrsException == null && InternalError != null)
                {
                    switch (InternalError.No)
                    {
                        case 4:
                            _attrsException = new AttrsException(16);
                            break;
                        default:
                            _attrsException = new AttrsException(17, InternalError.ToString());
                            break;
                    }
                }

                return _attrsException;
            }
        }

        public override ExceptionBase Error
        {
            get
            {
                return AttrsException;
            }
        }
        #endregion


        #region Virtual Functions
        // args[0] : AttrRpcCmd, args[1]:cmds, args[2] : strargs
        protected override void OnExecute(params object[] args)
        {
            // The as casts turn a null or other-typed argument into null instead of throwing.
            AttrRpcCmd cmd = (AttrRpcCmd)args[0];
            List<uint> _intArgs = args[1] as List<uint>;
            List<string> _strArgs = args[2] as List<string>;
            SendAttrsServerCmd(cmd,Id, _intArgs, _strArgs);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Stores the outcome before completing the base op with null, so consumers see the error
        /// only through the overridden Error.
        /// </summary>
        public void Done(AttrsException attrsException)
        {
            _attrsException = attrsException;
            base.Done(null);
        }

        /// <summary>
        /// Success gives null, CooldownNotOver gives code 32, and any other status gives code 33
        /// carrying the raw status.
        /// </summary>
        public static AttrsException ToAttrsException(AttrRpcErrno errno, params object[] args)
        {
            switch (errno)
            {
                case AttrRpcErrno.Success:
                    return null;
                case AttrRpcErrno.CooldownNotOver:
                    return new AttrsException(32);
                default:
                    return new AttrsException(33, errno);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Sends the command as its numeric value, with the op id as the cookie the reply echoes
        /// back.
        /// </summary>
        protected static void SendAttrsServerCmd(AttrRpcCmd cmd, ulong id, List<uint> intArgs, List<string> strArgs)
        {
            SolbeNix.ServerRpc.PlayerAttributeServerCmd((uint)cmd, id, intArgs, strArgs);
        }
        #endregion
    }
}
