/*
 * Runs the pre-round battle panel. It shows round points, player and enemy attributes, a stacked
 * skill-point bar, mount advantage and an assist picker, then reports the chosen strategy and
 * assist through Event. SetDesignTable, SetInfo and SetUICamera supply the lookup tables, battle
 * state and camera, and must be called before DoShowAssistPage. OnPanelEnable runs Init once to
 * wire listeners, clone backpack slots and build tween players. DoShowAssistPage rebuilds the
 * assist list, picks a default assist, fills both info pages and starts a 30-second countdown. The
 * selected assist IID and type are shared state read by the attribute, skill-bar and checkmark
 * code. StrategySelected ends the countdown through _isStrategySelected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game.Core.Extension;

namespace Game.Gui.Panel {
	public class PanelSkill : Game.Core.Gui.Panel.PanelBase {
		/// <summary>
		/// Candidate scales for the attribute graphs. GetAttrDisplayBracket picks the smallest
		/// value at or above the largest base attribute, and that value maps to full graph height.
		/// For example, a largest attribute of 1200 gives 2000.
		/// </summary>
		private enum AttrBracket {
			Section1 = 500,
			Section2 = 1000,
			Section3 = 2000,
			Section4 = 3000,
			Section5 = 5000,
			Section6 = 10000,
		}

		/// <summary>
		/// Values are icon IDs passed to ChangeUISpriteAtlasAndIcon for the round-result sprites in
		/// _pointIcon.
		/// </summary>
		private enum PointIcon {
			Win = 189,	// Winning round
			Lose = 190,	// Losing round
			Unknown = 191,	// Unknown round
		}

		/// <summary>
		/// ShowMainInfoPage picks an entry by position with round - 1, so only rounds 1 to 3 have
		/// an icon.
		/// </summary>
		private enum RoundIcon {
			Round1 = 181,
			Round2 = 182,
			Round3 = 183,
		}

		/// <summary>
		/// OnOpenToolTip maps the position of a pressed button in _toolTipBtn to the value at the
		/// same position here, so the button order in the inspector must follow this declaration
		/// order.
		/// </summary>
		public enum AttrDesc {
			Attack = 435,
			Precision = 436,
			Dodge = 437,
			Luck = 438,
			FatalAttack = 439,
			FatalDodge = 440,
			Critical = 441,
		}

		/// <summary>
		/// Each value must equal the tweenGroup number set on child UITweeners. Init disables those
		/// tweeners and creates one UIPlayTween per value, so these groups play only through
		/// PlayTweenGroup.
		/// </summary>
		private enum TweenGroup {
			AssistList = 2,
			EnemyInfoOpen = 3,
			EnemyInfoClose = 4,
			MountAdvantage = 5,
			SkillInfo = 6,
		}

		/// <summary>
		/// Serializable so the inspector can wire one label set for the player and one for the
		/// enemy. SetIconAndName and SetAttrInfo fill it.
		/// </summary>
		[Serializable]
		public class CharacterInfo {
			public UISprite CharIcon;
			public UILabel CharName;
			public UILabel Attack;
			public UILabel Precision;
			public UILabel Dodge;
			public UILabel Luck;
			public UILabel FatalAttack;
			public UILabel FatalDodge;
			public UILabel Critical;
		}

		/// <summary>
		/// SetAttrInfo drives each sprite's height from one attribute and its width from another,
		/// so each attribute stretches two adjacent sprites. Attack sets RightTop height and
		/// LeftTop width, Precision sets LeftTop height and LeftBottom width, Dodge sets
		/// RightBottom height and RightTop width, and Luck sets LeftBottom height and RightBottom
		/// width.
		/// </summary>
		[Serializable]
		public class AttributeGraph {
			public UISprite LeftTop;
			public UISprite LeftBottom;
			public UISprite RightTop;
			public UISprite RightBottom;
		}

		/// <summary>
		/// Key in equippedAssist whose assist is left out of the backpack list and ignored by the
		/// equipped mark.
		/// </summary>
		private const int _NON_COVERED_SLOT = 1;
		private const int _DEFAULT_ASSIST	= 10702;	// default self Assist, it will assign when you don't have any assist
		/// <summary>
		/// Init adds this count minus one copies of the template item to the grid, so together with
		/// the template this many slots exist.
		/// </summary>
		private const int _DEFAULT_BACKPACK_ASSIST_COUNT = 21;
		/// <summary>
		/// Countdown length in seconds before the Attack strategy is chosen automatically.
		/// </summary>
		private const float _ASSIST_COUNT_DOWN = 30.0f;

		[SerializeField]
		private GameObject _mainInfoPage;
		[SerializeField]
		private GameObject _strategyPage;
		[SerializeField]
		private GameObject _playerInfoPage;
		[SerializeField]
		private GameObject _enemyInfoPage;
		[SerializeField]
		private GameObject _backpackAssistPage;

		// Gameobject
		[SerializeField]
		private UISprite[] _assistCountDown = new UISprite[2];
		[SerializeField]
		private UISprite[] _pointIcon = new UISprite[(int)Enum.GetValues(typeof(PointIcon)).Length];
		[SerializeField]
		private UISprite[] _attrPowerUp = new UISprite[4];
		[SerializeField]
		private GameObject _playerMountAdvantage;
		[SerializeField]
		private GameObject _enemyMountAdvantage;

		[SerializeField]
		private UIButton _selectedAssistButton;
		[SerializeField]
		private UIButton _attackButton;
		[SerializeField]
		private UIButton _precisionButton;
		[SerializeField]
		private UIButton _dodgeButton;
		/// <summary>
		/// The order must match AttrDesc, because the button index selects the description ID.
		/// </summary>
		[SerializeField]
		private UIButton[] _toolTipBtn = new UIButton[Enum.GetValues(typeof(AttrDesc)).Length];	// Only for self and foe Attrb

		[SerializeField]
		private UISprite _roundIcon;

		//self info
		[SerializeField]
		private CharacterInfo _playerInfo;
		//foe info
		[SerializeField]
		private CharacterInfo _enemyInfo;

		[SerializeField]
		private GameObject _skillBar;
		[SerializeField]
		private UISprite _skillBarBase;
		[SerializeField]
		private GameObject _skillBarEnd;
		[SerializeField]
		private GameObject _skillLabelWindow;
		[SerializeField]
		private UILabel _skillLabel;

		[SerializeField]
		private AttributeGraph _playerAttrGraph;
		[SerializeField]
		private AttributeGraph _enemyAttrGraph;

		[SerializeField]
		private GameObject _backPackAssistItem;
		[SerializeField]
		private UIButton _backPackConfirm;
		[SerializeField]
		private UIButton _backPackCancel;
		[SerializeField]
		private UISprite _backPackCheck;
		[SerializeField]
		private UICustomScrollView _backpackScrollView;
		[SerializeField]
		private UICustomGrid _backpackGrid;


		/// <summary>
		/// Created in OnPanelAwake and cleared in UnInit. It carries skill-bar hover, tooltip press
		/// and strategy choice events to listeners.
		/// </summary>
		public Game.Core.Event.EventDispatcher<PanelSkillEvent> Event { get; private set; }

		private Camera _uiCamera;
		private Game.Play.Battle.BattleBaseInfo _baseInfo;
		private Dictionary<TweenGroup, UIPlayTween> _uiPlayTweens;
		/// <summary>
		/// Clones of _skillBarBase made lazily by ShowSkillBar, one per skill, and reused by index
		/// on later refreshes.
		/// </summary>
		private List<UISprite> _skillBarSub = new List<UISprite>();
		/// <summary>
		/// ShowSkillBar picks a color by sorted skill position modulo three, so a fourth skill
		/// reuses the first color.
		/// </summary>
		private readonly Color[] SkillBarColor = new []{
			new Color(0.9725490f, 0.5058824f, 1.0000000f, 1.0000000f),	// attack
			new Color(0.0431372f, 0.3333333f, 0.7490196f, 1.0000000f),	// precision
			new Color(0.1254902f, 0.9411765f, 0.1960784f, 1.0000000f),	// dodge
		};

		/// <summary>
		/// Current assist choice. Attribute, skill-bar, icon and checkmark code all read this pair.
		/// </summary>
		private int _selectedAssistIID = 0;
		private int _selectedAssistType = 0;
		/// <summary>
		/// Snapshot taken when the backpack opens. OnBackpackCancel restores the selected pair from
		/// it.
		/// </summary>
		private int _selectingAssistIID = 0;
		private int _selectingAssistType = 0;
		/// <summary>
		/// These two lists run in parallel: the same index gives an assist's IID and its
		/// BattleAssistType.
		/// </summary>
		private List<int> _backpackAssistIID = new List<int>();
		private List<int> _backpackAssistType = new List<int>();
		/// <summary>
		/// Luck taken from the player's assist-adjusted attributes in SetPlayerAttrInfo.
		/// GetUpdatedSkillPointTable uses it to cut attack points, so it must be refreshed before
		/// ShowSkillBar.
		/// </summary>
		private int _luck = 0;

		/// <summary>
		/// Stops Init from running again when the panel is re-enabled, which would add listeners,
		/// grid items and tween components a second time.
		/// </summary>
		private bool _isInitDone = false;
		/// <summary>
		/// Set by StrategySelected. ShowAssistCountDown checks it each frame and stops early when
		/// it is true.
		/// </summary>
		private bool _isStrategySelected = false;
		/// <summary>
		/// While true, the strategy buttons and the backpack button ignore clicks.
		/// </summary>
		private bool _isBackpackOpening = false;
		private UICustomScrollViewItem[] _backpackScrollViewItem = null;

		private Game.Form.Table.AttupDesignTable _attupTbl;
		private Game.Form.Table.CharacterDesignTable _characterTbl;
		private Game.Form.Table.EnemyDesignTable _enemyTbl;
		private Game.Form.Table.ItemDesignTable _itemTbl;
		private Game.Form.Table.ItemBattleAidDesignTable _itemBattleAidTbl;
		private Game.Form.Table.SkillDesignTable _skillTbl;

		/// <summary>
		/// Creates the dispatcher before anything can subscribe. Init is deferred to OnPanelEnable.
		/// </summary>
		protected override void OnPanelAwake() {
			_isInitDone = false;
			Event = new Game.Core.Event.EventDispatcher<PanelSkillEvent>();
		}

		protected override void OnPanelStart() {
		}

		/// <summary>
		/// Runs each frame once a camera is set. It dispatches a show event while the mouse button
		/// is held over the skill bar, and a hide event with an empty name on every other frame.
		/// </summary>
		protected override void OnPanelUpdate() {
			if(_uiCamera != null && Input.GetMouseButton(0) && ColliderDetect()){
				ShowSkillInfo(true);
			}else{
				ShowSkillInfo(false);
			}
		}

		protected override void OnPanelEnable() {
 			// Init returns at once after the first run, so enabling the panel again only re-enters
 			// this call.
 			Init();
		}

		protected override void OnPanelDisable() {
		}

		protected override void OnPanelDestroy() {
			// During shutdown the teardown is skipped and references are left as they are.
			if(Game.Core.Common.GameRuntime.IsShuttingDown){
				return;
			}
			UnInit();
		}

		/// <summary>
		/// All six tables should be set before DoShowAssistPage. Most lookups skip quietly when a
		/// table is null, but GetUpdatedAttrs reads _attupTbl whenever the battle-aid table knows
		/// the assist.
		/// </summary>
		public void SetDesignTable(	Game.Form.Table.AttupDesignTable attupTbl, 
									Game.Form.Table.CharacterDesignTable characterTbl, 
									Game.Form.Table.EnemyDesignTable enemyTbl, 
									Game.Form.Table.ItemDesignTable itemTbl, 
									Game.Form.Table.ItemBattleAidDesignTable itemBattleAidTbl,
									Game.Form.Table.SkillDesignTable skillTbl){
			_attupTbl = attupTbl;
			_characterTbl = characterTbl;
			_enemyTbl = enemyTbl;
			_itemTbl = itemTbl;
			_itemBattleAidTbl = itemBattleAidTbl;
			_skillTbl = skillTbl;
		}

		/// <summary>
		/// Public entry point that (re)builds the whole pre-round view.
		/// </summary>
		public void DoShowAssistPage(){
			ShowAssistPage();
		}

		public void SetInfo(Game.Play.Battle.BattleBaseInfo baseInfo){
			this._baseInfo = baseInfo;
		}

		public void	SetUICamera(Camera uiCamera){
			this._uiCamera = uiCamera;
		}

		/// <summary>
		/// Order matters here. The backpack list must be rebuilt before SetDefaultSelectedAssist,
		/// which falls back to its first entry. The selected assist must be set before
		/// SetPlayerInfoPage, which reads it for attributes and the skill bar. ShowMainInfoPage
		/// comes last because it starts the countdown.
		/// </summary>
		private void ShowAssistPage(){
			_playerInfoPage.SetActive(true);
			_enemyInfoPage.SetActive(false);
			_strategyPage.SetActive(true);

			_isStrategySelected = false;

			RefreshBackapckAssistInfo();
			SetDefaultSelectedAssist();

			ActiveBackpackPage(false);
			SetPlayerInfoPage();
			SetEnemyInfoPage();
			ShowMainInfoPage();
		}

		/// <summary>
		/// Each point entry equal to 1 shows a win, any other value shows a loss, and slots past
		/// the list show unknown. For example, points [1, 0] show Win, Lose, Unknown, and round 3
		/// shows the Round3 icon.
		/// </summary>
		private void ShowMainInfoPage(){
			if( _baseInfo == null ){
				return;
			}
			_mainInfoPage.SetActive(true);

			List<int> pointList = _baseInfo.point;
			int round = pointList.Count + 1;

			for( int i = 0; i < _pointIcon.Length; i++ ){
				if ( i >= pointList.Count ){
					ChangeUISpriteAtlasAndIcon(_pointIcon[i],(int)PointIcon.Unknown);
				}else if ( pointList[i] == 1 ){
					ChangeUISpriteAtlasAndIcon(_pointIcon[i],(int)PointIcon.Win);
				}else{
					ChangeUISpriteAtlasAndIcon(_pointIcon[i],(int)PointIcon.Lose);
				}
			}

			int roundIconID = (int)Enum.GetValues(typeof(RoundIcon)).GetValue(round - 1);
			ChangeUISpriteAtlasAndIcon(_roundIcon,roundIconID);

			// Each call starts a new countdown coroutine.
			StartCoroutine(ShowAssistCountDown());
		}

		/// <summary>
		/// Counts down by frame time and redraws two digits from the SilverNumberIcon values, taken
		/// by index 0 to 9. If no strategy is chosen before zero, Attack is submitted.
		/// </summary>
		private IEnumerator ShowAssistCountDown(){
			float countDown = _ASSIST_COUNT_DOWN;
			while (countDown > 0){
				if (_isStrategySelected){
					yield break;
				}

				// For example, 25.7 seconds truncates to 25, giving tens 2 and units 5.
				int tensNum = (int)(countDown) / 10 % 10;
				int unitsNum = (int)countDown % 10;
				int tensIconID = (int)Enum.GetValues(typeof(Game.Common.SilverNumberIcon)).GetValue(tensNum);
				int unitsIconID = (int)Enum.GetValues(typeof(Game.Common.SilverNumberIcon)).GetValue(unitsNum);
				ChangeUISpriteAtlasAndIcon(_assistCountDown[0],tensIconID);
				ChangeUISpriteAtlasAndIcon(_assistCountDown[1],unitsIconID);

				yield return null;
				countDown -= Time.deltaTime;
			}
			StrategySelected((int)Game.Play.Battle.BattleStrategy.Attack);
		}

		private void SetPlayerInfoPage(){
			// SetPlayerAttrInfo must run before ShowSkillBar, because it updates _luck, which the
			// skill point table subtracts from attack points.
			SetPlayerAttrInfo();
			ShowSkillBar();
			SetPlayerIconAndName();
			ShowMountAdvantage();
		}

		private void SetPlayerIconAndName(){
			// Unlike most steps, this reads _baseInfo without a null check.
			int playerId = _baseInfo.player;
			if( _characterTbl != null && _characterTbl.IsIDExist(playerId) ){
				int playerIcon = _characterTbl.GetDesignData(playerId).icon;
				string playerName = _characterTbl.GetDesignData(playerId).shortName;
				SetIconAndName(_playerInfo,playerIcon,playerName);
			}
		}

		private void SetPlayerAttrInfo(){
			// Takes the selected assist's foreignId as its battle-aid ID and adds that aid's
			// attribute bonuses to the buffed attributes. Luck from the result is stored in _luck.
			// If the item is unknown, it logs an error and leaves the labels and _luck unchanged.
			if(_baseInfo != null && _baseInfo.equippedAssist != null ){
				int assistIID = _selectedAssistIID;
				if( _itemTbl != null && _itemTbl.IsIDExist(assistIID) ){
					int assistTypeID = _itemTbl.GetDesignData(assistIID).foreignId;
					Dictionary<int,float> bufferedAttributes = _baseInfo.buffedAttrs;
					Dictionary<int,float> updatedAttributes = GetUpdatedAttrs(bufferedAttributes, assistTypeID);
					SetAttrInfo(updatedAttributes, _playerInfo, _playerAttrGraph);
					if( updatedAttributes.ContainsKey((int)Play.Attrs.BattleAttrType.Luck)){
						_luck = (int) updatedAttributes[(int)Play.Attrs.BattleAttrType.Luck];
					}
				}else{
					TitanUtil.Log.Error("Assist item ID {0} is missing",assistIID);
				}
			}
		}

		/// <summary>
		/// Enemy attributes are the growth-scaled base values from GetEnemyBaseAttrs plus the
		/// assist the enemy table assigns for the current round, which is the point count plus one.
		/// </summary>
		private void SetEnemyInfoPage(){
			if( _baseInfo == null ){
				return;
			}
			int enemyId = _baseInfo.enemy;
			if( _enemyTbl != null && _enemyTbl.IsIDExist(enemyId) ){
				int enemyIcon = _enemyTbl.GetDesignData(enemyId).icon;
				string enemyName = _enemyTbl.GetDesignData(enemyId).name;
				SetIconAndName(_enemyInfo, enemyIcon, enemyName);

				Dictionary<int, float> enemyBaseAttrs = GetEnemyBaseAttrs();

				if( _baseInfo.point != null ){
					int round = _baseInfo.point.Count + 1;
					int assistTypeID = _enemyTbl.GetEnemyAssistId(enemyId, round);
					Dictionary<int,float> updatedAttributes = GetUpdatedAttrs(enemyBaseAttrs, assistTypeID);
					SetAttrInfo(updatedAttributes, _enemyInfo, _enemyAttrGraph);
				}
			}
		}

		/// <summary>
		/// An icon ID of 0 hides the icon sprite, but the name is always written.
		/// </summary>
		private void SetIconAndName(CharacterInfo charcterInfo, int iconID, string name){
			if (iconID != 0) {
				charcterInfo.CharIcon.gameObject.SetActive(true);
				Game.Core.Gui.Component.AssignAtlasCtrl assignAtlasCtrl = charcterInfo.CharIcon.gameObject.GetAddComponent<Game.Core.Gui.Component.AssignAtlasCtrl>();
				assignAtlasCtrl.SetIconAtlasById(iconID);
			}else{
				charcterInfo.CharIcon.gameObject.SetActive(false);
			}
			charcterInfo.CharName.text = name;
		}

		/// <summary>
		/// The attrs dictionary must contain Attack, Precision, Dodge and Luck, because the
		/// indexers throw on a missing key. These four are printed rounded to whole numbers. The
		/// three special values become message texts graded by SetSpecialValueText.
		/// </summary>
		private void SetAttrInfo( Dictionary<int, float> attrs, CharacterInfo charaInfo, AttributeGraph attrGraph){
			charaInfo.Attack.text = string.Format("{0}",attrs[(int)Play.Attrs.BattleAttrType.Attack].ToString("0"));
			charaInfo.Precision.text = string.Format("{0}",attrs[(int)Play.Attrs.BattleAttrType.Precision].ToString("0"));
			charaInfo.Dodge.text = string.Format("{0}",attrs[(int)Play.Attrs.BattleAttrType.Dodge].ToString("0"));
			charaInfo.Luck.text = string.Format("{0}",attrs[(int)Play.Attrs.BattleAttrType.Luck].ToString("0"));

			SetSpecialValueText(charaInfo.FatalAttack,GetFatalAttackValue(attrs));
			SetSpecialValueText(charaInfo.FatalDodge,GetFatalDodgeValue(attrs));
			SetSpecialValueText(charaInfo.Critical,GetCriticalValue(attrs));

			// Each attribute is divided by the shared bracket, capped at 1, and multiplied by 134
			// pixels. For example, Attack 750 with bracket 1000 gives 0.75 × 134 = 100.5,
			// truncated to 100.
			int attrDisplayBracket = GetAttrDisplayBracket();
			int attrDisplayHeight = 134;
			float heightPercent = 0.0f;

			heightPercent = Math.Min( (float)(attrs[(int)Play.Attrs.BattleAttrType.Attack] / attrDisplayBracket), 1.0f);
			attrGraph.RightTop.height = (int)(heightPercent * attrDisplayHeight);
			attrGraph.LeftTop.width = (int)(heightPercent * attrDisplayHeight);

			heightPercent = Math.Min( (float)(attrs[(int)Play.Attrs.BattleAttrType.Precision] / attrDisplayBracket), 1.0f);
			attrGraph.LeftTop.height = (int)(heightPercent * attrDisplayHeight);
			attrGraph.LeftBottom.width = (int)(heightPercent * attrDisplayHeight);

			heightPercent = Math.Min( (float)(attrs[(int)Play.Attrs.BattleAttrType.Dodge] / attrDisplayBracket), 1.0f);
			attrGraph.RightBottom.height = (int)(heightPercent * attrDisplayHeight);
			attrGraph.RightTop.width = (int)(heightPercent * attrDisplayHeight);

			heightPercent = Math.Min( (float)(attrs[(int)Play.Attrs.BattleAttrType.Luck] / attrDisplayBracket), 1.0f);
			attrGraph.LeftBottom.height = (int)(heightPercent * attrDisplayHeight);
			attrGraph.RightBottom.width = (int)(heightPercent * attrDisplayHeight);
		}

		/// <summary>
		/// Grades the value into one message: 80 or more is very high, 50 up to 80 is high, 20 up
		/// to 50 is medium, and anything lower, including negatives, is low. The label's current
		/// text becomes the single argument of the chosen message. For example, 65 picks
		/// BattleSpecialValueHigh.
		/// </summary>
		private void SetSpecialValueText(UILabel uiLabel, float value){
			Game.Gui.Component.UILabelString component = uiLabel.gameObject.GetAddComponent<Game.Gui.Component.UILabelString>();
			object[] args = { uiLabel.text };
			int iconID = 0;
			if( value >= 80.0f ){
				iconID = (int)Game.Common.SysMsgID.BattleSpecialValueVeryHigh;
			}else if( value < 80.0f && value >= 50.0f ){
				iconID = (int)Game.Common.SysMsgID.BattleSpecialValueHigh;
			}else if( value < 50.0f && value >= 20.0f ){
				iconID = (int)Game.Common.SysMsgID.BattleSpecialValueMedium;
			}else{
				iconID = (int)Game.Common.SysMsgID.BattleSpecialValueLow;
			}

			component.SetNewIdAndChangeText( iconID, args );
		}

		/// <summary>
		/// Both graphs use one bracket, so player and enemy bars share a scale. The maximum covers
		/// the player's unbuffed base attributes and the enemy's growth-scaled base attributes. For
		/// example, a player maximum of 900 and an enemy maximum of 1100 give 2000. A maximum of 0
		/// gives 500, and a maximum above 10000 matches no bracket, so the result is 0.
		/// </summary>
		private int GetAttrDisplayBracket(){
			float maxAttr = 0.0f;
			Dictionary<int,float> playerAttr = _baseInfo != null ? _baseInfo.baseAttrs : null;
			if( playerAttr != null ){
				// This loop relies on the attack to luck IDs being consecutive in BattleAttrType.
				for( int i = (int)Play.Attrs.BattleAttrType.Attack; i <= (int)Play.Attrs.BattleAttrType.Luck ; i++ ){
					if( playerAttr.ContainsKey(i) && playerAttr[i] > maxAttr ){
						maxAttr = playerAttr[i];
					}
				}
			}
			Dictionary<int,float> enemyAttr = GetEnemyBaseAttrs();
			if( enemyAttr != null ){
				for( int i = (int)Play.Attrs.BattleAttrType.Attack; i <= (int)Play.Attrs.BattleAttrType.Luck ; i++ ){
					if( enemyAttr.ContainsKey(i) && enemyAttr[i] > maxAttr ){
						maxAttr = enemyAttr[i];
					}
				}
			}

			int result = 0;
			// The enumeration order does not matter, because the loop keeps the smallest
			// qualifying value.
			foreach( AttrBracket attrb in Enum.GetValues(typeof(AttrBracket))){
				if( (int)attrb >= maxAttr ){
					if( result == 0 || result > (int)attrb){
						result = (int)attrb;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Returns null when _baseInfo, the enemy table or the enemy row is missing. Callers such
		/// as SetEnemyInfoPage check the row first.
		/// </summary>
		private Dictionary<int, float> GetEnemyBaseAttrs(){
			int enemyId = _baseInfo != null ? _baseInfo.enemy : 0;
			Dictionary<int, float> result = new Dictionary<int, float>();
			if ( _baseInfo == null || _enemyTbl == null || !_enemyTbl.IsIDExist(enemyId) ){
				return null;
			}
				
			float multiplePercent = 1.0f;
			Game.Form.Row.EnemyDesignData enemyDesignData = _enemyTbl.GetDesignData(enemyId);
			// For growing enemies, the player's largest base attribute is compared with overVal.
			// Each intervalVal step beyond it adds multiple to the scale. For example, a maximum
			// of 1300, overVal 1000, intervalVal 100 and multiple 0.1 give 3 steps and a scale of
			// 1.3. This needs all four base attribute keys to be present.
			if( enemyDesignData.IsGrow() ){
				float maxBaseAttr = Mathf.Max( new float[]{
					_baseInfo.baseAttrs[(int)Play.Attrs.BattleAttrType.Attack],
					_baseInfo.baseAttrs[(int)Play.Attrs.BattleAttrType.Precision],
					_baseInfo.baseAttrs[(int)Play.Attrs.BattleAttrType.Dodge],
					_baseInfo.baseAttrs[(int)Play.Attrs.BattleAttrType.Luck]});
				if( maxBaseAttr > enemyDesignData.overVal ){
					int diffAttr = (int)(maxBaseAttr - enemyDesignData.overVal);
					int diffAmount = (int)Mathf.Ceil( diffAttr / enemyDesignData.intervalVal );
					multiplePercent = 1.0f + (diffAmount * enemyDesignData.multiple);
				}
			}

			result.Add((int)Play.Attrs.BattleAttrType.Attack, (float)(enemyDesignData.attack * multiplePercent));
			result.Add((int)Play.Attrs.BattleAttrType.Precision, (float)(enemyDesignData.precision * multiplePercent));
			result.Add((int)Play.Attrs.BattleAttrType.Dodge, (float)(enemyDesignData.dodge * multiplePercent));
			result.Add((int)Play.Attrs.BattleAttrType.Luck, (float)(enemyDesignData.luck * multiplePercent));

			return result;
		}

		/// <summary>
		/// Fatal attack is headshot chance plus fall chance, and a missing key counts as 0.
		/// </summary>
		private float GetFatalAttackValue( Dictionary<int,float> attr ){
			float result = 0.0f;
			if( attr != null ){
				if( attr.ContainsKey((int) Play.Attrs.InvisibleAttrType.HeadshotChance) ){
					result += attr[ (int) Play.Attrs.InvisibleAttrType.HeadshotChance ];
				}
				if( attr.ContainsKey((int) Play.Attrs.InvisibleAttrType.FallChance) ){
					result += attr[ (int) Play.Attrs.InvisibleAttrType.FallChance ];
				}
			}
			return result;
		}

		/// <summary>
		/// Fatal dodge is the sum of both resist chances, with missing keys counted as 0.
		/// </summary>
		private float GetFatalDodgeValue( Dictionary<int,float> attr ){
			float result = 0.0f;
			if( attr != null ){
				if( attr.ContainsKey((int) Play.Attrs.InvisibleAttrType.ResistHeadshotChance) ){
					result += attr[ (int) Play.Attrs.InvisibleAttrType.ResistHeadshotChance ];
				}
				if( attr.ContainsKey((int) Play.Attrs.InvisibleAttrType.ResistFallChance) ){
					result += attr[ (int) Play.Attrs.InvisibleAttrType.ResistFallChance ];
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the critical hit chance, or 0 when it is absent.
		/// </summary>
		private float GetCriticalValue( Dictionary<int,float> attr ){
			float result = 0.0f;
			if( attr != null ){
				if( attr.ContainsKey((int) Play.Attrs.InvisibleAttrType.CriticalHitChance) ){
					result += attr[ (int) Play.Attrs.InvisibleAttrType.CriticalHitChance ];
				}
			}
			return result;
		}


		/// <summary>
		/// Works on a copy, so the caller's dictionary is never changed. When the battle-aid ID is
		/// unknown, the plain copy is returned. Otherwise each bonus in the aid's attup group is
		/// added to a matching key or inserted as new. For example, Attack 100 with a +20 bonus
		/// gives 120.
		/// </summary>
		private Dictionary<int,float> GetUpdatedAttrs(Dictionary<int,float> originalAttrs, int assistID){
			Dictionary<int,float> result = new Dictionary<int, float>();
			foreach( int attrID in originalAttrs.Keys ){
				result.Add(attrID,originalAttrs[attrID]);
			}
			if( _itemBattleAidTbl == null || !_itemBattleAidTbl.IsIDExist(assistID) ){
				return result;
			}
			int attupID = _itemBattleAidTbl.GetDesignData( assistID ).attup;
			Dictionary<int,float> assistAttr = _attupTbl.GetAttupByGroupId(attupID);
			foreach( int attrID in assistAttr.Keys ){
				if( result.ContainsKey(attrID) ){
					result[attrID] += assistAttr[attrID];
				}else{
					result.Add(attrID,assistAttr[attrID]);
				}
			}

			return result;
		}

		/// <summary>
		/// Casts a ray from the mouse through the UI camera and tests only the skill bar's
		/// collider, up to 300 units away.
		/// </summary>
		private bool ColliderDetect(){
			Ray ray = _uiCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hitInfo;
			if( _skillBar.gameObject.collider.Raycast(ray,out hitInfo,300.0f)){
				return true;
			}else{
				return false;
			}
		}

		/// <summary>
		/// Finds the skill under the pointer. The pointer's offset along the bar, as a fraction of
		/// the bar length, is compared with cumulative point shares in ascending skill ID order.
		/// The first skill whose running share reaches the fraction is named together with its own
		/// share. For example, points 30, 50 and 20 with the pointer at 60% pass 30%, stop at 80%,
		/// and report the second skill at 50.00%.
		/// </summary>
		private void ShowSkillInfo(bool active){
			string skillName = string.Empty;
			if( active == true ){
				Vector3 mousePosition = _uiCamera.ScreenToWorldPoint(Input.mousePosition);
				float skillBarLength = mousePosition.x - _skillBar.transform.position.x;
				float skillBarFullLength = _skillBarEnd.transform.position.x - _skillBarBase.transform.position.x;
				float indexPercent = skillBarLength / skillBarFullLength;
				// Only the upper end is clamped. A pointer left of the bar gives a negative
				// fraction, which the first skill's share always reaches.
				if( indexPercent >= 1.0f ){
					indexPercent = 1.0f;
				}
				Dictionary<int, int> updatedPointTable = GetUpdatedSkillPointTable();
				int totalPoint = 0;
				foreach( int skillID in updatedPointTable.Keys){
					totalPoint += updatedPointTable[skillID];
				}
				List<int> skillIDIndex = GetSortedIndex( updatedPointTable );
				int templatePoint = 0;
				int sumPoint = 0;
				float skillPercent = 0.0f;
				for( int i = 0; i < skillIDIndex.Count; i++ ){
					templatePoint = sumPoint;
					sumPoint += updatedPointTable[skillIDIndex[i]];
					float currentPercent = ((float)sumPoint / (float)totalPoint);
					if( currentPercent >= indexPercent ){
						skillPercent = ((float)(sumPoint - templatePoint) / (float)totalPoint);
						if ( _skillTbl != null && _skillTbl.GetDesignData(skillIDIndex[i]) != null ){
							skillName = _skillTbl.GetDesignData(skillIDIndex[i]).name;
						}
						break;
					}
				};

				skillName = string.Format("{0} : {1}%", skillName, (skillPercent * 100.0f).ToString("0.00"));
			}

			Event.Dispatch(
				PanelSkillEventType.SKILL_BAR_ON_CLICK,
				new PanelSkillEvent(active,skillName));
		}

		// Change skill bar information
		private void ShowSkillBar(){
			// Draws a stacked bar. Each clone's width is the running total share, and earlier
			// skills get a higher depth, so each segment's visible part equals that skill's own
			// share. For example, points 30, 50 and 20 on a 300-pixel base give widths 90, 240 and
			// 300 with depths base+3, base+2 and base+1. An empty table leaves the sprites
			// untouched.
			Dictionary<int,int> updatedPointTable = GetUpdatedSkillPointTable();
			int totalPoint = 0;
			foreach( int skillID in updatedPointTable.Keys){
				totalPoint += updatedPointTable[skillID];
			}
			List<int> skillIDIndex = GetSortedIndex( updatedPointTable );
			int sumPoint = 0;
			for( int i = 0; i < skillIDIndex.Count; i++ ){
				sumPoint += updatedPointTable[skillIDIndex[i]];
				if( _skillBarSub.Count < i+1 ){
					GameObject newSkillBarSub = GameObject.Instantiate( _skillBarBase.gameObject ) as GameObject;
					newSkillBarSub.transform.parent = _skillBar.transform;
					newSkillBarSub.transform.position = _skillBar.transform.position;
					newSkillBarSub.transform.localScale = Vector3.one;
					UISprite uiSprite = newSkillBarSub.GetAddComponent<UISprite>();
					_skillBarSub.Add(uiSprite);
				}
				_skillBarSub[i].depth = _skillBarBase.depth + skillIDIndex.Count - i;
				_skillBarSub[i].height = _skillBarBase.height;

				float lengthPercent = (float)sumPoint / (float)totalPoint;
				_skillBarSub[i].width = (int)(_skillBarBase.width * lengthPercent);

				_skillBarSub[i].color = SkillBarColor[i % SkillBarColor.Length];
			}

		}

		/// <summary>
		/// Returns the dictionary keys in ascending order. Both ShowSkillBar and ShowSkillInfo use
		/// this order, which keeps the hover lookup in line with the drawn segments.
		/// </summary>
		private List<int> GetSortedIndex( Dictionary<int, int> targetDictionary ){

			List<int> enemySkillKeys = new List<int>();

			foreach( int skillID in targetDictionary.Keys ) {
				if( enemySkillKeys.Contains(skillID) == false ){
					enemySkillKeys.Add(skillID);
				}
			}

			for( int i = 0; i < enemySkillKeys.Count; i++ ) {
				for( int j = i + 1; j < enemySkillKeys.Count; j++ ) {
					if( enemySkillKeys[i] > enemySkillKeys[j] ) {
						int swapping = enemySkillKeys[j];
						enemySkillKeys[j] = enemySkillKeys[i];
						enemySkillKeys[i] = swapping;
					}
				}
			}

			return enemySkillKeys;
		}

		/// <summary>
		/// Starts from the battle's base skill points and adds the assist's point value to every
		/// skill whose group equals the assist's pointGroup. It returns an empty table when the
		/// item or its battle-aid row is missing.
		/// </summary>
		private Dictionary<int, int> GetUpdatedSkillPointTable(){
			Dictionary<int,int> originalPointTable = new Dictionary<int, int>();
			int assistIID = _selectedAssistIID;
			if( _itemTbl == null || _itemTbl.GetDesignData(assistIID) == null ){
				return originalPointTable;
			}
			
			int assistType = _itemTbl.GetDesignData(assistIID).foreignId;
			if( _itemBattleAidTbl == null || _itemBattleAidTbl.GetDesignData(assistType) == null ){
				return originalPointTable;
			}
			int assistPoint = _itemBattleAidTbl.GetDesignData(assistType).point;
			int assistPointGroup = _itemBattleAidTbl.GetDesignData(assistType).pointGroup;
			Dictionary<int, int> originalSkillBasePoint = _baseInfo.skillBasePoint;

			if( _skillTbl != null ){
				foreach( int enemySkillKey in originalSkillBasePoint.Keys ) {
					int assistPointSum = originalSkillBasePoint[enemySkillKey];
					if( _skillTbl.GetDesignData(enemySkillKey) != null ){
						int enemySkillGroup = _skillTbl.GetDesignData(enemySkillKey).group;
						if(enemySkillGroup == assistPointGroup){
							assistPointSum += assistPoint;
						}
					}

					if( originalPointTable.ContainsKey(enemySkillKey) == false ){
						originalPointTable.Add(enemySkillKey, assistPointSum);
					}
				}
			}else{
				TitanUtil.Log.Error("Skill design table missing");
			}

			// The entry whose key equals the Attack strategy value is reduced by luck times
			// POINTGAIN_PER_LUCK when its points are at least _luck, and set to 0 otherwise. For
			// example, attack points 8 with luck 10 become 0.
			if( originalPointTable.ContainsKey((int)Game.Play.Battle.BattleStrategy.Attack)){
				originalPointTable[(int)Game.Play.Battle.BattleStrategy.Attack] 
					= originalPointTable[(int)Game.Play.Battle.BattleStrategy.Attack] >= _luck ? 
						(originalPointTable[(int)Game.Play.Battle.BattleStrategy.Attack] - _luck * (int)Game.Play.Battle.BattleSkillAttack.POINTGAIN_PER_LUCK) : 0;
			}

			return originalPointTable;
		}

		// Mount Advantage toaster
		private void ShowMountAdvantage(){
			// Mount types beat one another in a cycle: Foot beats Cavalry, Cavalry beats Riding,
			// and Riding beats Foot. Equal types give neither side the advantage, and both markers
			// are hidden.
			int enemyId = _baseInfo != null ? _baseInfo.enemy : 0;
			if( _enemyTbl == null || !_enemyTbl.IsIDExist(enemyId) ){
				return;
			}

			int playerMountType = _baseInfo.mount;
			int enemyMountType = _enemyTbl.GetDesignData(enemyId).mount_type;

			bool playerAdvantage = IsMountAdvantage( playerMountType, enemyMountType );
			bool enemyAdvantage = IsMountAdvantage( enemyMountType, playerMountType );

			_playerMountAdvantage.SetActive(playerAdvantage);
			_enemyMountAdvantage.SetActive(enemyAdvantage);

			PlayTweenGroup(TweenGroup.MountAdvantage, true, null);
		}

		private bool IsMountAdvantage(int selfType, int foeType){
			if(selfType == (int)Game.Play.Battle.BattleController.MountType.Foot && foeType == (int)Game.Play.Battle.BattleController.MountType.Cavalry ||
				selfType == (int)Game.Play.Battle.BattleController.MountType.Cavalry && foeType == (int)Game.Play.Battle.BattleController.MountType.Riding ||
				selfType == (int)Game.Play.Battle.BattleController.MountType.Riding && foeType == (int)Game.Play.Battle.BattleController.MountType.Foot){
				return true;
			}else{
				return false;
			}
		}

		/// <summary>
		/// Prefers an equipped, unused Self assist, checking the highest slot first. Failing that,
		/// it takes the first backpack-list entry, and then the default assist. For example, in
		/// round 2 it checks slots 3 and then 2.
		/// </summary>
		private void SetDefaultSelectedAssist(){
			if(_baseInfo == null){
				return;
			}

			int lastIndex = _baseInfo.point.Count + 1;
			bool isSetAssist = false;

			Dictionary<int,int> equippedAssist = _baseInfo.equippedAssist;
			for( int i = lastIndex; i > 0; i-- ){
				// Each pass checks the slot one past i, from the round number plus one downwards.
				int assistSlot = i + 1;
				if(equippedAssist.ContainsKey(assistSlot)){
					if(assistSlot == _NON_COVERED_SLOT){
						continue;
					}else if( IsAssistUsed(equippedAssist[assistSlot], (int)Game.Play.Battle.BattleAssistType.Self)){
						continue;
					}else{
						_selectedAssistIID = equippedAssist[assistSlot];
						_selectedAssistType = (int)Game.Play.Battle.BattleAssistType.Self;
						isSetAssist = true;
						break;
					}
				}
			}

			if( !isSetAssist && _backpackAssistIID.Count > 0 ){
				_selectedAssistIID = _backpackAssistIID[0];
				_selectedAssistType = _backpackAssistType[0];
				isSetAssist = true;
			}

			if( !isSetAssist ){
				_selectedAssistIID = _DEFAULT_ASSIST;
				_selectedAssistType = (int)Game.Play.Battle.BattleAssistType.Self;
				isSetAssist = true;
			}

			ShowSelectedAssist();
		}

		/// <summary>
		/// Only refreshes the assist button icon. Attributes and the skill bar are redrawn
		/// elsewhere.
		/// </summary>
		private void ShowSelectedAssist(){
			if( _itemTbl == null ){
				TitanUtil.Log.Error("Item design table missing");
				return;
			}
			int assistIID = _selectedAssistIID;
			if( _itemTbl.GetDesignData(assistIID) == null ){
				return;
			}
			int assistIcon = _itemTbl.GetDesignData(assistIID).icon;
			Game.Battle.AssistItem assistItem = _selectedAssistButton.GetComponent<Game.Battle.AssistItem>();
			ChangeUISpriteAtlasAndIcon(assistItem.Icon, assistIcon);
		}

		/// <summary>
		/// Rebuilds the parallel lists. The friend assist comes first unless it is the default or
		/// already used. Then come backpack assists that are neither in the non-covered slot nor
		/// already used. Duplicate backpack entries are kept. If nothing qualifies, the default
		/// Self assist is added, so the list ends up with at least one entry.
		/// </summary>
		private void RefreshBackapckAssistInfo(){
			if( _baseInfo == null ){
				return;
			}

			_backpackAssistIID.Clear();
			_backpackAssistType.Clear();
			int friendAssistIID = _baseInfo.friendAssist;
			if( friendAssistIID != _DEFAULT_ASSIST && !IsAssistUsed(friendAssistIID,(int)Game.Play.Battle.BattleAssistType.Friend)){
				_backpackAssistIID.Add(friendAssistIID);
				_backpackAssistType.Add((int)Game.Play.Battle.BattleAssistType.Friend);
			}

			List<int> backpackAssistIID = _baseInfo.backpackAssist;
			int nonCoveredSlotIID = GetNonCoveredSlotAssistID();
			for( int i = 0; i < backpackAssistIID.Count; i++ ){
				int assistIID = backpackAssistIID[i];
				if( assistIID == nonCoveredSlotIID ){
					continue;
				}
				if( !IsAssistUsed(assistIID, (int)Game.Play.Battle.BattleAssistType.Self) ){
					_backpackAssistIID.Add(assistIID);
					_backpackAssistType.Add((int)Game.Play.Battle.BattleAssistType.Self);
				}
			}

			if( _backpackAssistIID.Count <= 0  ){
				_backpackAssistIID.Add(_DEFAULT_ASSIST);
				_backpackAssistType.Add((int)Game.Play.Battle.BattleAssistType.Self);
			}
		}

		/// <summary>
		/// Slots past the list length are hidden. Because the grid has hideInactive set, Reposition
		/// packs only the visible slots before the scroll view resets.
		/// </summary>
		private void ShowBackpackAssist(){
			for( int i = 0; i < _backpackScrollViewItem.Length; i++ ){
				if( _backpackAssistIID.Count - 1 < i ){
					_backpackScrollViewItem[i].gameObject.SetActive(false);
				}else{
					SetAssistItemInfo(i, _backpackScrollViewItem[i].GetComponent<Game.Battle.AssistItem>() );
					_backpackScrollViewItem[i].gameObject.SetActive(true);

				}
			}
			_backpackGrid.Reposition();
			_backpackScrollView.ResetPosition();
		}

		/// <summary>
		/// Returns 0 when the non-covered slot is empty or battle info is missing.
		/// </summary>
		private int GetNonCoveredSlotAssistID(){
			if( _baseInfo == null ){
				return 0;
			}
			Dictionary<int,int> equippedAssist = _baseInfo.equippedAssist;
			if( equippedAssist.ContainsKey(_NON_COVERED_SLOT)){
				return equippedAssist[_NON_COVERED_SLOT];
			}
			return 0;
		}

		/// <summary>
		/// An IID of 0 counts as used, so empty entries are never offered. An unknown type logs an
		/// error and counts as unused.
		/// </summary>
		private bool IsAssistUsed(int assistIID, int assistType){
			if( assistIID == 0){
				return true;
			}
			bool result = false;
			if( assistType == (int)Game.Play.Battle.BattleAssistType.Self){
				List<int> usedSelfAssist = _baseInfo.usedSelfAssist;
				for( int i = 0; i < usedSelfAssist.Count; i++ ){
					if( usedSelfAssist[i] == assistIID ){
						result = true;
					}
				}
			}else if( assistType == (int)Game.Play.Battle.BattleAssistType.Friend){
				List<int> usedFriendIID = _baseInfo.usedFriendAssist;
				for( int i = 0; i < usedFriendIID.Count; i++ ){
					if( usedFriendIID[i] == assistIID ){
						result = true;
					}
				}
			}else{
				TitanUtil.Log.Error("Unknown assistType {0}",assistType);
			}

			return result;
		}

		/// <summary>
		/// The flag is set before the page changes, so the strategy and backpack buttons are
		/// blocked while the page is open.
		/// </summary>
		private void ActiveBackpackPage( bool active ){
			_isBackpackOpening = active;
			_backpackAssistPage.SetActive(active);
			if(active){
				ShowBackpackAssist();
			}
		}

		/// <summary>
		/// The index must lie within the backpack lists. The equipped mark shows only for Self
		/// assists. If this item matches the selected IID and type, the single shared
		/// _backPackCheck sprite is re-parented onto its check object.
		/// </summary>
		private void SetAssistItemInfo(int index, Game.Battle.AssistItem assistItem){
			if( assistItem == null ){
				return;
			}
			assistItem.ItemID = _backpackAssistIID[index];
			assistItem.Type = _backpackAssistType[index];
				
			if( _itemTbl != null ){
				if( _itemTbl.GetDesignData(assistItem.ItemID) != null ){
					int itemIcon = _itemTbl.GetDesignData(assistItem.ItemID).icon;
					ChangeUISpriteAtlasAndIcon(assistItem.Icon, itemIcon);
					string itemName = _itemTbl.GetDesignData(assistItem.ItemID).name;
					assistItem.Name.text = itemName;
				}
			}else{
				TitanUtil.Log.Error("Item design table missing");
			}
				
			bool isAssistEquipped = assistItem.Type == (int)Game.Play.Battle.BattleAssistType.Self ? IsAssistEquipped( assistItem.ItemID ) : false;
			assistItem.Equipped.gameObject.SetActive( isAssistEquipped );

			bool isFriend = assistItem.Type == (int)Game.Play.Battle.BattleAssistType.Friend ? true : false;
			assistItem.Friend.gameObject.SetActive( isFriend );

			bool isChecked = assistItem.ItemID == _selectedAssistIID && assistItem.Type == _selectedAssistType ? true : false;
			assistItem.Check.SetActive( isChecked );
			if( isChecked ){
				_backPackCheck.transform.parent = assistItem.Check.transform;
				_backPackCheck.transform.position = assistItem.Check.transform.position;
				_backPackCheck.gameObject.SetActive(true);
			}
			assistItem.gameObject.SetActive(true);
		}

		/// <summary>
		/// True when any slot other than the non-covered one holds this IID.
		/// </summary>
		private bool IsAssistEquipped( int assistID ){
			bool result = false;
			if (_baseInfo == null ){
				return result;
			}
			
			Dictionary<int,int> equippedAssist = _baseInfo.equippedAssist;
			foreach( int slot in equippedAssist.Keys ){
				if( slot == _NON_COVERED_SLOT ){
					//	do not counted...
				}else if( equippedAssist[slot] == assistID ){
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Grid callback that fills a recycled item with the data at idx. It returns false outside
		/// the list range.
		/// </summary>
		private bool BackpackDragChangeItem(int idx, UICustomScrollViewItem item){
			int assistItemCount = _backpackAssistIID.Count;
			if(idx < 0 || idx >= assistItemCount){
				return false;
			}
			SetAssistItemInfo(idx,item.GetComponent<Game.Battle.AssistItem>());
			return true;
		}


		// Event

		private void OnAttackSelected(GameObject go){
			// Ignored while the backpack is open, so a strategy cannot be submitted mid-selection.
			if( _isBackpackOpening ){
				return;
			}
			StrategySelected((int)Game.Play.Battle.BattleStrategy.Attack);
		}

		private void OnPrecisionSelected(GameObject go){
			if( _isBackpackOpening ){
				return;
			}
			StrategySelected((int)Game.Play.Battle.BattleStrategy.Precision);
		}

		private void OnDodgeSelected(GameObject go){
			if( _isBackpackOpening ){
				return;
			}
			StrategySelected((int)Game.Play.Battle.BattleStrategy.Dodge);
		}

		private void OnOpenBackpack(GameObject go){
			if( _isBackpackOpening ){
				return;
			}

			// Snapshot of the current choice, restored if the player cancels.
			_selectingAssistIID = _selectedAssistIID;
			_selectingAssistType = _selectedAssistType;

			ActiveBackpackPage( true );
		}

		private void OnBackpackConfirm(GameObject go){
			// Selection clicks already refreshed the attributes and skill bar, so confirming only
			// closes the page and updates the button icon.
			ActiveBackpackPage( false );
			ShowSelectedAssist();
		}

		private void OnBackpackCancel(GameObject go){
			// The selection was applied live while browsing, so the restored assist's attributes
			// and skill bar must be recomputed.
			_selectedAssistIID = _selectingAssistIID;
			_selectedAssistType = _selectingAssistType;
			ActiveBackpackPage( false );
			SetPlayerAttrInfo();
			ShowSkillBar();
		}

		private void OnBackpackAssistSelected(GameObject go){
			// Each click applies the choice at once and marks this item checked.
			Game.Battle.AssistItem assistInfo = go.GetComponent<Game.Battle.AssistItem>();
			UICustomScrollViewItem scrollViewItem = go.GetComponent<UICustomScrollViewItem>();
			if( assistInfo == null ){
				TitanUtil.Log.Info("Assist item info missing");
				return;
			}

			_selectedAssistIID = assistInfo.ItemID;
			_selectedAssistType = assistInfo.Type;
			int idx = scrollViewItem.Index;
			SetAssistItemInfo( idx, assistInfo );
			SetPlayerAttrInfo();
			ShowSkillBar();
		}

		private void OnOpenToolTip(GameObject go, bool press){
			// Defaults to index 0 when no button matches. The press flag is forwarded, so
			// listeners see both press and release.
			int listIndex = 0;
			for( int i = 0; i < _toolTipBtn.Length; i++ ){
				if(_toolTipBtn[i].gameObject == go){
					listIndex = i;
					break;
				}
			}
			int attrDescId = (int) Enum.GetValues(typeof(AttrDesc)).GetValue(listIndex);
			Event.Dispatch(
				PanelSkillEventType.OPEN_TOOL_TIP_ON_CLICK,
				new PanelSkillEvent(press,attrDescId));
		}

		/// <summary>
		/// One-time setup, guarded by _isInitDone. It wires every button, clones backpack slots,
		/// prepares tweens and hides all pages until DoShowAssistPage.
		/// </summary>
		private void Init(){
			if(_isInitDone){
				return;
			}

			_isStrategySelected = false;

			_attackButton.gameObject.GetAddComponent<UIEventListener>().onClick = OnAttackSelected;
			_precisionButton.gameObject.GetAddComponent<UIEventListener>().onClick = OnPrecisionSelected;
			_dodgeButton.gameObject.GetAddComponent<UIEventListener>().onClick = OnDodgeSelected;

			for( int i = 0; i < _toolTipBtn.Length; i++ ){
				_toolTipBtn[i].gameObject.GetAddComponent<UIEventListener>().onPress = OnOpenToolTip;
			}

			_selectedAssistButton.gameObject.GetAddComponent<UIEventListener>().onClick = OnOpenBackpack;

			_backPackConfirm.gameObject.GetAddComponent<UIEventListener>().onClick = OnBackpackConfirm;
			_backPackCancel.gameObject.GetAddComponent<UIEventListener>().onClick = OnBackpackCancel;

			GameObject backpackItem = _backPackAssistItem.gameObject;
			GameObject gameObjParent = _backpackGrid.gameObject;
			// Adds copies of the template under the grid. GetComponentsInChildren then collects
			// the template and the copies as slots.
			for(int i = 0; i < _DEFAULT_BACKPACK_ASSIST_COUNT - 1; i++){
				NGUITools.AddChild(gameObjParent,backpackItem);
			}
			_backpackScrollViewItem = _backpackGrid.GetComponentsInChildren<UICustomScrollViewItem>();
			for(int i = 0; i < _backpackScrollViewItem.Length; i++){
				_backpackScrollViewItem[i].gameObject.GetAddComponent<UIEventListener>().onClick = OnBackpackAssistSelected;
			}

			_backpackGrid.onDragChangeItem = BackpackDragChangeItem;
			_backpackGrid.hideInactive = true;


			// Disables child tweeners in the panel's groups so they stay idle until a UIPlayTween
			// starts them.
			UITweener[] tweens = GetComponentsInChildren<UITweener>();
			for( int i = 0; i < tweens.Length; i++ ){
				if(Enum.IsDefined(typeof(TweenGroup), tweens[i].tweenGroup)){
					tweens[i].enabled = false;
				}
			}

			// Adds one UIPlayTween per group to this object. includeChildren lets each one find
			// child tweeners with the matching group, and resetOnPlay restarts them from the
			// beginning.
			_uiPlayTweens = new Dictionary<TweenGroup, UIPlayTween>();
			foreach(TweenGroup tweenGroup in Enum.GetValues(typeof(TweenGroup))){
				_uiPlayTweens.Add(tweenGroup,gameObject.AddComponent<UIPlayTween>());
			}
			foreach( TweenGroup tweenGroup in _uiPlayTweens.Keys){
				UIPlayTween tween = _uiPlayTweens[tweenGroup];
				tween.includeChildren = true;
				tween.tweenGroup = (int)tweenGroup;
				tween.resetOnPlay = true;
			}

			for( var i = 0; i < _attrPowerUp.Length; i++ ){
				_attrPowerUp[i].gameObject.SetActive(false);
			}

			_playerMountAdvantage.SetActive(false);
			_enemyMountAdvantage.SetActive(false);

			_backPackCheck.gameObject.SetActive(false);

			_skillLabelWindow.SetActive(false);

			ActiveBackpackPage(false);

			HideAllPages();

			_isInitDone = true;

		}

		/// <summary>
		/// Drops references so the panel holds no tables, battle info or camera after destruction.
		/// </summary>
		private void UnInit(){
			Event = null;
			_uiCamera = null;
			_baseInfo = null;
			_attupTbl = null;
			_characterTbl = null;
			_enemyTbl = null;
			_itemTbl = null;
			_itemBattleAidTbl = null;
			_skillTbl = null;

			if(_skillBarSub != null){
				_skillBarSub.Clear();
				_skillBarSub = null;
			}

			if(_uiPlayTweens != null){
				_uiPlayTweens.Clear();
				_uiPlayTweens = null;
			}
		}

		private void HideAllPages(){
			_mainInfoPage.SetActive(false);
			_playerInfoPage.SetActive(false);
			_enemyInfoPage.SetActive(false);
			_strategyPage.SetActive(false);
			_backpackAssistPage.SetActive(false);
		}

		/// <summary>
		/// Needs Init to have built _uiPlayTweens. The callback is added as one-shot, so each play
		/// fires cb at most once.
		/// </summary>
		private void PlayTweenGroup( TweenGroup group, bool forward, Action cb){
			if( !_uiPlayTweens.ContainsKey(group)){
				TitanUtil.Log.Warn("Unknown tween group to play : {0}", group);
				return;
			}
			UIPlayTween targetPlayTween = _uiPlayTweens[group];
			EventDelegate.Add(targetPlayTween.onFinished, delegate() {
				if(cb != null){ cb(); }
				return;			
			},true);
			targetPlayTween.Play(forward);
		}

		private void ChangeUISpriteAtlasAndIcon( UISprite uiSprite, int iconID ){
			// A null sprite or an icon ID of 0 leaves the sprite unchanged.
			if( uiSprite == null || iconID == 0 ){
				return;
			}
			Game.Core.Gui.Component.AssignAtlasCtrl assignAtlasCtrl = uiSprite.gameObject.GetAddComponent<Game.Core.Gui.Component.AssignAtlasCtrl>();
			assignAtlasCtrl.SetIconAtlasById(iconID);
		}

		/// <summary>
		/// Reached from a strategy button or from the countdown expiring. It hides the pages, stops
		/// the countdown and dispatches the strategy with the current assist IID and type.
		/// </summary>
		private void StrategySelected( int strategy ){
			HideAllPages();
			_isStrategySelected = true;
			int assistIID = _selectedAssistIID;
			int assistType = _selectedAssistType;
			Event.Dispatch(
				PanelSkillEventType.STRATEGY_ON_CLICK,
				new PanelSkillEvent(strategy,assistIID,assistType));
		}
	}
}
