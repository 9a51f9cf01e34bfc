/*
 * Runs a standalone battle cut-scene. Start finds the camera Animation, loads the chosen
 * background prefab unless one is already in the scene, and asks builders for two knights, two
 * horses and two weapons. Each builder callback stores its result and calls CheckData, and only
 * when all six are present does SetDefault mount them, hide the horses and wait for the
 * bat_expression design table. BattleStart then plays every CutList entry on the camera for three
 * rounds, while Action shows and animates the horses tied to each cut and CharacterMovement slides
 * them along their From-To path.
 */
using Game.Battle;
using Game.Core.Asset;
using Game.Core.Common;
using Game.Core.Model.Character;
using Game.Core.Model.Item;
using Game.Core.Scene;
using Game.Form.Table;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TitanUtil;
using UnityEngine;
using Game.Core.Form;

namespace Game.Battle
{
    /// <summary>
    /// One camera clip to play in order, with the Time.timeScale applied while it runs.
    /// </summary>
    [Serializable]
    public class CutData
    {
        public AnimationName CutName;
        public float TimeScale;
    }
    /// <summary>
    /// Per-side placement for a cut: when CutName matches, the horse is shown, placed at From and
    /// moved toward To over the clip's length.
    /// </summary>
    [Serializable]
    public class AnimationSceneData
    {
        public AnimationName CutName;
        public float StartTime;
        public Transform From;
        public Transform To;
    }


    [Serializable]
    public class BattleSceneTest : MonoBehaviour
    {
        public BackGroundName BackgroundName;

        public KnightName KnightModel1;
        public KnightName KnightModel2;
        public HorseName HorseModel1;
        public HorseName HorseModel2;
        public WeaponName WeaponModel1;
        public WeaponName WeaponModel2;

        public float ChargeTime;

        /// <summary>
        /// Played in array order each round; the same index also picks the time scale.
        /// </summary>
        public CutData[] CutList;

        /// <summary>
        /// Cut placements for the first knight and horse; CharPoint2 serves the second pair.
        /// </summary>
        public AnimationSceneData[] CharPoint1;
        public AnimationSceneData[] CharPoint2;

        Animation CameraAnimation;

        private List<string> AnimeList = new List<string>();

        /// <summary>
        /// Filled asynchronously by GetModel and GetItem; index 0 is the first side and 1 the
        /// second.
        /// </summary>
        CharCtrl[] Knight = new CharCtrl[2];
        CharCtrl[] Horse = new CharCtrl[2];
        ItemCtrl[] Weapon = new ItemCtrl[2];
        /// <summary>
        /// Name of the cut BattleStart is on; CharacterMovement stops once this changes.
        /// </summary>
        string PlayingCutName;
        BattleExpressionDesignTable _battleExpTbl;

        void Awake()
        {
        }

        void Start()
        {
            Init();
            LoadBackground();
            GetCharacterAndWeapon();

        }

        void Init()
        {
            // Uses an Animation on this object, or else the one on the child named Camera.
            CameraAnimation = GetComponent<Animation>();
            if (CameraAnimation == null)
                CameraAnimation = transform.Find("Camera").GetComponent<Animation>();
        }

        void Update()
        {

        }

        void OnEnable()
        {

        }

        void Ondisable()
        {

        }

        void Ondestroy()
        {

        }


        /// <summary>
        /// Each Build passes a label that comes back as args[0] in GetModel or GetItem, which is
        /// how a result is matched to its slot. Knights combine a shared base body with the chosen
        /// body part, while horses use only the chosen model as their base.
        /// </summary>
        void GetCharacterAndWeapon()
        {
            CharBuilder knight1 = new CharBuilder(CharType.Bat, "bat");
            knight1.AddPartToBuild(CharPartType.Base, "bat_00000_body");
            knight1.AddPartToBuild(CharPartType.Body, KnightModel1.ToString());
            knight1.SetAnimCtrller("bat_controller_00");
            knight1.Build(GetModel, "Knight1");

            CharBuilder knight2 = new CharBuilder(CharType.Bat, "bat");
            knight2.AddPartToBuild(CharPartType.Base, "bat_00000_body");
            knight2.AddPartToBuild(CharPartType.Body, KnightModel2.ToString());
            knight2.SetAnimCtrller("bat_controller_00");
            knight2.Build(GetModel, "Knight2");

            CharBuilder horse1 = new CharBuilder(CharType.Bat, "rid");
            horse1.AddPartToBuild(CharPartType.Base, HorseModel1.ToString());
            horse1.SetAnimCtrller("rid_controller_00");
            horse1.Build(GetModel, "Horse1");

            CharBuilder horse2 = new CharBuilder(CharType.Bat, "rid");
            horse2.AddPartToBuild(CharPartType.Base, HorseModel2.ToString());
            horse2.SetAnimCtrller("rid_controller_00");
            horse2.Build(GetModel, "Horse2");

            ItemBuilder weapon1 = new ItemBuilder(WeaponModel1.ToString());
            weapon1.Build(GetItem, "Weapon1");

            ItemBuilder weapon2 = new ItemBuilder(WeaponModel2.ToString());
            weapon2.Build(GetItem, "Weapon2");
        }

