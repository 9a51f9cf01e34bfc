/*
 * Player is the singleton root that owns every per-player sub-model, and other code reaches them
 * through SingletonBase<Player>.Instance, as HeartMover does to add to PlayerInteraction.CurScore.
 * Awake builds all thirty-five sub-models and OnDestroy drops every reference. Start launches a
 * coroutine that waits frame by frame until the DesignTableManager singleton reports Ready and
 * then calls DoSomethingAfterDesignTableManagerReady. The properties are null before Awake and
 * after OnDestroy. Adding a sub-model takes a property, a line in Awake and a line in OnDestroy.
 */
using System.Collections;
using Game.Core.Common;
using Game.Play.Acc;
using Game.Play.Event;
using Game.Play.Achievement;
using Game.Play.Attrs;
using Game.Play.Avg;
using Game.Play.Backpack;
using Game.Play.Battle;
using Game.Play.Billing;
using Game.Play.Channel;
using Game.Play.Clothes;
using Game.Play.CharacterCards;
using Game.Play.Chat;
using Game.Play.CommonInfo;
using Game.Play.Competition;
using Game.Play.Currency;
using Game.Play.Edu;
using Game.Play.Energy;
using Game.Play.Finale;
using Game.Play.Friend;
using Game.Play.Gm;
using Game.Play.Interaction;
using Game.Play.LoginBonus;
using Game.Play.Mail;
using Game.Play.Map;
using Game.Play.Mission;
using Game.Play.Naming;
using Game.Play.Progress;
using Game.Play.Session;
using Game.Play.Schedule;
using Game.Play.ShareInfo;
using Game.Play.Ownership;
using Game.Play.Shop;
using Game.Play.Statistic;
using Game.Play.TokenSystem;
using Game.Play.Vip;

namespace Game.Play
{
    /// <summary>
    /// 玩家模型
    /// </summary>
    public sealed class Player : SingletonBase<Player>
    {
        #region SubCore

        /// <summary>
        /// 玩家账号相关属性
        /// </summary>
        public PlayerAcc PlayerAcc
        {
            // Account identity and the account web requests, used for the login token and redeem
            // code flows.
            get;
            // Private setter, so only Awake and OnDestroy assign it, as with every sub-model
            // below.
            private set;
        }

        /// <summary>
        /// Follows the same lifecycle as the others: created in Awake and cleared in OnDestroy.
        /// </summary>
        public PlayerAchievement PlayerAchievement
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家属性相关属性
        /// </summary>
        public PlayerAttrs PlayerAttrs
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家AVG进度相关属性
        /// </summary>
        public PlayerAvg PlayerAvg
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家背包相关属性
        /// </summary>
        public PlayerBackpack PlayerBackpack
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家战斗相关属性
        /// </summary>
        public PlayerBattle PlayerBattle
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家计费相关属性
        /// </summary>
        public PlayerBilling PlayerBilling
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家服务器通道相关属性
        /// </summary>
        public PlayerChannel PlayerChannel
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家服装相关属性
        /// </summary>
        public PlayerClothes PlayerClothes
        {
            get;
            private set;
        }

        public PlayerCharacterCards PlayerCharacterCards
        {
            get;
            private set;
        }
        /// <summary>
        /// 玩家聊天
        /// </summary>
        public PlayerChat PlayerChat
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家公共信息相关属性
        /// </summary>
        public PlayerCommonInfo PlayerCommonInfo
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家竞争相关属性
        /// </summary>
        public PlayerCompetition PlayerCompetition
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家货币相关属性
        /// </summary>
        public PlayerCurrency PlayerCurrency
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家教育系统相关属性
        /// </summary>
        public PlayerEdu PlayerEdu
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家体力相关属性
        /// </summary>
        public PlayerEnergy PlayerEnergy
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家事件相关属性
        /// </summary>
        public PlayerEvent PlayerEvent
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家终章相关属性
        /// </summary>
        public PlayerFinale PlayerFinale
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家好友相关属性
        /// </summary>
        public PlayerFriend PlayerFriend
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家GM相关属性
        /// </summary>
        public PlayerGm PlayerGm
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家的交互系统的数据
        /// </summary>
        /// <value>玩家的交互系统的数据</value>
        public PlayerInteraction PlayerInteraction
        {
            // HeartMover adds each collected heart's score to CurScore on this object, so it must
            // exist while hearts are in flight.
            get;
            private set;
        }

        /// <summary>
        /// 玩家登录奖励相关属性
        /// </summary>
        public PlayerLoginBonus PLayerLoginBonus
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家邮箱相关属性
        /// </summary>
        public PlayerMail PlayerMail
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家地图相关属性
        /// </summary>
        public PlayerMap PlayerMap
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家关卡相关属性
        /// </summary>
        public PlayerMission PlayerMission
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家命名相关属性
        /// </summary>
        public PlayerNaming PlayerNaming
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家进度相关属性
        /// </summary>
        public PlayerProgress PlayerProgress
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家会话相关属性
        /// </summary>
        public PlayerSession PlayerSession
        {
            get;
            private set;
        }
        /// <summary>
        /// 玩家限时活动相关属性
        /// </summary>
        public PlayerSchedule PlayerSchedule
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家分享相关属性
        /// </summary>
        public PlayerShareInfo PlayerShareInfo
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家所有权相关属性
        /// </summary>
        public PlayerOwnership PlayerOwnership
        {
            get;
            private set;
        }

