/*
 * Runs the gacha scene. Three sky tiles and three floor tiles scroll without end on looping
 * position tweens, and five balloons drift past in staggered, randomly coloured passes. A ride
 * carrying the player's character, dressed in their current clothes and holding a weapon, is built
 * through a chain of builder callbacks. Clicking in the Hit state pops the first lit balloon and
 * asks the result panel for a card; once the hit count reaches the player's shop gacha number, the
 * scene freezes and a state machine steps through Stop, Result, Result1 and Close as the panel
 * reports its reveal steps. Start builds everything once, each later enable resets the scene
 * through StartRun, and SkipGacha jumps straight to Close.
 */
using Game.Core.Audio;
using Game.Core.Common;
using Game.Core.Extension;
using Game.Core.Form;
using Game.Core.Model.Character;
using Game.Core.Model.Item;
using Game.Core.Scene;
using Game.Form.Row;
using Game.Form.Table;
using Game.Gui.Panel;
using Game.Play;
using Game.Play.Shop;
using Game.Scene.SubScene;

using System.Collections;

using UnityEngine;

namespace Game.Shop
{
/// <summary>
/// ガチャ
/// </summary>
public partial class GachaScript : MonoBehaviour
{
    #region 演出用指定項目

    /// <summary>
    /// These four references are reassigned by child lookups in Start, so any inspector value is
    /// replaced.
    /// </summary>
    [SerializeField]
    private GameObject floor;           //床

    [SerializeField]
    private GameObject balloon;         //風船(演出用)

    [SerializeField]
    private GameObject sky;             //空

    [SerializeField]
    private GameObject charPoint;       //キャラアニメ＿空


    #endregion //演出用指定項目

    #region ワーク変数

    /// <summary>
    /// ガチャ結果パネル
    /// </summary>
    private PanelGacha _panelGacha;

    /// <summary>
    /// キャラアニメーター
    /// </summary>
    private Animator _charAnimator;

    /// <summary>
    /// ライドアニメーター
    /// </summary>
    private Animator _rideAnimator;

    /// <summary>
    /// ライド制御
    /// </summary>
    private CharCtrl _rideCtrl;

    /// <summary>
    /// ハードポイント（武器）
    /// </summary>
    private Hardpoint _wepHP;

    /// <summary>
    /// 演出用
    /// </summary>
    private GameObject[] _skys = new GameObject[3];

    /// <summary>
    /// 演出用
    /// </summary>
    private GameObject[] _floors = new GameObject[3];

    /// <summary>
    /// 演出用
    /// </summary>
    private GameObject[] _balloons = new GameObject[5];

    /// <summary>
    /// 演出用
    /// </summary>
    private float _lastDelayTime;

    /// <summary>
    /// 初期化が既に実行かどうか
    /// </summary>
    private bool _createDown = false;

    /// <summary>
    /// 現在の風船数
    /// </summary>
    private int _balloonCount;

    /// <summary>
    /// 風船爆発音
    /// </summary>
    private AudioClip _balloonExplodeSound;

    #endregion //ワーク変数

    #region プロパティ

    /// <summary>
    /// The result panel is assigned from outside; Hit only counts a hit and requests a card when it
    /// is set.
    /// </summary>
    public PanelGacha PanelGacha
    {
        get { return _panelGacha; }
        set { _panelGacha = value; }
    }

    /// <summary>
    /// Write-only; when left unset, balloon pops make no sound.
    /// </summary>
    public AudioClip BalloonExplodeSound
    {
        set { _balloonExplodeSound = value; }
    }

    /// <summary>
    /// ガチャ進行状態
    /// </summary>
    private GachaProgress _gachaProgress;

    /// <summary>
    /// プレーヤー
    /// </summary>
    private Player _player;

    /// <summary>
    /// 命中回数
    /// </summary>
    private int _hitCount;

    /// <summary>
    /// 命中回数(規定の)
    /// </summary>
    private int _hitTotal;

    #endregion //プロパティ

    #region メッソド