        /// <summary>
        /// Gate for SetDefault: the builds can finish in any order, so this runs after each one and
        /// starts setup only once all six controllers are stored.
        /// </summary>
        void CheckData()
        {
            if (Knight[0] != null && Horse[0] != null && Weapon[0] != null && Knight[1] != null && Horse[1] != null && Weapon[1] != null)
            {
                StartCoroutine(SetDefault());
            }
        }

        IEnumerator SetDefault()
        {
            // Knights attach to their horse's HpMount point and weapons to their knight's HpHandR
            // point.
            Knight[0].AttachToHp(Horse[0].HpMount);
            Knight[1].AttachToHp(Horse[1].HpMount);
            Weapon[0].AttachToHp(Knight[0].HpHandR);
            Weapon[1].AttachToHp(Knight[1].HpHandR);
            Quaternion rot = Quaternion.identity;
            // The two horses get opposite yaws of 270 and 90 degrees.
            rot.eulerAngles = new Vector3(0, 270, 0);
            Horse[0].transform.rotation = rot;
            rot.eulerAngles = new Vector3(0, 90, 0);
            Horse[1].transform.rotation = rot;
            // Hidden until Action activates the horse for a cut that names it.
            Horse[0].gameObject.SetActive(false);
            Horse[1].gameObject.SetActive(false);

            DesignTableManager.Touch();
            DesignTableManager.Instance.AddPreloadDesignTable("bat_expression", false);
            // Polls each frame until the design tables are loaded; _battleExpTbl is read only
            // after this.
            while (!DesignTableManager.Instance.Ready)
            {
                yield return null;
            }
            _battleExpTbl = SingletonBase<DesignTableManager>.Instance.GetDesignTable<BattleExpressionDesignTable>();
            // Started by name, so the string must match the coroutine method's name.
            StartCoroutine("BattleStart");
        }

        void LoadBackground()
        {
            // The None enum value means no background is loaded.
            if (BackgroundName.ToString() == "None")
                return;

            if (!FindBackground())
            {
                StringBuilder path = new StringBuilder();
                // The path is art/scene/ followed by the enum name, which is also used as the
                // asset name.
                path.AppendFormat("art/scene/{0}", BackgroundName.ToString());
                System.Type type = TypeControl.Prefab;

                AssetUri bgm = new AssetUri(path.ToString(), BackgroundName.ToString(), type);
                SingletonBase<AssetsManager>.Instance.GetObject(bgm, (assetData, assetException, args) =>
                {
                    // On a load failure the exception is logged and no background is created.
                    if (assetException != null)
                    {
                        Log.Error(assetException.ToString());
                        return;
                    }
                    GameObject bg = GameObject.Instantiate(assetData.Asset) as GameObject;
                    SingletonBase<AssetsManager>.Instance.IncreaseAssetRefCount(assetData);
                    SingletonBase<AssetsManager>.Instance.DecreaseAssetRefCount(assetData);
                    // Lighting comes from the prefab's SceneRenderSettingConfig when present;
                    // otherwise only a warning is logged.
                    SceneRenderSettingConfig bgConfig = bg.GetComponent<SceneRenderSettingConfig>();
                    if (bgConfig != null)
                        SceneManager.Instance.SetRanderSettingAndLightMap(bgConfig);
                    else
                        Log.Warn("Find no Secne Render Setting Config of {0}", BackgroundName.ToString());
                });
            }
        }

