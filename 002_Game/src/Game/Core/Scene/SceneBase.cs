/*
 * Runs a two-level scene tree in which one Main scene owns Sub scenes that live as child
 * GameObjects under it. Awake sorts each instance into its role: a Main registers with
 * SceneManager and collects its Sub children, while a Sub finds its Main parent and hides itself.
 * Start builds the name and type lookup maps. Switching a Sub scene either activates it at once or
 * runs a coroutine that drives a loading panel. Sub scenes report being enabled, disabled, done
 * and switched back to the Main through the Sub* methods, and the Main reports overall progress by
 * averaging its own value with that of its visible Sub scenes.
 */
using Game.Core.Asset;
using Game.Core.Common;
using Game.Core.Extension;
using Game.Core.Gui.Interface;
using Game.Core.Gui.Panel;
using System;
using System.Collections;
using System.Collections.Generic;
using TitanUtil;
using UnityEngine;

namespace Game.Core.Scene
{
    /// <summary>
    /// Scene统一的基类
    /// 主场景：管理属于该场景的所有子场景
    /// 子场景：主场景的子对象
    /// 每个子场景都拥有一个loadingPanel,子场景状态的抽象由主场景负责
    /// 主场景的进度由子场景来决定
    /// </summary>
    public abstract class SceneBase : MonoBehaviour
    {
        #region 成员变量

        /// <summary>
        /// 当前显示在场景上方的subScene
        /// </summary>
        protected SceneBase curSubScene = null;

        /// <summary>
        /// sub scene的集合
        /// </summary>
        private List<SceneBase> _subScenes = null;

        /// <summary>
        /// 该scene的类型
        /// </summary>
        [SerializeField]
        private SceneType _type = SceneType.Sub;

        /// <summary>
        /// 父scene
        /// </summary>
        [SerializeField]
        private SceneBase _sceneParent = null;

        /// <summary>
        /// 子scene名称到索引的映射表
        /// </summary>
        private Dictionary<string, int> _name2SubSceneIdx = null;

        /// <summary>
        /// 子scene类型到索引的映射表
        /// </summary>
        private Dictionary<Type, int> _type2SubSceneIdx = null;

        /// <summary>
        /// scene加载进度
        /// </summary>
        private float _progress = 0f;

        /// <summary>
        /// 该scene名称
        /// </summary>
        private string _sceneName;

        /// <summary>
        /// 是否正在做切换sub scene的动作
        /// </summary>
        private bool _subSceneSwitching = false;

        /// <summary>
        /// 当前scene是否已经加载完成
        /// </summary>
        private bool _done = false;

        /// <summary>
        /// 当前scene是否处于可用状态
        /// </summary>
        private bool _ready = false;
        #endregion

        #region 公用访问函数
        /// <summary>
        /// 获取场景名称
        /// </summary>
        public string SceneName
        {
            get
            {
                return _sceneName;
            }
            protected set
            {
                _sceneName = value;
            }
        }