    /// <summary>
    /// Awake
    /// </summary>
    private void Awake()
    {
        _balloonCount = 0;
        // Gives OnBalloonDisable a time baseline before CreateBalloon replaces it with the last
        // scheduled start.
        _lastDelayTime = Time.time;
        // Cached so OnEnable can read the shop gacha number and CheckExit can dispatch through the
        // shop event.
        _player = SingletonBase<Player>.Instance;
    }

    /// <summary>
    /// Start
    /// </summary>
    private void Start()
    {
        // Each lookup throws a null reference if the named child is missing, because .gameObject
        // is read from a null Transform.
        floor = base.gameObject.transform.FindChild("floor").gameObject;
        sky = base.gameObject.transform.Find("sky/scene_w01_sky01").gameObject;
        charPoint = base.gameObject.transform.FindChild("CharPoint").gameObject;
        balloon = base.gameObject.transform.FindChild("balloon").gameObject;

        // モデル生成
        if (!_createDown)
        {
            // Sky, floor and balloons clone the objects just found, so the lookups must run first;
            // BuildRide starts the chain that fills in the animators used by StartRun and
            // MouseOnClick.
            CreateSky();
            CreateFloor();
            CreateBalloon();
            BuildRide();

            // チュートリアル
            _createDown = true;
            SceneGlobal scene = SingletonBase<SceneGlobal>.Instance;
            if (scene.IsInTutorial())
            {
                scene.DoSpecificTutorial(Game.Scene.SubScene.TutorialStep.GachaStart);
            }
        }
    }

    /// <summary>
    /// OnEnable
    /// </summary>
    private void OnEnable()
    {
        // ガチャ初期化
        if (_createDown)
        {
            // On the first enable Unity calls OnEnable before Start, so _createDown is still false
            // and StartRun, which needs the animators, is skipped; later re-enables rewind the
            // scene.
            StartRun();
        }

        // Each enable opens a fresh session. Progress is only checked after a hit, so at least one
        // balloon must be popped even when the gacha number is zero or less.
        _gachaProgress = GachaProgress.Hit;
        _hitCount = 0;
        _hitTotal = _player.PlayerShop.gachaNumber;
    }

    /// <summary>
    /// Update
    /// </summary>
    private void Update()
    {
    }

    /// <summary>
    /// OnDisable
    /// </summary>
    private void OnDisable()
    {
        // 終了処理
        _gachaProgress = GachaProgress.Init;
    }

    /// <summary>
    /// OnDestroy
    /// </summary>
    private void OnDestroy()
    {
        // This destroys the scene originals too, because the last slot of each array holds the
        // original rather than a clone.
        DestroyObj();
        _player = null;
    }

    #region 背景の演出

    /// <summary>
    /// 背景の空を作成
    /// </summary>
    private void CreateSky()
    {
        // Three copies sit 150 units apart: i=0 at x=150, i=1 at 0 and i=2 (the original, not
        // cloned) at -150. Each tweens one spacing to the right, e.g. 0→150 over 21 seconds, and
        // loops, so the row forms a seamless scroll.
        for (int i = 0; i < 3; i++)
        {
            if (i == 2)
            {
                _skys[i] = this.sky;
            }
            else
            {
                _skys[i] = (GameObject)Instantiate(this.sky);
            }

            _skys[i].transform.localPosition = new Vector3(150 - 150 * i, 0, 0);
            _skys[i].transform.parent = this.sky.transform.parent;

            var tween = _skys[i].GetAddComponent<TweenPosition>();
            tween.from = new Vector3(150 - 150 * i, 0, 0);
            tween.to = new Vector3(150 - 150 * (i - 1), 0, 0);
            tween.duration = 21.0f;
            tween.delay = 1.7f;
            // ignoreTimeScale keeps the scroll moving even when Time.timeScale changes.
            tween.ignoreTimeScale = true;
            tween.style = UITweener.Style.Loop;

            _skys[i].SetActive(true);
        }
    }

    /// <summary>
    /// 背景の空をリセット
    /// </summary>
    private void ResetSky()
    {
        for (int i = 0; i < 3; i++)
        {
            TweenPosition tweenPosition = _skys[i].GetComponent<TweenPosition>();
            // StopRun disables these tweens, so they are re-enabled and rewound to restart from
            // their start positions after the 1.7-second delay.
            tweenPosition.enabled = true;
            tweenPosition.ResetToBeginning();
        }
    }