        /// <summary>
        /// 商城
        /// </summary>
        public PlayerShop PlayerShop
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家统计相关属性
        /// </summary>
        public PlayerStatistic PlayerStatistic
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家代币相关属性
        /// </summary>
        public PlayerTokenSystem PlayerTokenSystem
        {
            get;
            private set;
        }

        /// <summary>
        /// 玩家会员相关属性
        /// </summary>
        public PlayerVip PlayerVip
        {
            get;
            private set;
        }
        #endregion

        #region Unity3D Interface
        void Awake()
        {
            // Sub-models are built in this listing order. A constructor that looked one up through
            // this Player would see null for any property assigned on a later line. PlayerAcc's
            // constructor only empties Acc.
            this.PlayerAcc = new PlayerAcc();
            this.PlayerAchievement = new PlayerAchievement();
            this.PlayerAttrs = new PlayerAttrs();
            this.PlayerAvg = new PlayerAvg();
            this.PlayerBackpack = new PlayerBackpack();
            this.PlayerBattle = new PlayerBattle();
            this.PlayerBilling = new PlayerBilling();
            this.PlayerChannel = new PlayerChannel();
            this.PlayerClothes = new PlayerClothes();
            this.PlayerCharacterCards = new PlayerCharacterCards();
            this.PlayerChat = new PlayerChat();
            this.PlayerCommonInfo = new PlayerCommonInfo();
            this.PlayerCompetition = new PlayerCompetition();
            this.PlayerCurrency = new PlayerCurrency();
            this.PlayerEdu = new PlayerEdu();
            this.PlayerEnergy = new PlayerEnergy();
            this.PlayerEvent = new PlayerEvent();
            this.PlayerFinale = new PlayerFinale();
            this.PlayerFriend = new PlayerFriend();
            this.PlayerGm = new PlayerGm();
            this.PlayerInteraction = new PlayerInteraction();
            this.PLayerLoginBonus = new PlayerLoginBonus();
            this.PlayerMail = new PlayerMail();
            this.PlayerMap = new PlayerMap();
            this.PlayerMission = new PlayerMission();
            this.PlayerNaming = new PlayerNaming();
            this.PlayerProgress = new PlayerProgress();
            this.PlayerSession = new PlayerSession();
            this.PlayerSchedule = new PlayerSchedule();
            this.PlayerShareInfo = new PlayerShareInfo();
            this.PlayerOwnership = new PlayerOwnership();
            this.PlayerShop = new PlayerShop();
            this.PlayerStatistic = new PlayerStatistic();
            this.PlayerTokenSystem = new PlayerTokenSystem();
            // From here until OnDestroy, every property above is non-null.
            this.PlayerVip = new PlayerVip();
        }

        // Use this for initialization
        void Start()
        {
            // Runs from Start, after Awake has built the sub-models. The coroutine is tied to this
            // object and ends if the object is destroyed or deactivated.
            StartCoroutine(WaitDesignTableManager());
        }

        /// <summary>
        /// Clearing the references lets the sub-models be collected once nothing else holds them.
        /// Later reads through a stale Player then return null instead of old state.
        /// </summary>
        void OnDestroy()
        {
            this.PlayerAcc = null;
            this.PlayerAchievement = null;
            this.PlayerAttrs = null;
            this.PlayerAvg = null;
            this.PlayerBackpack = null;
            this.PlayerBattle = null;
            this.PlayerBilling = null;
            this.PlayerChannel = null;
            this.PlayerClothes = null;
            this.PlayerCharacterCards = null;
            this.PlayerChat = null;
            this.PlayerCommonInfo = null;
            this.PlayerCompetition = null;
            this.PlayerCurrency = null;
            this.PlayerEdu = null;
            this.PlayerEnergy = null;
            this.PlayerEvent = null;
            this.PlayerFinale = null;
            this.PlayerFriend = null;
            this.PlayerGm = null;
            this.PlayerInteraction = null;
            this.PLayerLoginBonus = null;
            this.PlayerMail = null;
            this.PlayerMap = null;
            this.PlayerMission = null;
            this.PlayerNaming = null;
            this.PlayerProgress = null;
            this.PlayerSession = null;
            this.PlayerSchedule = null;
            this.PlayerShareInfo = null;
            this.PlayerOwnership = null;
            this.PlayerShop = null;
            this.PlayerStatistic = null;
            this.PlayerTokenSystem = null;
            // Last of the thirty-five; this list must stay in step with the properties and with
            // Awake.
            this.PlayerVip = null;
        }
        #endregion Unity3D Interface

        /// <summary>
        /// Called exactly once by WaitDesignTableManager, on the frame the design tables are first
        /// seen Ready, so anything placed here may read them.
        /// </summary>
        private void DoSomethingAfterDesignTableManagerReady()
        {
        }

        /// <summary>
        /// Started only from Start, so it runs once per Player instance.
        /// </summary>
        private IEnumerator WaitDesignTableManager()
        {
            // Polls once per frame rather than waiting on an event. If Ready never turns true, the
            // loop keeps yielding for the life of this object and the hook is never called.
            while (!Game.Core.Common.SingletonBase<Game.Core.Form.DesignTableManager>.Instance.Ready)
            {
                yield return null;
            }

            // Runs inside the coroutine, in the same frame that Ready was seen true.
            DoSomethingAfterDesignTableManagerReady();
        }
    }
}
