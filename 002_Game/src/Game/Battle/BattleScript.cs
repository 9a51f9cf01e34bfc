/*
 * Plays a battle cutscene. A camera Animation steps through a list of named clips, and for each
 * clip the script places and animates two knight-and-mount pairs, drives Time.timeScale from an
 * optional per-skill curve, and fires preloaded sound and particle effects tied to that clip.
 * Callers first inject effect info, design tables and the six models; the effect info starts
 * asynchronous loads that IsEffectLoading tracks. They then call StartPerform, and PlayClips runs
 * one performance at a time through IsPerforming. Enabling runs Init, which finds the camera child
 * and resets pause state. Disabling runs UnInit, which stops coroutines and destroys the models
 * and loaded effects. Wound events from the knights' BattleCharAniEvent come back through
 * OnCharWound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TitanUtil;
using Game.Core;
using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Extension;
using Game.Core.Asset;
using Game.Core.Model;
using Game.Core.Model.Item;
using Game.Core.Model.Character;
using Game.Core.Audio;
using Game.Core.Fx;
using Game.Battle.Event;
using Game.Form;
using Game.Form.Table;


namespace Game.Battle
{
	public sealed class BattleScript : MonoBehaviour
	{
		/// <summary>
		/// Chooses which cache pair a load callback fills and a Show coroutine reads: field,
		/// headshot, or per-skill (keyed also by skill id).
		/// </summary>
		private enum EffectType
		{
			Field,
			Headshot,
			Skill,
		}
		
		#region 一些常数
		
		private const float _TIMESCALE_NORMAL = 1.0f;
		/// <summary>
		/// Once OnFasterMode(true) is called, every timeScale value set in TimeScaleCurveCo is
		/// multiplied by this.
		/// </summary>
		private const float _TIMESCALE_FASTER = 2.0f;
		/// <summary>
		/// Clip time in seconds at which AssistSelection freezes the camera on "appear_1".
		/// </summary>
		private const float _ASSIST_CLIP_PAUSE = 0.1f;
		
		/// <summary>
		/// Turns effect delays from frames into seconds. A delay of 15 waits 15 / 30 = 0.5 s, and
		/// WaitForSeconds follows the scaled time.
		/// </summary>
		private const float _FRAME_PER_SECOND = 30.0f;
		
		/// <summary>
		/// Seconds a mount stays at its start point in the "charge" clip before CharacterMovement
		/// starts translating it.
		/// </summary>
		private const float _START_MOVING_IN_CHARGE = 0.8f;
		/// <summary>
		/// In "loss_fall_2", translation stops once the clip time reaches this value.
		/// </summary>
		private const float _STOP_MOVING_IN_FALLING = 1.05f;
		
		#endregion
		
		#region 私有成员字段
		
		/// <summary>
		/// Legacy Animation on the "Camera" child, set in Init and null after UnInit. Whether a
		/// clip is playing on it is the clock for clip sequencing, movement and time scale.
		/// </summary>
		private Animation _cameraAni = null;
		
		#region 预制
		
		/// <summary>
		/// Set by SetModel. Each knight hangs on its mount's mount hardpoint, and each weapon on
		/// its knight's right-hand hardpoint.
		/// </summary>
		private CharCtrl _playerKnight = null;
		private CharCtrl _playerMount = null;
		private ItemCtrl _playerWeapon = null;
		private CharCtrl _enemyKnight = null;
		private CharCtrl _enemyMount = null;
		private ItemCtrl _enemyWeapon = null;
		
		#endregion
		
		#region 特效信息
		
		/// <summary>
		/// Effect descriptions from SetEffectInfo. The index of each entry in their sfx/fx arrays
		/// is the key of the matching cache below.
		/// </summary>
		private FieldEffectInfo _fieldEffectInfo = null;
		
		private HeadshotInfo _headshotInfo = null;
		
		private Dictionary<int, SkillInfo> _skillInfo = null; // key: 技能ID
		
		#endregion
		
		#region 特效Prefab
		
		/// <summary>
		/// 场景音效
		/// key: index
		/// </summary>
		private Dictionary<int, AudioCtrl> _fieldSfx = new Dictionary<int, AudioCtrl>();
		
		/// <summary>
		/// 场景视效
		/// key: index
		/// </summary>
		private Dictionary<int, FxCtrl> _fieldFx = new Dictionary<int, FxCtrl>();
		
		/// <summary>
		/// 爆头音效
		/// key: index
		/// </summary>
		private Dictionary<int, AudioCtrl> _headshotSfx = new Dictionary<int, AudioCtrl>();
		
		/// <summary>
		/// 爆头视效
		/// key: index
		/// </summary>
		private Dictionary<int, FxCtrl> _headshotFx = new Dictionary<int, FxCtrl>();
		
		/// <summary>
		/// 技能音效
		/// key: 技能ID, index
		/// </summary>
		private Dictionary<int, Dictionary<int, AudioCtrl>> _skillSfx = new Dictionary<int, Dictionary<int, AudioCtrl>>();
		
		/// <summary>
		/// 技能视效
		/// key: 技能ID, index
		/// </summary>
		private Dictionary<int, Dictionary<int, FxCtrl>> _skillFx = new Dictionary<int, Dictionary<int, FxCtrl>>();

		#endregion
		
		/// <summary>
		/// Clip time recorded by CameraPause and restored by CameraContinue.
		/// </summary>
		private float _pauseTime = 0.0f;
		
		/// <summary>
		/// Multiplier on every Time.timeScale value this script writes: 1 normally, 2 in faster
		/// mode.
		/// </summary>
		private float _performTimeScale = _TIMESCALE_NORMAL;
		
		/// <summary>
		/// Action updates both names. TimeScaleCurveCo exits once _playingClipName no longer
		/// matches its clip, and ShowEffects uses _previousClipName to carry charge effects into
		/// the next clip.
		/// </summary>
		private string _playingClipName = null;
		private string _previousClipName = null;
		
		/// <summary>
		/// True while CameraPause has stopped the camera. PlayClips and TimeScaleCurveCo keep
		/// yielding until CameraContinue clears it.
		/// </summary>
		private bool _isCameraPausing = false;
		
		private BattleExpressionDesignTable _battleExpTbl = null;
		
		private BattleVictoryDesignTable _battleVicTbl = null;
		#endregion
		
		#region 事件
		
		/// <summary>
		/// Dispatches ClipStartToPlay and WoundTriggered. UnInit nulls it and Init makes a new one,
		/// so listeners must subscribe again after the object is re-enabled.
		/// </summary>
		public EventDispatcher<BattleScriptEvent> Event { get; private set; }
		
		#endregion
		
		#region MonoBehaviour中的方法
		
		private void Awake()
		{
			// Awake runs before the first OnEnable, so on the first enable Init finds the
			// dispatcher already present.
			Event = new EventDispatcher<BattleScriptEvent>();
		}
		
		private void Start()
		{
		}
		
		private void Update()
		{
		}
		
		private void OnEnable()
		{
			// Init runs on every enable, and it resets the speed, the pause state and the starting
			// clip names.
			Init();
		}
		
		private void OnDisable()
		{
			// UnInit destroys the models and effects, so SetModel and SetEffectInfo must be called
			// again after the object is re-enabled.
			UnInit();
		}
		
		private void OnDestroy()
		{
		}
		
		#endregion
		
		#region 属性
		
		public string PlayingClipName { get { return _playingClipName; } }
		
		/// <summary>
		/// Set by the first LoadSfx/LoadFx call. Cleared in a load callback once IsAllEffectLoaded
		/// sees as many cached entries as the infos declare.
		/// </summary>
		public bool IsEffectLoading { get; private set; }
		
		/// <summary>
		/// AssistSelection sets this to false at its start and to true once the camera pause has
		/// been started.
		/// </summary>
		public bool IsReadyForAssist { get; private set; }
		
		/// <summary>
		/// True from the moment PlayClips begins its clip loop until the last clip ends, or until
		/// UnInit stops all coroutines.
		/// </summary>
		public bool IsPerforming { get; private set; }
		
		public Animation CameraAnimation { get { return _cameraAni; } }

		#endregion
		
		#region 接口方法
		
		/// <summary>
		/// Storing the infos must come before LoadEffects, because both the loads and
		/// IsAllEffectLoaded read these fields.
		/// </summary>
		public void SetEffectInfo(FieldEffectInfo fieldEffectInfo, HeadshotInfo headshotInfo, Dictionary<int, SkillInfo> skillInfo)
		{
			_fieldEffectInfo = fieldEffectInfo;
			_headshotInfo = headshotInfo;
			_skillInfo = skillInfo;
			
			LoadEffects();
		}
		
		public void SetDesignTable(
			BattleExpressionDesignTable battleExpTbl,
			BattleVictoryDesignTable battleVicTbl
		)
		{
			_battleExpTbl = battleExpTbl;
			_battleVicTbl = battleVicTbl;
		}
		
		/// <summary>
		/// InitModels and ResetModelAndEffect dereference these models without null checks, so all
		/// six must be set before the first clip plays.
		/// </summary>
		public void SetModel(
			CharCtrl playerKnight, CharCtrl playerMount, ItemCtrl playerWeapon,
			CharCtrl enemyKnight, CharCtrl enemyMount, ItemCtrl enemyWeapon
		)
		{
			_playerKnight = playerKnight;
			_playerMount = playerMount;
			_playerWeapon = playerWeapon;
			
			_enemyKnight = enemyKnight;
			_enemyMount = enemyMount;
			_enemyWeapon = enemyWeapon;
			
			InitModels();
		}
		
		/// <summary>
		/// Passes the fall and headshot flags to both knights' animation-event components; call it
		/// after SetModel.
		/// </summary>
		public void SetAnimationEvent(bool isFall, bool isHeadshot)
		{
			SetAnimationEventInfo(isFall, isHeadshot);
		}
		
		/// <summary>
		/// 开始演出 调用请在演出未开始时 演出已开始会打断之前的演出
		/// </summary>
		/// <param name="clipList">剪辑名列表</param>
		public void StartPerform(List<string> clipList, bool roundWin, int charID, int skillID)
		{
			// PlayClips first resumes a paused camera, then waits while another performance is
			// running before it plays its own list.
			StartCoroutine(PlayClips(clipList, roundWin, charID, skillID));
		}
		
		/// <summary>
		/// 用于开始进行助战buff技能选择时 在战斗执行中调用 在仅结束演出情况下调用是无效的
		/// </summary>
		public void SetToAssistSelection()
		{
			// Plays "appear_1" and freezes it near its start so an assist choice can be made over
			// a still camera.
			StartCoroutine(AssistSelection());
		}
		
		public void OnFasterMode(bool isFaster)
		{
			// TimeScaleCurveCo reads this multiplier each frame, so the change applies on the next
			// frame of a running clip.
			_performTimeScale = isFaster ? _TIMESCALE_FASTER : _TIMESCALE_NORMAL;
		}
		
		#endregion
		
		#region 实现方法
		
		/// <summary>
		/// Builds the hierarchy weapon → knight's right hand → mount → this transform, and makes
		/// sure each knight carries a BattleCharAniEvent to report wounds.
		/// </summary>
		private void InitModels()
		{
			_playerWeapon.AttachToHp(_playerKnight.HpHandR);
			_playerKnight.AttachToHp(_playerMount.HpMount);
			_playerMount.transform.parent = transform;
			
			_enemyWeapon.AttachToHp(_enemyKnight.HpHandR);
			_enemyKnight.AttachToHp(_enemyMount.HpMount);
			_enemyMount.transform.parent = transform;
			
			_playerKnight.gameObject.GetAddComponent<BattleCharAniEvent>();
			_enemyKnight.gameObject.GetAddComponent<BattleCharAniEvent>();
		}
		
		/// <summary>
		/// PlayClips may be waiting behind a running performance. CameraPause acts on whichever
		/// clip _playingClipName names one frame later.
		/// </summary>
		private IEnumerator AssistSelection()
		{
			IsReadyForAssist = false;
			List<string> assistClipList = new List<string>(){"appear_1"};
			StartCoroutine(PlayClips(assistClipList, true, 0, 0));
			yield return new WaitForEndOfFrame();
			// 将镜头暂停
			float pauseTime = _ASSIST_CLIP_PAUSE;
			// CameraPause moves the clip to 0.1 s at once but only stops the camera at the end of
			// the frame. IsReadyForAssist is set just before that stop happens.
			StartCoroutine(CameraPause(pauseTime));
			// 准备开始助战选择
			IsReadyForAssist = true;
		}
		
		/// <summary>
		/// Side 0 is the player and side 1 the enemy. The HasListener checks keep repeated calls
		/// from registering OnCharWound twice on the same component.
		/// </summary>
		private void SetAnimationEventInfo(bool isFall, bool isHeadshot)
		{
			if(_playerKnight != null)
			{
				BattleCharAniEvent playerKnightAniEvent = _playerKnight.gameObject.GetAddComponent<BattleCharAniEvent>();
				if(playerKnightAniEvent != null)
				{
					playerKnightAniEvent.SetDamageInfo(isFall, isHeadshot, 0);
					if(!playerKnightAniEvent.Event.HasListener(CharWoundEventType.CHAR_WOUND, OnCharWound))
					{
						playerKnightAniEvent.Event.AddListener(CharWoundEventType.CHAR_WOUND, OnCharWound);
					}
				}
			}
			if(_enemyKnight != null)
			{
				BattleCharAniEvent enemyKnightAniEvent = _enemyKnight.gameObject.GetAddComponent<BattleCharAniEvent>();
				if(enemyKnightAniEvent != null)
				{
					enemyKnightAniEvent.SetDamageInfo(isFall, isHeadshot, 1);
					if(!enemyKnightAniEvent.Event.HasListener(CharWoundEventType.CHAR_WOUND, OnCharWound))
					{
						enemyKnightAniEvent.Event.AddListener(CharWoundEventType.CHAR_WOUND, OnCharWound);
					}
				}
			}
		}
		
		/// <summary>
		/// Picks the player pair for side 0 and the enemy pair otherwise. Each model reacts only
		/// when its Animator's Opposing flag is false.
		/// </summary>
		private void OnCharWound(CharWoundEvent evt)
		{
			int side = evt.side;
			bool isFall = evt.isFall;
			bool isHeadshot = evt.isHeadshot;
			
			#region 骑兵
			
			CharCtrl knight = (side == 0) ? _playerKnight : _enemyKnight;
			if(knight != null)
			{
				Animator knightAnim = knight.Animator;
				if(knightAnim != null)
				{
					// Action always gives the round winner Opposing = true. A wound on the winner
					// therefore plays no trigger and is reported as WoundTriggered with the side
					// instead.
					if(!knightAnim.GetBool("Opposing"))
					{
						if(isFall)
						{
							knightAnim.SetTrigger("FallTrig");
						}
						else
						{
							knightAnim.SetTrigger("WoundTrig");
						}
						
						if(isHeadshot)
						{
							// Hides the knight's feather on a headshot. SetFeatherActive shows it
							// again at the next swap clip.
							Hardpoint hp = knight.GetHp("HP_feather");
							if(hp != null)
							{
								hp.Hp.gameObject.SetActive(false);
							}
							
							// With isWin true for side 0, the "...1" targets in SetPosAndParent
							// resolve to the player's models, so headshot effects land on the
							// wounded side.
							bool isWin = (side == 0) ? true : false;
							for(int i = 0; i < _headshotInfo.sfx.Length; ++i)
							{
								SfxData data = _headshotInfo.sfx[i];
								if(data != null)
								{
									StartCoroutine(ShowSfx(EffectType.Headshot, i, data, isWin));
								}
							}
							for(int i = 0; i < _headshotInfo.fx.Length; ++i)
							{
								FxData data = _headshotInfo.fx[i];
								if(data != null)
								{
									StartCoroutine(ShowFx(EffectType.Headshot, i, data, isWin, 0.0f));
								}
							}
						}
					}
					else
					{
						Event.Dispatch(BattleScriptEvent.WoundTriggered, new BattleScriptEvent(side));
					}
				}
			}
			
			#endregion
			
			#region 战马
			
			// The mount follows the same Opposing rule, but dispatches no event when it is
			// opposing.
			CharCtrl horse = (side == 0) ? _playerMount : _enemyMount;
			if(horse != null)
			{
				Animator horseAnim = horse.Animator;
				if(horseAnim != null)
				{
					if(!horseAnim.GetBool("Opposing"))
					{
						if(isFall)
						{
							horseAnim.SetTrigger("FallTrig");
						}
						else
						{
							horseAnim.SetTrigger("WoundTrig");
						}
					}
				}
			}
			
			#endregion
		}
		
		/// <summary>
		/// 演出剪辑
		/// </summary>
		/// <param name="clipList">剪辑名列表</param>
		/// <param name="roundWin">我方胜利</param>
		/// <param name="charID">角色ID</param>
		private IEnumerator PlayClips(List<string> clipList, bool roundWin, int charID, int skillID)
		{
			// 如果摄像机暂停中 恢复摄像机
			if(_isCameraPausing)
			{
				// A pause left by AssistSelection is resumed here, so the clip loop below does not
				// stall on _isCameraPausing.
				CameraContinue();
			}
			
			// 演出中 等待结束
			while(IsPerforming) yield return null;
			// 演出开始
			IsPerforming = true;
			
			// Clips play strictly one after another; each iteration waits for its clip to end.
			for(int i = 0; i < clipList.Count; ++i)
			{
				string clipName = clipList[i];
				
				// 重置角色和特效
				ResetModelAndEffect();
				
				// 播放剪辑 包括了动作和特效
				Action(clipName, roundWin, charID, skillID);
				
				// 开启时间速率曲线协程
				StartCoroutine(TimeScaleCurveCo(clipName, skillID));
				// 抛出动作开始事件
				Event.Dispatch(BattleScriptEvent.ClipStartToPlay, new BattleScriptEvent(clipName));
				
				// 等待剪辑播放完毕
				while(_isCameraPausing || _cameraAni.IsPlaying(clipName)) yield return null;
			}
			
			// 演出结束
			IsPerforming = false;
		}
		
		/// <summary>
		/// 实际播放剪辑
		/// </summary>
		/// <param name="roundWin">我方胜利</param>
		private void Action(string clipName, bool roundWin, int charID, int skillID)
		{
			// 播动画
			if(_cameraAni[clipName] == null)
			{
				return;
			}
			
			// Setting time to 0 restarts the clip from its start even if it was already playing.
			_cameraAni.Play(clipName);
			_cameraAni[clipName].time = 0.0f;
			
			// The previous name is kept so ShowEffects can continue effects from a preceding
			// charge clip.
			_previousClipName = _playingClipName;
			_playingClipName = clipName;
			
			// 从表现表获取剪辑对应的动作ID
			int motionID = 0;
			bool isSwapClip = false;
			if(_battleExpTbl != null)
			{
				// When the table is missing, the motion id stays 0 and no clip is treated as a
				// swap clip.
				motionID = _battleExpTbl.GetMotionIdByClip(clipName);
				isSwapClip = _battleExpTbl.IsSwapClip(clipName);
			}
			else
			{
				Log.Error("Battle expression design table missing");
			}
			
			if(isSwapClip)
			{
				// Swap clips show both feathers again, undoing earlier headshot hiding.
				SetFeatherActive();
			}
			
			// A swap happens only when the player lost and the table marks the clip. Then the
			// enemy pair takes position 0 with opposing = true, and the player pair takes position
			// 1 with false. In every case the round winner ends up with Opposing = true.
			bool isSwap = !roundWin && isSwapClip;
			
			#region 角色
			
			// A side is staged only if this transform has a "charPointNN_<clip>" child for it.
			if(IsPositionExist(0, clipName))
			{
				CharCtrl chara = !isSwap ? _playerKnight : _enemyKnight;
				CharCtrl mount = !isSwap ? _playerMount : _enemyMount;
				bool opposing = !isSwap ? roundWin : !roundWin;
				
				// 失败 解除骑兵附着
				if(clipName == "loss")
				{
					if(chara != null)
					{
						// On "loss" only the knight is detached and animated. Its mount was hidden
						// by ResetModelAndEffect and stays inactive because SetMotion is never
						// called on it.
						chara.DetachFromAnyHp();
						chara.transform.parent = transform;
						
						SetMotion(chara, motionID, opposing);
						StartCoroutine(CharacterMovement(0, clipName, chara));
					}
				}
				// 胜利
				else if(clipName == "victory")
				{
					if(mount != null)
					{
						SetMotion(mount, motionID, opposing);
						
						// 胜利动作稍微特殊些
						if(_battleVicTbl != null && _battleVicTbl.GetDesignData(charID) != null)
						{
							// 获取胜利动作ID
							int victory = _battleVicTbl.GetDesignData(charID).victory;
							
							// 骑兵胜利动作
							SetMotion(chara, victory, opposing);
						}
						else
						{
							// 骑兵跑
							SetMotion(chara, motionID, opposing);
						}
						
						StartCoroutine(CharacterMovement(0,clipName, mount));
					}
				}
				// 奋战
				else
				{
					// For other clips, both pair members get the clip's motion. Only the mount is
					// moved, and the knight rides along as its child.
					if(mount != null)
					{
						SetMotion(mount, motionID, opposing);
						SetMotion(chara, motionID, opposing);
						StartCoroutine(CharacterMovement(0, clipName, mount));
					}
				}
			}
			
			if(IsPositionExist(1, clipName))
			{
				CharCtrl chara = !isSwap ? _enemyKnight : _playerKnight;
				CharCtrl mount = !isSwap ? _enemyMount : _playerMount;
				bool opposing = !isSwap ? roundWin : !roundWin;
				
				if(mount != null)
				{
					// Side 1 gets the inverted Opposing value and has no special "loss" or
					// "victory" handling.
					SetMotion(mount, motionID, !opposing);
					SetMotion(chara, motionID, !opposing);
					StartCoroutine(CharacterMovement(1, clipName, mount));
				}
			}
			
			#endregion
			
			#region 特效
			
			ShowEffects(clipName, roundWin, skillID);
			
			#endregion
		}
		
		private void SetFeatherActive()
		{
			Hardpoint playerHpHp = _playerKnight.GetHp("HP_feather");
			if(playerHpHp != null)
			{
				playerHpHp.Hp.gameObject.SetActive(true);
			}
			Hardpoint enemyHpHp = _enemyKnight.GetHp("HP_feather");
			if(enemyHpHp != null)
			{
				enemyHpHp.Hp.gameObject.SetActive(true);
			}
		}
		
		/// <summary>
		/// For example, side 0 with clip "charge" looks for the child path
		/// "charPoint01/charPoint01_charge".
		/// </summary>
		private bool IsPositionExist(int side, string clipName)
		{
			bool isExist = false;
			
			string posPath = string.Empty;
			if(side == 0)
			{
				posPath = string.Format("charPoint01/charPoint01_{0}", clipName);
			}
			else if(side == 1)
			{
				posPath = string.Format("charPoint02/charPoint02_{0}", clipName);
			}
			else
			{
				Log.Error("Invalid side: {0}", side);
			}
			
			Transform enemyTrans = this.transform.FindChild(posPath);
			if(enemyTrans != null)isExist = true;
			
			return isExist;
		}
		
		/// <summary>
		/// The third argument is written to the Animator's Opposing bool. The object is
		/// re-activated first because ResetModelAndEffect hides mounts before each clip.
		/// </summary>
		private void SetMotion(CharCtrl chara, int motionID, bool roundWin)
		{
			if(chara != null)
			{
				chara.gameObject.SetActive(true);
				
				chara.Animator.SetBool("Opposing", roundWin);
				// DoChange tells the Animator to switch, and CamAnmNum selects the motion to
				// switch to.
				chara.Animator.SetTrigger("DoChange");
				chara.Animator.SetInteger("CamAnmNum", motionID);
			}
		}
		
		/// <summary>
		/// Snaps the model to the clip's start point, then, if a "&lt;start&gt;_end" child exists,
		/// moves it in a straight line so it covers the full distance over the clip's length.
		/// </summary>
		private IEnumerator CharacterMovement(int side, string cutName, CharCtrl chara)
		{
			if(chara == null)
			{
				yield break;
			}
			
			string posPath = string.Empty;
			if(side == 0)
			{
				posPath = string.Format("charPoint01/charPoint01_{0}", cutName);
			}
			else if(side == 1)
			{
				posPath = string.Format("charPoint02/charPoint02_{0}", cutName);
			}
			else
			{
				Log.Error("Invalid side: {0}", side);
				yield break;
			}
			
			Transform from = this.transform.FindChild(posPath);
			if(from != null)
			{
				chara.transform.position = from.position;
				chara.transform.rotation = from.rotation;
			}
			else
			{
				Log.Error("Position missing: {0}", posPath);
			}

			// During this wait the speed below stays unchanged. A 3 s charge clip therefore covers
			// only (3 − 0.8) / 3 ≈ 73% of the start-to-end distance.
			if(cutName == "charge")
			{
				// 缓冲0.8秒启动位移
				yield return new WaitForSeconds(_START_MOVING_IN_CHARGE);
			}
			
			posPath = string.Format("{0}_end", posPath);
			if(transform.FindChild(posPath) == null)
			{
				yield break;
			}
			
			Transform to = transform.FindChild(posPath);
			
			Vector3 movement = to.position - from.position;
			while(_cameraAni.IsPlaying(cutName))
			{
				// A clip time of 0 means the clip has not advanced yet, so one frame is skipped
				// before moving.
				if(_cameraAni[cutName].time == 0.0f)
				{
					yield return null;
				}

				if(cutName == "loss_fall_2" && _cameraAni[cutName].time >= _STOP_MOVING_IN_FALLING)
				{
					yield break;
				}

				// Speed is distance / clip length. A 10-unit move over a 2 s clip is 5 units/s, or
				// about 0.083 units per frame at 60 fps.
				chara.transform.Translate(movement / _cameraAni[cutName].length * Time.deltaTime, Space.World);
				
				yield return null;
			}
			
			yield break;
		}
		
		/// <summary>
		/// 速率曲线
		/// </summary>
		private IEnumerator TimeScaleCurveCo(string clipName, int skillID)
		{
			float t = 0.0f;
			int idx = -1;
			
			SkillInfo skillInfo = null;
			if(_skillInfo != null && _skillInfo.ContainsKey(skillID))
			{
				skillInfo = _skillInfo[skillID];
				for(int i = 0; i < skillInfo.clip.Length; ++i)
				{
					if(clipName == skillInfo.clip[i].clipName)
					{
						idx = i;
						break;
					}
				}
			}

			while(t < _cameraAni[clipName].length)
			{
				if(idx != -1)
				{
					Time.timeScale = skillInfo.clip[idx].curve.Evaluate(t / _cameraAni[clipName].length) * _performTimeScale;
				}
				else
				{
					Time.timeScale = _TIMESCALE_NORMAL * _performTimeScale;
				}
				
				// Time.deltaTime is already scaled, so a curve that slows time also slows its own
				// progress through the clip.
				t += Time.deltaTime;

				while(_isCameraPausing)
				{
					yield return null;
				}

				// When the next clip has started, this coroutine exits without resetting timeScale
				// and leaves control to that clip's coroutine.
				if(clipName != _playingClipName)
				{
					yield break;
				}
				
				yield return null;
			}
			
			// The rate is restored to normal × multiplier only when the clip runs to its end.
			Time.timeScale = _TIMESCALE_NORMAL * _performTimeScale;
			
			yield break;
		}
		
		/// <summary>
		/// 显示特效
		/// </summary>
		private void ShowEffects(string clipName, bool isWin, int skillID)
		{
			#region 场景
			
			// Field effects always pass isWin = true, so their "...1" targets always mean the
			// player's models.
			if(_fieldEffectInfo)
			{
				for(int i = 0; i < _fieldEffectInfo.sfx.Length; ++i)
				{
					SfxData data = _fieldEffectInfo.sfx[i];
					if(data != null && clipName == data.cutname)
					{
						StartCoroutine(ShowSfx(EffectType.Field, i, data, true));
					}
				}
				for(int i = 0; i < _fieldEffectInfo.fx.Length; ++i)
				{
					FxData data = _fieldEffectInfo.fx[i];
					if(data != null && clipName == data.cutname)
					{
						StartCoroutine(ShowFx(EffectType.Field, i, data, true, 0.0f));
					}
				}
			}
			
			#endregion
			
			#region 技能
			
			// Skill effects fire only for the entries whose cutname equals the clip now starting.
			if(_skillInfo != null && _skillInfo.ContainsKey(skillID))
			{
				SkillInfo skillInfo = _skillInfo[skillID];
				
				for(int i = 0; i < skillInfo.sfx.Length; ++i)
				{
					SfxData data = skillInfo.sfx[i];
					if(data != null && clipName == data.cutname)
					{
						StartCoroutine(ShowSfx(EffectType.Skill, i, data, isWin, skillID));
					}
				}
				for(int i = 0; i < skillInfo.fx.Length; ++i)
				{
					FxData data = skillInfo.fx[i];
					if(data != null)
					{
						if(clipName == data.cutname)
						{
							StartCoroutine(ShowFx(EffectType.Skill, i, data, isWin, 0.0f, skillID));
						}
						
						// If the skill continues charge effects and the previous clip was a charge
						// clip, the fx entries cut for that clip are shown again here. They are
						// pre-simulated by the previous clip's length so the particles look
						// continuous.
						if(skillInfo.isChargeFxContinue && _battleExpTbl != null && _battleExpTbl.IsChargeClip(_previousClipName))
						{
							if(data.cutname == _previousClipName)
							{
								// This writes zero into the shared FxData, so every later showing
								// of this entry also has no delay.
								data.delay = 0.0f;
								float psStartTime = _cameraAni[_previousClipName].length;
								StartCoroutine(ShowFx(EffectType.Skill, i, data, isWin, psStartTime, skillID));
							}
						}
					}
				}
			}
			
			#endregion
		}
		
		/// <summary>
		/// "1"/"2" targets map to the player and enemy when isWin is true, and the other way round
		/// when it is false. Other non-empty targets are looked up by targetPart as a child path of
		/// this transform. A CharCtrl with a targetPart hardpoint is narrowed down to that
		/// hardpoint.
		/// </summary>
		private void SetPosAndParent(Transform trans, string target, string targetPart, bool holdOnParent, bool isWin)
		{
			if(trans == null)
			{
				Log.Error("Get null effect transform");
				return;
			}
			
			Transform targetTrans = null;
			switch(target)
			{
			case "Camera":
				targetTrans = _cameraAni.transform;
				break;
			case "Knight1":
				targetTrans = isWin ? _playerKnight.transform : _enemyKnight.transform;
				break;
			case "Knight2":
				targetTrans = isWin ? _enemyKnight.transform : _playerKnight.transform;
				break;
			case "Horse1":
				targetTrans = isWin ? _playerMount.transform : _enemyMount.transform;
				break;
			case "Horse2":
				targetTrans = isWin ? _enemyMount.transform : _playerMount.transform;
				break;
			case "Weapon1":
				targetTrans = isWin ? _playerWeapon.transform : _enemyWeapon.transform;
				break;
			case "Weapon2":
				targetTrans = isWin ? _enemyWeapon.transform : _playerWeapon.transform;
				break;
			default:
				if(string.IsNullOrEmpty(target))
				{
					Log.Error("Effect target is null or empty");
					return;
				}
				else
				{
					// The lookup uses targetPart, not target; target only has to be non-empty.
					if(transform.FindChild(targetPart))
					{
						targetTrans = transform.FindChild(targetPart);
					}
					else
					{
						Log.Error("Can not find effect target: {0}", target);
					}
				}
				break;
			}
			
			if(targetTrans == null)
			{
				return;
			}
			
			// 这里做个接着挂点的处理
			CharCtrl targetChar = targetTrans.GetComponent<CharCtrl>();
			if(targetChar != null && targetChar.HasHp(targetPart))
			{ 
				targetTrans = targetChar.GetHp(targetPart).Hp.transform;
			}
			
			// 挂节点
			if(holdOnParent && targetTrans != null)
			{
				trans.parent = targetTrans;
			}
			
			// Position is always copied. The rotation is reset relative to the new parent when
			// held, and relative to the current parent otherwise.
			trans.position = targetTrans.position;
			trans.localRotation = Quaternion.identity;
		}

		/// <summary>
		/// Walks the whole hierarchy, activating each object and fast-forwarding every
		/// ParticleSystem by startTime before playing. A startTime of 0 plays from the beginning.
		/// </summary>
		private void PlayPS(Transform tf, float startTime)
		{
			if(tf == null)
			{
				Log.Warn("Get null partical system transform");
				return;
			}

			tf.gameObject.SetActive(true);
			ParticleSystem ps = tf.GetComponent<ParticleSystem>();
			if(ps != null)
			{
				ps.Simulate(startTime, true, true);
				ps.Play();
			}
			
			for(int i = 0; i < tf.childCount; ++i)
			{
				PlayPS(tf.GetChild(i), startTime);
			}
		}
		
		/// <summary>
		/// Starts one asynchronous audio build per entry. The callback arguments carry the type,
		/// the array index and the skill id, which is 0 when none is passed.
		/// </summary>
		private void LoadSfx(EffectType type, SfxData[] sfxData, params object[] args)
		{
			// The flag is set before the null check; IsAllEffectLoaded counts a null array as none.
			IsEffectLoading = true;
			
			if(sfxData == null)
			{
				Log.Error("Sfx data is null");
				return;
			}
			
			for(int i = 0; i < sfxData.Length; ++i)
			{
				int soundIndex = i;
				string soundPath = sfxData[i].name;
				int skillId = (args.Length > 0) ? (int)args[0] : 0;
				AudioBuilder builder = new AudioBuilder(Game.Core.Audio.AudioType.Sfx);
				builder.AddClipToBuild(soundPath);
				builder.Build(GetSfx, new object[]{type, soundIndex, skillId});
			}
		}
		
		/// <summary>
		/// Mirrors LoadSfx for particle prefabs; results arrive in GetFx.
		/// </summary>
		private void LoadFx(EffectType type, FxData[] fxData, params object[] args)
		{
			IsEffectLoading = true;
			
			if(fxData == null)
			{
				Log.Error("Fx data is null");
				return;
			}

			for(int i = 0; i < fxData.Length; ++i)
			{
				int fxIndex = i;
				string fxPath = fxData[i].name;
				int skillId = (args.Length > 0) ? (int)args[0] : 0;
				FxBuilder builder = new FxBuilder(fxPath);
				builder.Build(GetFx, new object[]{type, fxIndex, skillId});
			}
		}
		
		/// <summary>
		/// A failed load is still stored under its key, so it counts toward IsAllEffectLoaded and
		/// IsEffectLoading can clear. ShowSfx skips null entries.
		/// </summary>
		private void GetSfx(AudioCtrl audioCtrller, AudioException audioException, params object[] args)
		{
			EffectType type = (EffectType)args[0];
			int index = (int)args[1];
			int skillId = (int)args[2];
			if(audioException != null)
			{
				Log.Error(audioException.ToString());
			}
			else
			{
				audioCtrller.transform.parent = transform;
			}
			
			switch(type)
			{
			case EffectType.Field:
				// If a key arrives twice, only the first controller is kept.
				if(!_fieldSfx.ContainsKey(index))
				{
					_fieldSfx.Add(index, audioCtrller);
				}
				break;
			case EffectType.Headshot:
				if(!_headshotSfx.ContainsKey(index))
				{
					_headshotSfx.Add(index, audioCtrller);
				}
				break;
			case EffectType.Skill:
				// A skill's inner dictionary is created when its first sound arrives.
				Dictionary<int, AudioCtrl> sfxDict = _skillSfx.ContainsKey(skillId) ? _skillSfx[skillId] : new Dictionary<int, AudioCtrl>();
				if(!sfxDict.ContainsKey(index))
				{
					sfxDict.Add(index, audioCtrller);
				}
				_skillSfx[skillId] = sfxDict;
				break;
			default:
				Log.Warn("Unknown effect type {0}", type);
				break;
			}
			
			if(IsAllEffectLoaded())
			{
				IsEffectLoading = false;
			}
		}
		
		/// <summary>
		/// A loaded effect is parked hidden under this transform until ShowFx activates it.
		/// </summary>
		private void GetFx(FxCtrl fxCtrller, FxException fxException, params object[] args)
		{
			EffectType type = (EffectType)args[0];
			int index = (int)args[1];
			int skillId = (int)args[2];
			if(fxException != null)
			{
				Log.Error(fxException.ToString());
			}
			else
			{
				fxCtrller.transform.parent = transform;
				fxCtrller.gameObject.SetActive(false);
			}
			
			switch(type)
			{
			case EffectType.Field:
				if(!_fieldFx.ContainsKey(index))
				{
					_fieldFx.Add(index, fxCtrller);
				}
				break;
			case EffectType.Headshot:
				if(!_headshotFx.ContainsKey(index))
				{
					_headshotFx.Add(index, fxCtrller);
				}
				break;
			case EffectType.Skill:
				Dictionary<int, FxCtrl> fxDict = _skillFx.ContainsKey(skillId) ? _skillFx[skillId] : new Dictionary<int, FxCtrl>();
				if(!fxDict.ContainsKey(index))
				{
					fxDict.Add(index, fxCtrller);
				}
				_skillFx[skillId] = fxDict;
				break;
			default:
				Log.Warn("Unknown effect type {0}", type);
				break;
			}
			
			if(IsAllEffectLoaded())
			{
				IsEffectLoading = false;
			}
		}
		
		/// <summary>
		/// Waits the entry's delay in frames at 30 fps, then moves the sound under the audio
		/// listener and plays it.
		/// </summary>
		private IEnumerator ShowSfx(EffectType type, int index, SfxData sfxData, bool isWin, params object[] args)
		{
			Dictionary<int, AudioCtrl> sfxDictionary = null;
			if(type == EffectType.Field)
			{
				sfxDictionary = _fieldSfx;
			}
			else if(type == EffectType.Headshot)
			{
				sfxDictionary = _headshotSfx;
			}
			else if(type == EffectType.Skill)
			{
				int skillID = (int)args[0];
				if(_skillSfx.ContainsKey(skillID))
				{
					sfxDictionary = _skillSfx[skillID];
				}
			}
			else
			{
				Log.Warn("Unexpected effect type: {0}", type);
				yield break;
			}
			
			if(sfxDictionary != null && sfxDictionary.ContainsKey(index) && sfxDictionary[index] != null)
			{
				AudioCtrl sfx = sfxDictionary[index];
				float delay = sfxData.delay;
				
				if(delay != 0)
				{
					yield return new WaitForSeconds(delay / _FRAME_PER_SECOND);
				}
				
				// 设置监听
				GameObject listener = AudioCtrl.GetListener();
				if(listener != null)
				{
					sfx.transform.parent = listener.transform;
					sfx.transform.localPosition = listener.transform.localPosition;
				}
				
				sfx.Play();
			}
			
			yield break;
		}
		
		/// <summary>
		/// Missing or null cache entries produce nothing. Otherwise the effect waits its delay, is
		/// activated and placed by SetPosAndParent, then played by PlayPS.
		/// </summary>
		private IEnumerator ShowFx(EffectType type, int index, FxData fxData, bool isWin, float psStartTime, params object[] args)
		{
			Dictionary<int, FxCtrl> fxDictionary = null;
			if(type == EffectType.Field)
			{
				fxDictionary = _fieldFx;
			}
			else if(type == EffectType.Headshot)
			{
				fxDictionary = _headshotFx;
			}
			else if(type == EffectType.Skill)
			{
				int skillID = (int)args[0];
				if(_skillFx.ContainsKey(skillID))
				{
					fxDictionary = _skillFx[skillID];
				}
			}

			if(fxDictionary != null && fxDictionary.ContainsKey(index) && fxDictionary[index] != null)
			{
				FxCtrl fx = fxDictionary[index];
				float delay = fxData.delay;
				string target = fxData.target;
				string targetPart = fxData.targetpart;
				bool hold = fxData.hold;
				
				if(delay != 0)
				{
					yield return new WaitForSeconds(delay / _FRAME_PER_SECOND);
				}
				
				fx.gameObject.SetActive(true);
				SetPosAndParent(fx.transform, target, targetPart, hold, isWin);
				PlayPS(fx.transform, psStartTime);
			}

			yield break;
		}
		
		/// <summary>
		/// Null infos are logged and skipped; IsAllEffectLoaded also leaves them out of its
		/// expected count.
		/// </summary>
		private void LoadEffects()
		{
			if(_fieldEffectInfo != null)
			{
				LoadSfx(EffectType.Field, _fieldEffectInfo.sfx);
				LoadFx(EffectType.Field, _fieldEffectInfo.fx);
			}
			else
			{
				Log.Error("Null field effect info");
			}
			
			if(_headshotInfo != null)
			{
				LoadSfx(EffectType.Headshot, _headshotInfo.sfx);
				LoadFx(EffectType.Headshot, _headshotInfo.fx);
			}
			else
			{
				Log.Error("Null headshot effect info");
			}
			
			if(_skillInfo != null)
			{
				foreach(int skillID in _skillInfo.Keys)
				{
					if(_skillInfo[skillID] == null) continue;
					LoadSfx(EffectType.Skill, _skillInfo[skillID].sfx, skillID);
					LoadFx(EffectType.Skill, _skillInfo[skillID].fx, skillID);
				}
			}
			else
			{
				Log.Error("Null skill effect info");
			}
		}
		
		/// <summary>
		/// Compares totals, not per-type counts. For example, field 2 sfx + 3 fx, headshot 1 + 1
		/// and one skill 2 + 2 make 11 expected entries, and loading is done when the caches hold
		/// 11.
		/// </summary>
		private bool IsAllEffectLoaded()
		{
			int needSfxCount = 0;
			// Counts only the effect infos and arrays that are not null, matching the loads that
			// LoadEffects starts.
			if(_fieldEffectInfo != null && _fieldEffectInfo.sfx != null) needSfxCount += _fieldEffectInfo.sfx.Length;
			if(_headshotInfo != null && _headshotInfo.sfx != null) needSfxCount += _headshotInfo.sfx.Length;
			if(_skillInfo != null)
			foreach(int skillID in _skillInfo.Keys)
			{
				if(_skillInfo[skillID] != null && _skillInfo[skillID].sfx != null) needSfxCount += _skillInfo[skillID].sfx.Length;
			}
			
			int needFxCount = 0;
			if(_fieldEffectInfo != null && _fieldEffectInfo.fx != null) needFxCount += _fieldEffectInfo.fx.Length;
			if(_headshotInfo != null && _headshotInfo.fx != null) needFxCount += _headshotInfo.fx.Length;
			if(_skillInfo != null)
			foreach(int skillID in _skillInfo.Keys)
			{
				if(_skillInfo[skillID] != null && _skillInfo[skillID].fx != null) needFxCount += _skillInfo[skillID].fx.Length;
			}

			int currSfxCount = 0;
			currSfxCount += _fieldSfx.Count;
			currSfxCount += _headshotSfx.Count;
			foreach(int skillID in _skillSfx.Keys)
			{
				currSfxCount += _skillSfx[skillID].Count;
			}

			int currFxCount = 0;
			currFxCount += _fieldFx.Count;
			currFxCount += _headshotFx.Count;
			foreach(int skillID in _skillFx.Keys)
			{
				currFxCount += _skillFx[skillID].Count;
			}
			
			return currSfxCount + currFxCount == needSfxCount + needFxCount;
		}
		
		/// <summary>
		/// Play resumes the clip and the stored pause time is applied to it. The pause flag is
		/// cleared last, which releases the waiting loops.
		/// </summary>
		private void CameraContinue()
		{
			_cameraAni.Play(_playingClipName);
            if (_cameraAni.IsPlaying(_playingClipName))
            {
                _cameraAni[_playingClipName].time = _pauseTime;
            }
			_isCameraPausing = false;
		}		
		
		/// <summary>
		/// If the current clip is not playing, the clip time is not moved and _pauseTime keeps its
		/// old value.
		/// </summary>
		private IEnumerator CameraPause(float pauseTime)
		{
			// 设置暂停时间
            if (_cameraAni.IsPlaying(_playingClipName))
            {
                _cameraAni[_playingClipName].time = pauseTime;
                _pauseTime = _cameraAni[_playingClipName].time;
            }
			
			yield return new WaitForEndOfFrame();
			
			// Stop halts every camera clip. CameraContinue restarts the one named by
			// _playingClipName.
			_cameraAni.Stop();
			_isCameraPausing = true;
		}
		
		/// <summary>
		/// Undoes the previous clip's staging: knights go back onto their mounts (reversing the
		/// "loss" detachment), mounts are hidden, and every cached effect is hidden.
		/// </summary>
		private void ResetModelAndEffect()
		{
			_playerKnight.AttachToHp(_playerMount.HpMount);
			_playerMount.gameObject.SetActive(false);
			
			_enemyKnight.AttachToHp(_enemyMount.HpMount);
			_enemyMount.gameObject.SetActive(false);
			
			foreach(int index in _fieldFx.Keys)
			{
				if(_fieldFx[index] != null) _fieldFx[index].gameObject.SetActive(false);
			}
			foreach(int index in _headshotFx.Keys)
			{
				if(_headshotFx[index] != null) _headshotFx[index].gameObject.SetActive(false);
			}
			foreach(int skillID in _skillFx.Keys)
			{
				foreach(int index in _skillFx[skillID].Keys)
				{
					if(_skillFx[skillID][index] != null) _skillFx[skillID][index].gameObject.SetActive(false);
				}
			}
		}
		
		#region 逻辑方法
		
		private void Init()
		{
			_performTimeScale = _TIMESCALE_NORMAL;
			
			_isCameraPausing = false;
			_pauseTime = 0.0f;
			
			if(Event == null)
			{
				Event = new EventDispatcher<BattleScriptEvent>();
			}
			
			GameObject cameraObj = transform.Find("Camera").gameObject;
			if(cameraObj != null)
			{
				_cameraAni = cameraObj.animation;
				
				// Starting names let CameraPause, CameraContinue and ShowEffects work before the
				// first Action sets real ones.
				_playingClipName = "appear_1";
				_previousClipName = "appear_1";
				
				GameObject listener = AudioCtrl.GetListener();
				// With the listener on the camera, ShowSfx's reparenting plays sounds at the
				// camera.
				listener.transform.parent = cameraObj.transform;
				listener.transform.localPosition = Vector3.zero;
			}
			else
			{
				Log.Error("Camera prefab missing");
			}
		}
		
		private void UnInit()
		{
			// PlayClips stops and never reaches its end, so IsPerforming is cleared here instead.
			StopAllCoroutines();
			IsPerforming = false;
			
			// Init creates a new dispatcher when this object is enabled again.
			Event = null;
			
			_cameraAni = null;
			
			if(_playerWeapon != null)
			{
				GameObject.Destroy(_playerWeapon.gameObject);
				_playerWeapon = null;
			}
			if(_enemyWeapon != null)
			{
				GameObject.Destroy(_enemyWeapon.gameObject);
				_enemyWeapon = null;
			}
			if(_playerKnight != null)
			{
				BattleCharAniEvent _eventTemp = _playerKnight.GetComponent<BattleCharAniEvent>();
				if(_eventTemp != null)
				{
					// The wound listener is removed before its knight is destroyed.
					_eventTemp.Event.RemoveListener(CharWoundEventType.CHAR_WOUND, OnCharWound);
					_eventTemp = null;
				}
				GameObject.Destroy(_playerKnight.gameObject);
				_playerKnight = null;
			}
			if(_enemyKnight != null)
			{
				BattleCharAniEvent _eventTemp = _enemyKnight.GetComponent<BattleCharAniEvent>();
				if(_eventTemp != null)
				{
					_eventTemp.Event.RemoveListener(CharWoundEventType.CHAR_WOUND, OnCharWound);
					_eventTemp = null;
				}
				GameObject.Destroy(_enemyKnight.gameObject);
				_enemyKnight = null;
			}
			if(_playerMount != null)
			{
				GameObject.Destroy(_playerMount.gameObject);
				_playerMount = null;
			}
			if(_enemyMount != null)
			{
				GameObject.Destroy(_enemyMount.gameObject);
				_enemyMount = null;
			}
			
			_fieldEffectInfo = null;
			_headshotInfo = null;
			if(_skillInfo != null)
			{
				_skillInfo = null;
			}
			
			// Each cached controller is destroyed and every cache cleared, so the next
			// SetEffectInfo starts the counts from zero.
			foreach(int index in _fieldSfx.Keys)
			{
				if(_fieldSfx[index] != null)
				{
					_fieldSfx[index].Destroy();
				}
			}
			_fieldSfx.Clear();

			foreach(int index in _fieldFx.Keys)
			{
				if(_fieldFx[index] != null)
				{
					_fieldFx[index].Destroy();
				}
			}
			_fieldFx.Clear();
			
			foreach(int index in _headshotSfx.Keys)
			{
				if(_headshotSfx[index] != null)
				{
					_headshotSfx[index].Destroy();
				}
			}
			_headshotSfx.Clear();

			foreach(int index in _headshotFx.Keys)
			{
				if(_headshotFx[index] != null)
				{
					_headshotFx[index].Destroy();
				}
			}
			_headshotFx.Clear();
			
			foreach(int skillID in _skillSfx.Keys)
			{
				foreach(int index in _skillSfx[skillID].Keys)
				{
					if(_skillSfx[skillID][index] != null)
					{
						_skillSfx[skillID][index].Destroy();
					}
				}
			}
			_skillSfx.Clear();
			
			foreach(int skillID in _skillFx.Keys)
			{
				foreach(int index in _skillFx[skillID].Keys)
				{
					if(_skillFx[skillID][index] != null)
					{
						_skillFx[skillID][index].Destroy();
					}
				}
			}
			_skillFx.Clear();
		}
		
		#endregion
		
		#endregion
	}
}