        /// <summary>
        /// 获取当前场景是否已经加载完成
        /// </summary>
        public bool IsDone
        {
            get
            {
                // && binds tighter than ||, so this reads as (_ready && !active) || _done: once
                // Start has run, a scene that is inactive in the hierarchy counts as done.
                return _ready && !this.gameObject.activeInHierarchy || _done;
            }
            protected set
            {
                // Only a change of value is acted on, so setting the current value again does not
                // notify the parent a second time.
                if (_done != value)
                {
                    // Marking done is refused while the GameObject is inactive in the hierarchy.
                    // Clearing it is always allowed.
                    if (value && !IsActive)
                        return;
                    _done = value;

                    // Only a change to true on a Sub scene is reported, through the parent's
                    // SubSceneIsDone and on to OnSubSceneIsDone.
                    if (_done && SceneType == SceneType.Sub)
                        Parent.SubSceneIsDone(SceneName);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is ready.
        /// </summary>
        public bool IsReady
        {
            get
            {
                return _ready;
            }
            protected set
            {
                _ready = value;
            }
        }

        /// <summary>
        /// 主场或子场景是否正在Loading
        /// </summary>
        public bool IsPreloading
        {
            get;
            protected set;
        }

        /// <summary>
        /// 主场或子场景是否已被卸载
        /// </summary>
        public bool IsUnloaded
        {
            get;
            protected set;
        }

        /// <summary>
        /// 获取一个值表示当前场景是否处于切换状态
        /// 用来阻塞用户对切换场景按钮的重入操作
        /// </summary>
        public bool IsSubSwitching
        {
            get
            {
                // A Sub scene never reports switching. The flag only means something on the Main
                // scene that runs the switch.
                if (_type == SceneType.Sub)
                    return false;
                return _subSceneSwitching;
            }
            set
            {
                _subSceneSwitching = value;
            }
        }

        /// <summary>
        /// 获取一个值表示该场景是否处于激活状态
        /// </summary>
        public bool IsActive
        {
            get
            {
                return gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// 获取场景类型
        /// main or sub
        /// </summary>
        public SceneType SceneType
        {
            get
            {
                return _type;
            }
            protected set
            {
                _type = value;
            }
        }

        /// <summary>
        /// Gets or sets the progress.
        /// </summary>
        public float Progress
        {
            get
            {
                int cnt = 0;
                float progress = _progress;
                // A Main scene averages its own stored progress with the progress of each Sub
                // scene that is preloading or active. For example, own 1.0 plus active subs at 0.5
                // and 0.0 gives 1.5 / 3 = 0.5.
                if (SceneType == SceneType.Main)
                {
                    for (int i = 0; i < _subScenes.Count; ++i)
                    {
                        SceneBase scene = _subScenes[i];
                        // Entries that are not Sub scenes are skipped. Main scenes are already
                        // kept out of the list in Awake.
                        if (scene.SceneType != SceneType.Sub)
                            continue;
                        if (scene.IsPreloading || scene.IsActive)
                        {
                            progress += scene.Progress;
                            ++cnt;
                        }
                    }
                    // The +1 counts the Main scene's own share, so with no qualifying subs the
                    // result is just its own clamped progress.
                    return Mathf.Clamp(progress / (cnt + 1), 0f, 1f);
                }
                return progress;
            }
            set
            {
                // Values are stored clamped, so 1.4 becomes 1 and -0.2 becomes 0.
                _progress = Mathf.Clamp(value, 0f, 1f);
            }
        }

        /// <summary>
        /// Gets the parent.
        /// </summary>
        protected SceneBase Parent
        {
            get
            {
                return _sceneParent;
            }
        }
        #endregion

        #region 供SceneManager使用的方法
        public void SetActive(bool active)
        {
            // This compares against activeInHierarchy. When the state differs, Unity's SetActive
            // toggles the object and raises OnEnable or OnDisable.
            if (gameObject.activeInHierarchy != active)
            {
                gameObject.SetActive(active);
            }
            else if (active && gameObject.activeInHierarchy)
            {
                // The object is already active, so OnEnable is called directly. This resets done,
                // unloaded and progress, and re-notifies the parent, as a fresh enable would.
                OnEnable();
            }
        }

        /// <summary>
        /// 当场景切换完毕后由场景管理器调用
        /// </summary>
        public void SceneSwitched()
        {
            OnSceneSwitched();
            // A Main scene frees unused assets once its switch is complete. A Sub scene instead
            // tells its parent, which clears IsSubSwitching.
            if (_type == SceneType.Main)
            {
                AssetsManager.Instance.UnloadUnusedAssets();
            }
            else
            {
                Parent.SubSceneSwitched(SceneName);
            }
        }
        #endregion

        #region 供子类调用的方法

        /// <summary>
        /// 添加一个子场景
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T AddNewSubScene<T>() where T : SceneBase
        {
            // At most one Sub scene per concrete type is created here. An existing one of type T
            // is returned unchanged.
            T scene = GetSubScene<T>();
            if (scene != null)
                return scene;

            GameObject subsceneObj = new GameObject("new scene");
            subsceneObj.transform.parent = this.transform;

            // Adding the component runs its Awake, which takes the Sub branch because the
            // serialized type defaults to Sub. The name set in its OnSceneAwake is then available
            // for the GameObject name below.
            T newScene = subsceneObj.GetAddComponent<T>();
            newScene.SceneType = SceneType.Sub;
            subsceneObj.name = string.Format("SubScene{0}", newScene.SceneName);
            // The new Sub scene shares the Main scene's layer.
            newScene.gameObject.layer = this.gameObject.layer;

            _subScenes.Add(newScene as SceneBase);
            // The list was just appended to, so this is the last index, Count - 1.
            int sceneIdx = _subScenes.IndexOf(newScene);
            // The indexer overwrites any existing entry, so a duplicate name now points to the new
            // scene. Start, by contrast, keeps the first one.
            _name2SubSceneIdx[newScene.SceneName] = sceneIdx;
            _type2SubSceneIdx[newScene.GetType()] = sceneIdx;
            return newScene;
        }

        /// <summary>
        /// 通过场景名称获取附属场景
        /// </summary>
        public SceneBase GetSubScene(string sceneName)
        {
            if (_type != SceneType.Main)
                return null;
            // The maps exist only on a Main scene after Awake and are filled in Start, so lookups
            // by name made before Start return null.
            if (_name2SubSceneIdx == null || !_name2SubSceneIdx.ContainsKey(sceneName))
                return null;
            int sceneIdx = _name2SubSceneIdx[sceneName];
            return GetSubScene(sceneIdx);
        }

        /// <summary>
        /// 用场景类型获取附属场景
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public T GetSubScene<T>() where T : SceneBase
        {
            if (_type != SceneType.Main)
                return null;
            var t = typeof(T);
            if (_type2SubSceneIdx == null || !_type2SubSceneIdx.ContainsKey(t))
                return null;
            int sceneIdx = _type2SubSceneIdx[t];
            return GetSubScene(sceneIdx) as T;
        }

        /// <summary>
        /// 通过ID获取附属场景
        /// </summary>
        public SceneBase GetSubScene(int idx)
        {
            if (_type != SceneType.Main)
                return null;
            // An index at or past the end gives null rather than an exception.
            if (_subScenes.Count > idx)
            {
                return _subScenes[idx];
            }
            return null;
        }

        /// <summary>
        /// Preloads the scene.
        /// </summary>
        public void Preload()
        {
            // IsPreloading makes this scene count toward its Main scene's Progress even while it
            // is inactive.
            IsPreloading = true;
            OnScenePreload();
        }

        /// <summary>
        /// Unload the scene.
        /// </summary>
        public void Unload()
        {
            OnSceneUnload();
            IsUnloaded = true;
        }

        /// <summary>
        /// 当子场景相关的ui界面被打开
        /// 事件被调用
        /// </summary>
        public void SubSceneEnabled(string subSceneName)
        {
            if (SceneType != SceneType.Main)
                return;
            OnSubSceneEnabled(subSceneName);
        }

        /// <summary>
        /// 当子场景相关的ui界面被关闭
        /// 事件被调用
        /// </summary>
        public void SubSceneDisabled(string subSceneName)
        {
            if (SceneType != SceneType.Main)
                return;
            var disableScene = GetSubScene(subSceneName);
            // Clearing curSubScene here keeps ChangeCurSubScene from deactivating a scene that is
            // already closed. OnDisable of a Sub scene reaches this for every disable, not just
            // CloseSubScene.
            if (curSubScene == disableScene)
                curSubScene = null;
            OnSubSceneDisabled(subSceneName);
        }

        /// <summary>
        /// 当一个子场景加载完毕
        /// 事件被调用
        /// </summary>
        public void SubSceneSwitched(string subSceneName)
        {
            if (SceneType != SceneType.Main)
                return;
            // This is the end of a switch started by SwitchSubScene, and it reopens the switch for
            // reuse.
            IsSubSwitching = false;
            OnSubSceneSwitched(subSceneName);
        }

        /// <summary>
        /// 当一个子场景所有初始化工作完成
        /// 事件被调用
        /// </summary>
        public void SubSceneIsDone(string subSceneName)
        {
            if (SceneType != SceneType.Main)
                return;
            OnSubSceneIsDone(subSceneName);
        }

        /// <summary>
        /// 从上一个场景获得的外部加载参数
        /// 用于透传场景跳转的信息
        /// </summary>
        public void SetArgsFromLastScene(object[] args)
        {
            // Arguments are only accepted on a Main scene and are silently dropped on a Sub scene.
            if (SceneType != SceneType.Main)
                return;

            OnSceneTakeArgsFromLastScene(args);
        }
        #endregion

        #region 保留事件
        /// <summary>
        /// 当Main Scene进行场景切换，需要预先加载时触发
        /// </summary>
        protected virtual void OnScenePreload()
        {
        }

        /// <summary>
        /// 当场景切换计入尾声时触发
        /// </summary>
        protected virtual void OnSceneUnload()
        {
        }

        /// <summary>
        /// 当场景切换后触发
        /// </summary>
        protected virtual void OnSceneSwitched()
        {
        }

        /// <summary>
        /// 接受上一个场景传递过来的参数
        /// </summary>
        protected virtual void OnSceneTakeArgsFromLastScene(object[] args)
        {
        }

        /// <summary>
        /// 当Sub Scene被打开时
        /// </summary>
        protected virtual void OnSubSceneEnabled(string subSceneName)
        {
        }

        /// <summary>
        /// 当Sub Scene被关闭时
        /// </summary>
        protected virtual void OnSubSceneDisabled(string subSceneName)
        {
        }

        /// <summary>
        /// 当Sub Scene完成加载时
        /// </summary>
        protected virtual void OnSubSceneIsDone(string subSceneName)
        {
        }

        /// <summary>
        /// 切换Sub Scene时
        /// </summary>
        protected virtual void OnSubSceneSwitched(string subSceneName)
        {
        }

        /// <summary>
        /// 用于在Awake之前添加的逻辑
        /// </summary>
        protected virtual void OnPreAwakeDo()
        {
        }

        /// <summary>
        /// Sub Scene的awake事件
        /// 场景加载时用于初始化
        /// </summary>
        protected abstract void OnSceneAwake();

        /// <summary>
        /// Sub Scene的start事件
        /// 场景加载时用于初始化
        /// </summary>
        protected abstract void OnSceneStart();

        /// <summary>
        /// Sub Scene的update事件
        /// 场景运行时每次为调用
        /// </summary>
        protected abstract void OnSceneUpdate();

        /// <summary>
        /// 当场景被打开时被调用
        /// </summary>
        protected abstract void OnSceneEnabled();

        /// <summary>
        /// 当场景被关闭时被调用
        /// </summary>
        protected abstract void OnSceneDisabled();

        /// <summary>
        /// 当场景被销毁时被调用
        /// </summary>
        protected abstract void OnSceneDestroy();

        #endregion

        #region 私有实现
        /// <summary>
        /// 转场动画
        /// </summary>
        protected virtual IEnumerator DoSwitchSubScene(string subSceneName, ILoadingBehavior loadingBehavior)
        {
            // The global collider is enabled for the whole transition and disabled again just
            // before SceneSwitched.
            SceneGlobal.Instance.SetColliderEnable(true);

            loadingBehavior.DoFlyIn();
            // Waits frame by frame until the panel has flown in, so the old Sub scene stays
            // visible until it is covered.
            while (loadingBehavior.WaitFlyedIn())
            {
                yield return null;
            }

            // The swap happens behind the panel: the old current scene is deactivated, and the new
            // one is activated, which resets its progress to 0 through OnEnable.
            SceneBase subScene = GetSubScene(subSceneName);
            ChangeCurSubScene(subSceneName);
            subScene.SetActive(true);

            while (!loadingBehavior.RunDone())
            {
                // While SceneManager is loading, this coroutine does not feed the bar from the Sub
                // scene. The Sub scene's progress is only shown otherwise.
                if (!SceneManager.Instance.isLoading)
                {
                    loadingBehavior.UpdateProgressBar(subScene.Progress);
                }
                yield return null;
            }

            loadingBehavior.DoFlyOut();
            while (loadingBehavior.WaitFlyedOut())
            {
                yield return null;
            }

            // Only a loading behaviour that is also a PanelBase is hidden here. Other
            // implementations are left as they are after fly-out.
            PanelBase panel = loadingBehavior as PanelBase;
            if (panel != null && panel.IsActive)
            {
                panel.SetActive(false);
            }
            SceneGlobal.Instance.SetColliderEnable(false);
            // Runs OnSceneSwitched on the Sub scene and, through it, SubSceneSwitched on this Main
            // scene, which clears IsSubSwitching.
            subScene.SceneSwitched();
        }

        /// <summary>
        /// 通过场景名称切换场景
        /// </summary>
        protected void SwitchSubScene(string subSceneName, bool showLoading)
        {
            if (_type != SceneType.Main)
            {
                Log.Warn("This scene({0}) type is not main.", subSceneName);
                return;
            }

            SceneBase subScene = GetSubScene(subSceneName);
            // The switching flag is raised here and cleared through SubSceneSwitched once the Sub
            // scene calls SceneSwitched.
            IsSubSwitching = true;

            if (subScene == null)
            {
                Log.Warn("This main scene({0}) doesn't has sub scene({1}).", SceneName, subSceneName);
                return;
            }

            if (showLoading)
            {
                // ShowTransitionsPanel supplies the loading behaviour. If it returns null,
                // SwitchSubSceneAndShowLoading falls back to the immediate path.
                this.SwitchSubSceneAndShowLoading(subSceneName, SceneGlobal.Instance.ShowTransitionsPanel());
            }
            else
            {
                // Immediate path: the old current scene is hidden, the new one is shown, and the
                // switch is reported complete in the same call.
                ChangeCurSubScene(subSceneName);
                subScene.SetActive(true);
                subScene.SceneSwitched();
            }
        }

        /// <summary>
        /// 实现带有gui特效的场景切换动作
        /// </summary>
        protected void SwitchSubSceneAndShowLoading(string subSceneName, ILoadingBehavior loadingBehavior, bool gloablEffect = true)
        {
            if (loadingBehavior == null)
            {
                // With no loading behaviour, this reuses SwitchSubScene without loading, which
                // raises and then clears the switching flag at once.
                SwitchSubScene(subSceneName, false);
                return;
            }
            else if (gloablEffect && SceneManager.Instance.isLoading && SceneManager.Instance.CurLoadingPanel != null)
            {
                loadingBehavior = SceneManager.Instance.CurLoadingPanel;
            }
            // The coroutine runs on this Main scene's MonoBehaviour, so deactivating the Main
            // scene stops it partway through.
            StartCoroutine(this.DoSwitchSubScene(subSceneName, loadingBehavior));
        }

        /// <summary>
        /// 关闭Sub Scene
        /// </summary>
        protected void CloseSubScene(string subSceneName)
        {
            var subScene = GetSubScene(subSceneName);
            if (subScene == null) { return; }

            // Inactive Sub scenes are left alone. For the current one, the reference is also
            // cleared. OnDisable clears it too, through SubSceneDisabled.
            if (subScene.IsActive)
            {
                if (curSubScene == subScene)
                {
                    curSubScene.SetActive(false);
                    curSubScene = null;
                }
                else
                {
                    subScene.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 关闭当前的Sub Scene
        /// </summary>
        protected void CloseSubScene(SceneBase subScene)
        {
            if (subScene == null)
                return;
            // Unlike the name overload, this only closes the scene when it is the current one. Any
            // other scene is left as it is.
            if (curSubScene == subScene)
            {
                curSubScene.SetActive(false);
                curSubScene = null;
            }
        }

        /// <summary>
        /// 改变当前Sub Scene,隐藏旧Sub Scene的渲染内容
        /// </summary>
        protected void ChangeCurSubScene(string subSceneName)
        {
            SceneBase subScene = GetSubScene(subSceneName);
            // Only the outgoing scene is deactivated here. Activating the incoming one is left to
            // the caller. An unknown name sets curSubScene to null.
            if (curSubScene != null && curSubScene != subScene)
            {
                curSubScene.SetActive(false);
            }
            if (curSubScene != subScene)
            {
                curSubScene = subScene;
            }
        }

        /// <summary>
        /// 销毁所有Subscene
        /// </summary>
        protected void DestroyAllSubScene()
        {
            if (_type != SceneType.Main)
            {
                return;
            }
            // The loop runs backwards because each DestroySubScene removes an entry from
            // _subScenes, which would skip items going forwards.
            for (int i = _subScenes.Count - 1; i >= 0; --i)
            {
                DestroySubScene(_subScenes[i]);
            }
        }

        /// <summary>
        /// 通过场景名称销毁Subscene
        /// </summary>
        protected void DestroySubScene(string sceneName)
        {
            if (_type != SceneType.Main)
            {
                return;
            }
            // Unknown names are ignored.
            if (!_name2SubSceneIdx.ContainsKey(sceneName))
            {
                return;
            }
            int sceneIdx = _name2SubSceneIdx[sceneName];
            SceneBase scene = GetSubScene(sceneIdx);
            DestroySubScene(scene);
        }

        /// <summary>
        /// 销毁Subscene
        /// </summary>
        protected void DestroySubScene(SceneBase scene)
        {
            if (_type != SceneType.Main)
            {
                return;
            }
            // The type map is the guard. A scene whose type is not registered is neither removed
            // nor destroyed.
            if (!_type2SubSceneIdx.ContainsKey(scene.GetType()))
            {
                return;
            }
            _name2SubSceneIdx.Remove(scene.SceneName);
            _type2SubSceneIdx.Remove(scene.GetType());
            int removedIdx = _subScenes.IndexOf(scene);
            _subScenes.Remove(scene);
            // Later entries slide down one place. For example, with [A, B, C], removing B at index
            // 1 changes C's map value from 2 to 1, so lookups stay aligned with the list.
            if (removedIdx >= 0)
            {
                ShiftIndicesAfter(_name2SubSceneIdx, removedIdx);
                ShiftIndicesAfter(_type2SubSceneIdx, removedIdx);
            }
            // The GameObject is destroyed after all bookkeeping, so its OnDisable and OnDestroy
            // run against maps that no longer list it.
            GameObject.Destroy(scene.gameObject);
        }

        /// <summary>
        /// 移除列表元素后，调整映射表中位于其后的索引
        /// </summary>
        private static void ShiftIndicesAfter<TKey>(Dictionary<TKey, int> map, int removedIdx)
        {
            // The keys are copied first because assigning through the indexer while enumerating
            // map.Keys would invalidate the enumerator.
            foreach (var key in new List<TKey>(map.Keys))
            {
                if (map[key] > removedIdx)
                {
                    map[key] = map[key] - 1;
                }
            }
        }

        #endregion

        #region Unity钩子实现
        private void Awake()
        {
            //call this to ensure GameRuntime singleton setup first.
            GameRuntime.Touch();

            // The fields are reset before OnPreAwakeDo, so the hook can set SceneType or SceneName
            // and influence the branch below.
            _progress = 0;
            _sceneName = string.Empty;
            _subScenes = new List<SceneBase>();
            _subSceneSwitching = false;

            OnPreAwakeDo();

            //如果是主scene
            if (SceneType == SceneType.Main)
            {
                // A Main scene takes its name from the loaded Unity level rather than from
                // subclass code.
                _sceneName = Application.loadedLevelName;
                SceneManager.Instance.RegisterCurScene(this);
                if (_sceneParent != null)
                {
                    // A Main scene has no parent, so any serialized parent is discarded.
                    _sceneParent = null;
                }

                // Passing true includes inactive children. This Main scene also appears in the
                // result but is filtered out by the type test.
                SceneBase[] subScenes = gameObject.GetComponentsInChildren<SceneBase>(true);
                for (int i = 0; i < subScenes.Length; ++i)
                {
                    if (subScenes[i].SceneType != SceneType.Main && !_subScenes.Contains(subScenes[i]))
                    {
                        _subScenes.Add(subScenes[i]);
                    }
                }
                // The maps are created empty here and filled in Start. By then each Sub scene's
                // Awake has had the chance to set its name.
                _name2SubSceneIdx = new Dictionary<string, int>();
                _type2SubSceneIdx = new Dictionary<Type, int>();

                OnSceneAwake();
            }
            else
            {
                // A parent wired in the inspector is kept. Otherwise the nearest Main SceneBase up
                // the hierarchy is searched for.
                if (_sceneParent == null)
                {
                    FindAndSetParent();
                }
                OnSceneAwake();
                //子scene需要名称
                if (_sceneName.Equals(string.Empty))
                {
                    // The Sub scene's name is its key in the parent's name map, so an empty name
                    // cannot be looked up reliably.
                    Log.Error("This sub scene need name.");
                }
                //需要子场景默认处于关闭状态
                SetActive(false);
            }
        }

        private void OnDestroy()
        {
            // During shutdown neither the maps are cleared nor OnSceneDestroy called.
            if (!GameRuntime.IsShuttingDown)
            {
                if (_name2SubSceneIdx != null)
                {
                    _name2SubSceneIdx.Clear();
                }
                if (_type2SubSceneIdx != null)
                {
                    _type2SubSceneIdx.Clear();
                }
                OnSceneDestroy();
            }
        }

        private void Start()
        {
            // For a Sub scene the list is empty, so the null maps are never touched. On a
            // duplicate name or type, the first index wins.
            for (int i = 0; i < _subScenes.Count; ++i)
            {
                var subScene = _subScenes[i];
                if (!_name2SubSceneIdx.ContainsKey(subScene.SceneName))
                {
                    _name2SubSceneIdx.Add(subScene.SceneName, i);
                }
                if (!_type2SubSceneIdx.ContainsKey(subScene.GetType()))
                {
                    _type2SubSceneIdx.Add(subScene.GetType(), i);
                }
            }

            OnSceneStart();

            // IsReady is set only after OnSceneStart, and it lets IsDone report true for an
            // inactive scene.
            IsReady = true;
        }

        private void Update()
        {
            OnSceneUpdate();
        }

        private void OnEnable()
        {
            // Each enable starts a fresh load cycle: not done, not unloaded, progress 0.
            IsDone = false;
            IsUnloaded = false;
            Progress = 0;
            // The parent is notified before this scene's own OnSceneEnabled hook runs.
            if (this.SceneType == SceneType.Sub)
                Parent.SubSceneEnabled(SceneName);
            OnSceneEnabled();
        }

        private void OnDisable()
        {
            // The parent is notified even during shutdown. Only this scene's own hook is skipped
            // then.
            if (this.SceneType == SceneType.Sub)
                Parent.SubSceneDisabled(SceneName);
            if (!GameRuntime.IsShuttingDown)
            {
                OnSceneDisabled();
            }
        }
        #endregion

        #region 内部使用

        /// <summary>
        /// 寻找场景的父场景
        /// </summary>
        private void FindAndSetParent()
        {
            // A SceneBase on the same GameObject is checked first and used only if it is a Main
            // scene.
            SceneBase parentScene = this.GetComponent<SceneBase>();
            if(parentScene == null || parentScene.SceneType != SceneType.Main) {
                Transform parentTransform = transform.parent;
                parentScene = null;
                // The walk goes up the ancestors and takes the first SceneBase that is Main,
                // skipping any Sub scenes in between.
                while(parentTransform != null && parentScene == null)
                {
                    parentScene = parentTransform.gameObject.GetComponent<SceneBase>();
                    if (parentScene != null && parentScene.SceneType != SceneType.Main)
                    {
                        parentScene = null;
                    }
                    parentTransform = parentTransform.parent;
                }
            }

            // If no Main scene is found, _sceneParent stays null.
            if (parentScene == null || parentScene.SceneType != SceneType.Main)
                return;

            _sceneParent = parentScene;
        }
        #endregion
    }
}