    /// <summary>
    /// 背景の床を作成
    /// </summary>
    private void CreateFloor()
    {
        // Same scheme as the sky but with 70-unit spacing and an 8-second period (i=0 70→140, i=1
        // 0→70, i=2 -70→0), so the floor scrolls faster than the sky.
        for (int i = 0; i < 3; i++)
        {
            if (i == 2)
            {
                _floors[i] = this.floor;
            }
            else
            {
                _floors[i] = (GameObject)Instantiate(this.floor);
            }

            _floors[i].transform.localPosition = new Vector3(70 - 70 * i, 0, 0);
            _floors[i].transform.parent = this.floor.transform.parent;

            var tween = _floors[i].AddComponent<TweenPosition>();
            tween.from = new Vector3(70 - 70 * i, 0, 0);
            tween.to = new Vector3(70 - 70 * (i - 1), 0, 0);
            tween.duration = 8.0f;
            tween.delay = 1.7f;
            tween.ignoreTimeScale = true;
            tween.style = UITweener.Style.Loop;

            _floors[i].SetActive(true);
        }
    }

    /// <summary>
    /// 背景の床をリセット
    /// </summary>
    private void ResetFloor()
    {
        for (int i = 0; i < 3; i++)
        {
            TweenPosition tweenPosition = _floors[i].GetComponent<TweenPosition>();
            tweenPosition.enabled = true;
            tweenPosition.ResetToBeginning();
        }
    }

    /// <summary>
    /// 背景の風船を作成
    /// </summary>
    private void CreateBalloon()
    {
        // Added to the original before cloning, so all five balloons carry a Balloon and a
        // BoxCollider.
        balloon.AddComponent<Balloon>();
        balloon.AddComponent<BoxCollider>();

        // Start delays accumulate: the first balloon waits 2 seconds plus a random 0.5–1.5, and
        // each later one waits a further 0.5–1.5. Draws of 1.0, 0.7 and 1.2 give delays of 3.0,
        // 3.7 and 4.9.
        float addDelay = 2.0f;
        for (int i = 0; i < 5; i++)
        {
            if (i == 4)
            {
                _balloons[i] = this.balloon;
            }
            else
            {
                _balloons[i] = (GameObject)Instantiate(this.balloon);
            }

            _balloons[i].name = "balloon" + i;
            _balloons[i].transform.localPosition = new Vector3(0, 0, 0);
            _balloons[i].transform.parent = this.balloon.transform.parent;

            var tp = _balloons[i].AddComponent<TweenPosition>();
            tp.from = new Vector3(0, 0, 0);
            tp.to = new Vector3(35, 0, 0);
            tp.duration = 4.0f;
            tp.ignoreTimeScale = true;
            // Once means a single 4-second pass from x=0 to 35; OnBalloonDisable then schedules
            // the next pass.
            tp.style = UITweener.Style.Once;

            float delayTime = GetBalloonDelayTime();
            addDelay += delayTime;
            tp.delay = addDelay;
            // tp is declared inside the loop, so each delegate captures its own balloon's tween.
            tp.SetOnFinished(delegate { OnBalloonDisable(tp); });

            var bObj = _balloons[i].GetComponent<Balloon>();
            SetBalloonColor(bObj, tp.delay);

            _balloons[i].SetActive(true);
            _balloonCount++;
        }

        // Records when the last balloon is due to start, so respawns in OnBalloonDisable queue up
        // behind it.
        _lastDelayTime = Time.time + addDelay;
    }

    /// <summary>
    /// 背景の風船をリセット
    /// </summary>
    private void ResetBalloon()
    {
        // Repeats CreateBalloon's staggering on the existing tweens after rewinding them, and
        // draws new colours.
        float addDelay = 2.0f;
        for (int i = 0; i < 5; i++)
        {
            TweenPosition tp = _balloons[i].GetComponent<TweenPosition>();
            tp.enabled = true;
            tp.ResetToBeginning();

            float delayTime = GetBalloonDelayTime();
            addDelay += delayTime;
            tp.delay = addDelay;

            var bObj = _balloons[i].GetComponent<Balloon>();
            SetBalloonColor(bObj, tp.delay);
        }

        _balloonCount = 0;
        _lastDelayTime = Time.time + addDelay;
    }