        /// <summary>
        /// True when any object named after a BackGroundName value already exists, which keeps
        /// LoadBackground from adding a second background.
        /// </summary>
        bool FindBackground()
        {
            for (int i = 0; i < Enum.GetNames(typeof(BackGroundName)).Length; i++)
            {
                if (GameObject.Find(Enum.GetName(typeof(BackGroundName), (BackGroundName)i)) != null)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Appends rather than replaces; BattleStart clears AnimeList after each round, so the list
        /// mirrors CutList index for index.
        /// </summary>
        void GetCutList()
        {
            for (int i = 0; i < CutList.Length; i++)
            {
                AnimeList.Add(CutList[i].CutName.ToString());
            }
        }

        IEnumerator BattleStart()
        {

            // Fixed at three passes over the whole cut list.
            int TotalRound = 3;
            int CurrentRound = 0;

            while (CurrentRound < TotalRound)
            {
                GetCutList();

                int RoundIdx = 0;
                while (RoundIdx < AnimeList.Count)
                {
                    // Set before the clip starts, so both the clip and its wait run at this scale;
                    // WaitForSeconds uses scaled time, so a 2 second clip at scale 0.5 takes 4
                    // real seconds.
                    Time.timeScale = CutList[RoundIdx].TimeScale;

                    CameraAnimation.Play(AnimeList[RoundIdx]);
                    PlayingCutName = AnimeList[RoundIdx];

                    Action(AnimeList[RoundIdx]);

                    // Waits only when the clip actually started; otherwise the loop moves to the
                    // next cut in the same frame.
                    if (CameraAnimation.IsPlaying(AnimeList[RoundIdx]))
                        yield return new WaitForSeconds(CameraAnimation[AnimeList[RoundIdx]].length);

                    // Hides both horses between cuts; Action shows again only those with a
                    // placement for the next cut.
                    Horse[0].gameObject.SetActive(false);
                    Horse[1].gameObject.SetActive(false);
                    RoundIdx++;
                }
                AnimeList.Clear();
                CurrentRound++;
            }
        }

        /// <summary>
        /// Looks up the motion id for this clip name, using 0 when the table is not loaded. It then
        /// drives each side from its first CharPoint entry with a matching cut name; a side with no
        /// match stays hidden.
        /// </summary>
        void Action(string name)
        {
            int idx = 0;
            if (_battleExpTbl != null)
                idx = _battleExpTbl.GetMotionIdByClip(name);
            for (int i = 0; i < CharPoint1.Length; i++)
            {
                if (CharPoint1[i].CutName.ToString() == name)
                {
                    Horse[0].gameObject.SetActive(true);

                    // The same idx goes to the knight and the horse so both play the motion that
                    // matches the camera cut.
                    Knight[0].Animator.SetBool("Opposing", true);
                    Knight[0].Animator.SetTrigger("DoChange");
                    Knight[0].Animator.SetInteger("CamAnmNum", idx);
                    Horse[0].Animator.SetTrigger("DoChange");
                    Horse[0].Animator.SetInteger("CamAnmNum", idx);

                    if (CharPoint1[i].From != null)
                        Horse[0].transform.position = CharPoint1[i].From.position;

                    if (CharPoint1[i].To != null)
                    {
                        // Movement is the From-to-To offset; the horse already stands at From at
                        // this point.
                        Vector3 Movement = CharPoint1[i].To.position - CharPoint1[i].From.position;
                        StartCoroutine(CharacterMovement(0, name, Movement));
                    }

                    break;
                }
            }

            for (int i = 0; i < CharPoint2.Length; i++)
            {
                if (CharPoint2[i].CutName.ToString() == name)
                {
                    Horse[1].gameObject.SetActive(true);

                    Knight[1].Animator.SetBool("Opposing", true);
                    Knight[1].Animator.SetTrigger("DoChange");
                    Knight[1].Animator.SetInteger("CamAnmNum", idx);
                    Horse[1].Animator.SetTrigger("DoChange");
                    Horse[1].Animator.SetInteger("CamAnmNum", idx);

                    if (CharPoint2[i].From != null)
                        Horse[1].transform.position = CharPoint2[i].From.position;

                    if (CharPoint2[i].To != null)
                    {
                        Vector3 Movement = CharPoint2[i].To.position - CharPoint2[i].From.position;
                        StartCoroutine(CharacterMovement(1, name, Movement));
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Moves horse idx by pos over the clip: each frame covers pos / length * deltaTime, so 10
        /// units on a 2 second clip runs at 5 units per second. The loss and victory cuts never
        /// move, and charge first waits ChargeTime / 30 seconds, so a ChargeTime of 15 gives 0.5.
        /// </summary>
        IEnumerator CharacterMovement(int idx, string cutName, Vector3 pos)
        {
            Vector3 Movement = Vector3.zero;

            if (cutName == "loss" || cutName == "victory")
                yield break;

            if (cutName == "charge")
                yield return new WaitForSeconds(ChargeTime / 30.0f);


            Movement = pos;

            // Stops when the clip ends, or right after a frame in which BattleStart has moved on
            // to another cut.
            while (CameraAnimation.IsPlaying(cutName))
            {
                Horse[idx].transform.Translate(Movement / CameraAnimation[cutName].length * Time.deltaTime, Space.World);

                yield return null;

                if (cutName != PlayingCutName)
                {
                    yield break;
                }
            }

        }

        /// <summary>
        /// Stores a built character under its label, renames its object to match, then calls
        /// CheckData.
        /// </summary>
        void GetModel(CharCtrl charCtrller, CharException charException, params object[] args)
        {
            string idx = (string)args[0];
            if (idx == "Knight1")
            {
                charCtrller.gameObject.name = "Knight1";
                Knight[0] = charCtrller;
            }
            else if (idx == "Knight2")
            {
                charCtrller.gameObject.name = "Knight2";
                Knight[1] = charCtrller;
            }
            else if (idx == "Horse1")
            {
                charCtrller.gameObject.name = "Horse1";
                Horse[0] = charCtrller;
            }
            else if (idx == "Horse2")
            {
                charCtrller.gameObject.name = "Horse2";
                Horse[1] = charCtrller;
            }
            CheckData();
        }

        /// <summary>
        /// Weapon counterpart of GetModel, filling Weapon by label and then calling CheckData.
        /// </summary>
        void GetItem(ItemCtrl itemCtrller, ItemException itemException, params object[] args)
        {
            string idx = (string)args[0];
            if (idx == "Weapon1")
            {
                itemCtrller.gameObject.name = "Weapon1";
                Weapon[0] = itemCtrller;
            }
            else if (idx == "Weapon2")
            {
                itemCtrller.gameObject.name = "Weapon2";
                Weapon[1] = itemCtrller;
            }
            CheckData();
        }
    }
}