    private void CreateCube()
    {
        // Creates an invisible trigger cube under CharPoint. The Rigidbody lets trigger messages
        // fire against colliders that have none, and because from equals to, the tween pins the
        // cube at local (0.5, 0, 2.5).
        GameObject obj = GameObject.CreatePrimitive(PrimitiveType.Cube);
        obj.transform.parent = charPoint.transform;
        obj.transform.localScale = new Vector3(1.8f, 2, 2);
        obj.transform.localRotation = charPoint.transform.localRotation;

        var collider = obj.GetComponent<BoxCollider>();
        collider.isTrigger = true;

        obj.AddComponent<Rigidbody>();

        var renderer = obj.GetComponent<MeshRenderer>();
        renderer.enabled = false;

        var tween = obj.AddComponent<TweenPosition>();
        tween.from = new Vector3(0.5f, 0, 2.5f);
        tween.to = new Vector3(0.5f, 0, 2.5f);
        tween.style = UITweener.Style.PingPong;
        tween.duration = 100.0f;
    }

    private void DestroySky()
    {
        // Null slots are skipped and the array is then dropped, so the reset and stop methods
        // cannot run on it afterwards.
        foreach (GameObject o in _skys)
        {
            if (o != null)
            {
                Destroy(o);
            }
        }
        _skys = null;
    }

    private void DestroyFloor()
    {
        foreach (GameObject o in _floors)
        {
            if (o != null)
            {
                Destroy(o);
            }
        }

        _floors = null;
    }

    private void DestroyBalloon()
    {
        foreach (GameObject o in _balloons)
        {
            if (o != null)
            {
                Destroy(o);
            }
        }
        _balloons = null;
    }

    public void DestroyObj()
    {
        DestroySky();
        DestroyFloor();
        DestroyBalloon();
    }

    #endregion //背景の演出

    #region キャラクター生成

    /// <summary>
    /// ライド生成
    /// </summary>
    private void BuildRide()
    {
        // First link of the chain: the ride's callback builds the character onto it, and the
        // character's callback builds the weapon, because each step needs a transform from the one
        // before.
        var build = new CharBuilder(CharType.Sdx, "rdx");
        build.SetBuilderOption(CharBuilderOption.Hiding);
        build.AddPartToBuild(CharPartType.Base, "rdx_00000_body");
        build.SetAnimCtrller("rdx_controller_shop");
        build.Build(CbBuildRide, new object[0]);
    }

    /// <summary>
    /// キャラクター生成
    /// </summary>
    private void BuildChar()
    {
        // Body, face and hair names come from the clothes design row for the player's current
        // clothes id.
        var clothesId = _player.PlayerCommonInfo.ClothesId;
        ClothDesignTable clothDesignTable = SingletonBase<DesignTableManager>.Instance.GetDesignTable<ClothDesignTable>();
        ClothDesignData clothData = clothDesignTable.GetDesignData(clothesId);

        string bodyModel = clothData.sdModel;
        string faceTexture = clothData.sdFace;
        string hairTexture = clothData.sdHair;

        var build = new CharBuilder(CharType.Sdx, "sdx");
        build.SetBuilderOption(CharBuilderOption.Hiding);
        build.AddPartToBuild(CharPartType.Base, "sdx_00000_body");
        build.AddPartToBuild(CharPartType.Body, bodyModel);
        build.AddPartToBuild(CharPartType.Face, faceTexture);
        build.AddPartToBuild(CharPartType.Hair, hairTexture);
        build.SetAnimCtrller("sdx_controller_shop");
        build.Build(CbBuildChar, new object[0]);
    }

    /// <summary>
    /// 武器生成
    /// </summary>
    private void BuildItem()
    {
        var build = new ItemBuilder("training_21");
        build.SetBuilderOption(ItemBuilderOption.Hiding);
        build.Build(CbBuildItem, new object[0]);
    }

    /// <summary>
    /// ライド生成完了時のコールバックです。
    /// </summary>
    /// <param name="charCtrl">キャラクター制御。</param>
    /// <param name="charException">エラー内容。</param>
    /// <param name="args">引数。</param>
    private void CbBuildRide(CharCtrl charCtrl, CharException charException, params object[] args)
    {
        if (charCtrl == null)
        {
            // 失敗時の処理
            Debug.Log("{0}");
        }
        else
        {
            // 成功時の処理
            const string parentName = "CharPoint";
            // GameObject.Find searches the whole scene for an active object of this name rather
            // than using the charPoint field, and the next line throws if none is found.
            GameObject chest = GameObject.Find(parentName);

            charCtrl.transform.parent = chest.transform;
            charCtrl.transform.position = chest.transform.position;
            charCtrl.transform.rotation = chest.transform.rotation;
            charCtrl.transform.localScale = Vector3.one;

            charCtrl.gameObject.SetActive(true);

            _rideAnimator = charCtrl.Animator;
            _rideCtrl = charCtrl;

            // The character build starts only after the ride exists, because it mounts on the
            // ride's HP_Ride child.
            BuildChar();
        }
    }

    /// <summary>
    /// ゲームキャラクター生成完了時のコールバックです。
    /// </summary>
    /// <param name="charCtrl">キャラクター制御。</param>
    /// <param name="charException">エラー内容。</param>
    /// <param name="args">引数。</param>
    private void CbBuildChar(CharCtrl charCtrl, CharException charException, params object[] args)
    {
        if (charCtrl == null)
        {
            // 失敗時の処理
            Debug.Log("{0}");
        }
        else
        {
            // 成功時の処理
            const string hpName = "HP_Ride";
            // FindChild looks only at the ride's direct children.
            GameObject hp = _rideCtrl.transform.FindChild(hpName).gameObject;

            charCtrl.transform.parent = hp.transform;
            charCtrl.transform.position = hp.transform.position;
            // Rotation is set relative to the mount point, whereas the ride copies its parent's
            // world rotation.
            charCtrl.transform.localRotation = Quaternion.Euler(0, 270, 270);
            charCtrl.transform.localScale = Vector3.one;

            charCtrl.gameObject.SetActive(true);

            _charAnimator = charCtrl.Animator;
            // The right-hand hardpoint is kept for CbBuildItem, which attaches the weapon to it.
            _wepHP = charCtrl.HpHandR;
            BuildItem();
        }
    }

    /// <summary>
    /// アイテム生成完了時のコールバックです。
    /// </summary>
    /// <param name="itemCtrl">アイテム制御。</param>
    /// <param name="itemException">エラー内容。</param>
    /// <param name="args">引数。</param>
    private void CbBuildItem(ItemCtrl itemCtrl, ItemException itemException, params object[] args)
    {
        if (itemCtrl == null)
        {
            // 失敗時の処理
            Debug.Log("{0}");
        }
        else
        {
            // 成功時の処理
            itemCtrl.AttachToHp(_wepHP);
            itemCtrl.transform.localScale = Vector3.one;

            itemCtrl.gameObject.SetActive(true);
        }
    }

    #endregion //キャラクター生成

    #region プレイヤー操作

    /// <summary>
    /// 終了状態でスペースキー押下時に終了イベントを通知する
    /// </summary>
    private void CheckExit()
    {
        // Space closes the gacha only once the state machine has reached Close.
        if (_gachaProgress != GachaProgress.Close)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            _player.PlayerShop.Event.Dispatch(ShopEventType.CLOSE_GACHA, new ShopEvent());
        }
    }

    /// <summary>
    /// ガチャをスタートする
    /// </summary>
    public void MouseOnClick()
    {
        // Both animators get the Hit flag on every click in the Hit state, even when no balloon is
        // lit and Hit pops nothing.
        if (_gachaProgress == GachaProgress.Hit)
        {
            _charAnimator.SetBool("Hit", true);
            _rideAnimator.SetBool("Hit", true);
            Hit();
        }
    }

    /// <summary>
    /// 風船をヒット
    /// </summary>
    private void Hit()
    {
        if (_gachaProgress != GachaProgress.Hit)
        {
            return;
        }

        // Scans balloons in array order and acts on the first lit one; if that one is already
        // exploding, the click is dropped instead of trying another lit balloon.
        for (int i = 0; i < 5; i++)
        {
            Balloon bObj = _balloons[i].GetComponentInChildren<Balloon>();

            if (bObj.HaloLight)
            {
                if (bObj.Explosion)
                {
                    return;
                }

                bObj.BalloonExplode();

                if (_balloonExplodeSound)
                {
                    PlaySound(_balloonExplodeSound);
                }

                if (_panelGacha)
                {
                    // The card index is the count before it is incremented, so the first card is
                    // 0. Without a panel no hit is counted and the loop goes on to the next lit
                    // balloon.
                    GetGachaCard(_balloons[i].transform);
                    _hitCount++;
                    CheckGachaProgress();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// ガチャカード取得
    /// </summary>
    private void GetGachaCard(Transform start)
    {
        if (_panelGacha)
        {
            _panelGacha.GetGachaCard(_hitCount, start);
        }
    }

    #endregion //プレイヤー操作

    #region ここからは色々機能を荷に書く

    /// <summary>
    /// 風船の移動演出 完了時
    /// </summary>
    private void OnBalloonDisable(TweenPosition tp)
    {
        // If the last scheduled start has passed, the balloon waits a fresh random delay;
        // otherwise it waits until that start plus the delay, which keeps 0.5–1.5-second gaps.
        // Example: last start 10.0, now 8.0 and a draw of 1.0 give a delay of 3.0 and move the
        // last start to 11.0.
        float delayTime = GetBalloonDelayTime();
        float time = Time.time;

        if (_lastDelayTime <= time)
        {
            tp.delay = delayTime;
            _lastDelayTime = time + delayTime;
        }
        else
        {
            tp.delay = _lastDelayTime - time + delayTime;
            _lastDelayTime += delayTime;
        }

        // Rewinds and replays the tween with the new delay, then clears the balloon's explosion
        // state so it can be hit on its next pass.
        tp.ResetToBeginning();
        tp.PlayForward();
        var bObj = tp.gameObject.GetComponent<Balloon>();
        bObj.OnExplodeFinished();

        SetBalloonColor(bObj, tp.delay);

        _balloonCount++;
    }

    /// <summary>
    /// 風船のカラーをランダムで指定する
    /// </summary>
    /// <param name="balloonObj">風船オブジェクト</param>
    /// <param name="delay">遅延時間</param>
    private void SetBalloonColor(Balloon balloonObj, float delay)
    {
        // Integer Random.Range excludes its upper bound, so the colour is enum value 1, 2 or 3.
        var color = (BalloonColor)Random.Range(1, 4);
        balloonObj.SetBalloonColor(color, delay);
    }

    /// <summary>
    /// 風船の動く時間をランダムで指定する
    /// </summary>
    private float GetBalloonDelayTime()
    {
        // Float Random.Range includes both ends.
        return Random.Range(0.5f, 1.5f);
    }

    #endregion

    #region

    /// <summary>
    /// Undoes StopRun by re-enabling the animators and rewinding every tween; both animators must
    /// already exist.
    /// </summary>
    public void StartRun()
    {
        _rideAnimator.enabled = true;
        _charAnimator.enabled = true;

        ResetSky();
        ResetFloor();
        ResetBalloon();
    }

    public IEnumerator StopRun(bool check)
    {
        // SkipGacha passes false to stop whatever the state; the normal path passes true and stops
        // only in the Stop state.
        if (check)
        {
            if (_gachaProgress != GachaProgress.Stop)
            {
                yield break;
            }
        }

        // Both animators switch to idle and get half a second of scaled time to settle before they
        // are frozen in that pose.
        _rideAnimator.Play("rid_idle");
        _charAnimator.Play("rid_idle");
        yield return new WaitForSeconds(0.5f);

        // Disabling the animators and tween components freezes everything in place until StartRun
        // restores them.
        _rideAnimator.enabled = false;
        _charAnimator.enabled = false;

        for (int i = 0; i < 3; i++)
        {
            TweenPosition tp = _skys[i].GetComponent<TweenPosition>();
            tp.enabled = false;
        }
        for (int i = 0; i < 3; i++)
        {
            TweenPosition tp = _floors[i].GetComponent<TweenPosition>();
            tp.enabled = false;
        }
        for (int i = 0; i < 5; i++)
        {
            TweenPosition tp = _balloons[i].GetComponent<TweenPosition>();
            tp.enabled = false;
        }

        // In the Stop state this moves on to the result; after SkipGacha the state is Close, which
        // does nothing.
        CheckGachaProgress();
    }

    /// <summary>
    /// ガチャ進行チェック
    /// </summary>
    private void CheckGachaProgress()
    {
        // Transitions: Hit becomes Stop when the target is reached. Stop registers panel listeners
        // and shows the result a second later. OPEN_ICON_ITEM_DONE sets Result, which auto-opens
        // cards. OPEN_CARD_DONE sets Result1, which unregisters the listeners and moves to Close.
        switch (_gachaProgress)
        {
            case GachaProgress.Hit:
                {
                    if (_hitCount >= _hitTotal)
                    {
                        _gachaProgress = GachaProgress.Stop;
                        // StopRun checks for the Stop state, so the state must be set before the
                        // coroutine starts.
                        StartCoroutine(StopRun(true));
                    }
                }
                break;
            case GachaProgress.Stop:
                {
                    if (_panelGacha)
                    {
                        // Added here and removed at Result1, so the panel's done events drive the
                        // state only between the stop and the close.
                        _panelGacha.Event.AddListener(PanelGachaEventType.OPEN_ICON_ITEM_DONE, OpenIconItemDone);
                        _panelGacha.Event.AddListener(PanelGachaEventType.OPEN_CARD_DONE, OpenCardDone);
                    }

                    StartCoroutine(ShowResult());
                }
                break;
            case GachaProgress.Result:
                {
                    AutoOpenCard();
                }
                break;
            case GachaProgress.Result1:
                {
                    if (_panelGacha)
                    {
                        _panelGacha.Event.RemoveListener(PanelGachaEventType.OPEN_ICON_ITEM_DONE, OpenIconItemDone);
                        _panelGacha.Event.RemoveListener(PanelGachaEventType.OPEN_CARD_DONE, OpenCardDone);
                    }


                    _gachaProgress = GachaProgress.Close;
                }
                break;
            case GachaProgress.Close:
                {
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// カード出力
    /// </summary>
    private void AutoOpenCard()
    {
        // Cards start opening with no extra delay; completion comes back through OpenCardDone.
        StartCoroutine(_panelGacha.AutoOpenCard(0f));
    }

    private IEnumerator ShowResult()
    {
        // Waits one second of scaled time before the panel reveals the result.
        yield return new WaitForSeconds(1f);
        _panelGacha.ShowResult();
    }

    private void OpenIconItemDone(PanelGachaEvent e)
    {
        _gachaProgress = GachaProgress.Result;
        CheckGachaProgress();
    }

    private void OpenCardDone(PanelGachaEvent e)
    {
        _gachaProgress = GachaProgress.Result1;
        CheckGachaProgress();
    }

    /// <summary>
    /// スキップ
    /// </summary>
    public void SkipGacha()
    {
        // Setting Close before StopRun makes its final progress check do nothing, and lets
        // CheckExit respond to Space.
        _gachaProgress = GachaProgress.Close;
        StartCoroutine(StopRun(false));
    }

    #endregion

    /// <summary>
    /// 演出音再生
    /// </summary>
    private void PlaySound(AudioClip audio)
    {
        // Pops use the client's sound-effect volume setting.
        var volume = ClientPrefs.VolumeSfx * 1f;

        // When no listener object exists, the sound is skipped.
        if (AudioCtrl.GetListener() != null)
        {
            var source = AudioCtrl.GetListener().GetAddComponent<AudioSource>();
            // PlayOneShot lets overlapping pops play on the same source.
            source.PlayOneShot(audio, volume);
        }
    }

    /// <summary>
    /// ガチャ進行状態
    /// </summary>
    private enum GachaProgress
    {
        /// <summary>
        /// Init is set while disabled, so clicks then do nothing; OnEnable moves to Hit.
        /// </summary>
        Init,
        Hit,
        Stop,
        /// <summary>
        /// Result and Result1 are entered from the panel's icon-item and card done events in turn.
        /// </summary>
        Result,
        Result1,
        Close,
    }

    #endregion //メッソド
}
}
