/*
 * Keeps every loaded UI panel by name, every in-flight LoadPanelRequest by name, and for each
 * Unity layer a list of active panels ordered from bottom to top. A load goes through DoLoadPanel,
 * LoadPanelRequest.Execute, the builder callback and LoadPanelRequest.Done. Done reparents the
 * panel through SetInitPositionAfterSetParent, registers it with AddPanel, applies activate or
 * switch, and removes the loading entry. AddTopPanelWhenActive and RemoveTopPanelWhenInactive
 * maintain the per-layer lists. SwitchPanel uses these lists to hide the other panels on a layer,
 * and CalculateTopPanelDepthAdjustment uses them to lift a newly active panel above the current
 * top. Awake creates the collections, Start sets _started, and OnDestroy destroys all panels and
 * nulls the collections.
 */
using System;
using System.Collections.Generic;
using Game.Core.Async;
using Game.Core.Common;
using UnityEngine;

namespace Game.Core.Gui.Panel
{
    public class PanelManager : SingletonBase<PanelManager>
    {
        /// <summary>
        /// 已加载面板的名称和面板之间的对应关系
        /// </summary>
        private Dictionary<string, PanelBase> _panels;
        /// <summary>
        /// In-flight loads by panel name. Only the first request for a name is stored, and later
        /// loads of that name join it.
        /// </summary>
        private Dictionary<string, LoadPanelRequest> _loadingPanels;

        /// <summary>
        /// Per layer, active panels in activation order, so the last entry is the topmost. An entry
        /// is moved to the end when its panel is activated again.
        /// </summary>
        private Dictionary<int, List<PanelBase>> _layerActivePanels;
        /// <summary>
        /// Names that SwitchPanel never hides. A name is dropped when its panel is deactivated
        /// through RemoveTopPanelWhenInactive.
        /// </summary>
        private List<string> _specialActivePanels;

        /// <summary>
        /// 是否已经进入启动状态，起到缓冲保护作用
        /// </summary>
        private bool _started = false;

        public PanelManager()
        {
            // not thing to do
        }

        /// <summary>
        /// 面板是否是激活状态
        /// </summary>
        public bool IsPanelActive(string panelName)
        {
            return PanelIsExist(panelName) ? _panels[panelName].IsActive : false;
        }

        public void SetPanelActive(string panelName, bool active)
        {
            // 说明:
            // 1. 目前认为在调用此函数时panel应该是已经加载完毕, 并赋值到_panels中
            if (!PanelIsExist(panelName))
            {
                TitanUtil.Log.Warn("The panel({0}) was not loaded.", panelName);
                return;
            }

            PanelBase tempPanel = _panels[panelName]; ;
            tempPanel.SetActive(active);
        }

        /// <summary>
        /// Deactivates every other active panel on the target's layer, except names in
        /// _specialActivePanels, then activates the target. A layer with no entry in
        /// _layerActivePanels has nothing to deactivate.
        /// </summary>
        public void SwitchPanel(string panelName)
        {
            if (!PanelIsExist(panelName))
            {
                TitanUtil.Log.Warn("The panel({0}) was not loaded.", panelName);
                return;
            }

            PanelBase tempPanel = GetPanel(panelName);
            int layer = tempPanel.gameObject.layer;
            // Walks from the topmost entry down; a start of -1 skips the loop when the layer has
            // no list. Example: with list [A, B, C], switching to B hides C, skips B and hides A
            // unless A is special, then activates B.
            int startIndex = _layerActivePanels.ContainsKey(layer) ? _layerActivePanels[layer].Count - 1 : -1;
            for (int i = startIndex; i >= 0; i--)
            {
                // Hiding a panel also drops its child panels on this layer, which can leave i
                // past the end.
                if (i >= _layerActivePanels[layer].Count)
                {
                    continue;
                }
                PanelBase p = _layerActivePanels[layer][i];
                // Compares GameObject names, so any panel sharing the target's name is left alone.
                if (p.name != tempPanel.name &&
                    !_specialActivePanels.Contains(p.name))
                {
                    // A panel whose layer changed since it was recorded is dropped from this list
                    // instead of being hidden. The list is walked from the end, so a removal does
                    // not shift entries that are still to be visited.
                    if (p.gameObject.layer != layer)
                    {
                        // 处理层改变之后, 面板还在原始_layerActivePanels中的问题
                        _layerActivePanels[layer].Remove(p);
                        continue;
                    }

                    p.SetActive(false);
                }
            }

            SetPanelActive(panelName, true);
        }

        /// <summary>
        /// 面板在激活的过程中保持, 当切换逻辑面板时, 不会被关闭
        /// </summary>
        public void SetDontClosePanelWhenSwitch(string panelName)
        {
            if (!PanelIsExist(panelName))
            {
                TitanUtil.Log.Warn("The panel({0}) was not loaded.", panelName);
                return;
            }

            // Duplicate names are not added, so a single RemoveTopPanelWhenInactive call clears
            // the status.
            if (!_specialActivePanels.Contains(panelName))
            {
                _specialActivePanels.Add(panelName);
            }
        }

        public void AddTopPanelWhenActive(PanelBase panel)
        {
            // Does nothing before Start has run.
            if (!_started)
            {
                return;
            }

            int layer = panel.gameObject.layer;
            if (!_layerActivePanels.ContainsKey(layer))
            {
                _layerActivePanels[layer] = new List<PanelBase>();
            }

            // Removing the panel first moves a reactivated panel to the end of the list, making it
            // the top.
            if (_layerActivePanels[layer].Contains(panel))
            {
                _layerActivePanels[layer].Remove(panel);
            }

            // Measured against the current top before this panel is appended. Example: the top
            // panel's highest UIPanel depth is 10 and this panel's depth is 5, giving 10 - 5 + 1 =
            // 6, so NGUITools.AdjustDepth shifts it by 6 to 11. A panel already at depth 11 or
            // more gets 0 and is left unchanged.
            int depthAdjustment = CalculateTopPanelDepthAdjustment(layer, panel);
            if (depthAdjustment > 0)
            {
                NGUITools.AdjustDepth(panel.gameObject, depthAdjustment);
            }

            _layerActivePanels[layer].Add(panel);
        }

        public void RemoveTopPanelWhenInactive(PanelBase panel)
        {
            if (!_started)
            {
                return;
            }

            // Deactivation clears the don't-close-on-switch mark, so it must be set again for the
            // panel's next activation.
            if (_specialActivePanels.Contains(panel.name))
            {
                _specialActivePanels.Remove(panel.name);
            }

            int layer = panel.gameObject.layer;
            if (!_layerActivePanels.ContainsKey(layer))
            {
                return;
            }
            _layerActivePanels[layer].Remove(panel);
        }

        /// <summary>
        /// 根据一个名称获取一个已加载的面板
        /// </summary>
        public T GetPanel<T>(string panelName) where T : PanelBase
        {
            // Returns null both when the name is not registered and when the registered panel is
            // not a T.
            return GetPanel(panelName) as T;
        }

        public PanelBase GetPanel(string panelName)
        {
            if (_panels.ContainsKey(panelName))
            {
                return _panels[panelName];
            }

            return null;
        }

        /// <summary>
        /// 增加一个已加载的面板的映射
        /// </summary>
        /// <param name="panelName"></param>
        /// <param name="panel"></param>
        public void AddPanel(string panelName, PanelBase panel)
        {
            // Recreated here if OnDestroy has set it to null.
            if (_panels == null)
            {
                _panels = new Dictionary<string, PanelBase>();
            }

            if (PanelIsExist(panelName))
            {
                // 简单处理对同一个panelName的不同加载请求
                // 把后面重复对相同面板的引用请求去掉
                return;
            }

            _panels[panelName] = panel;
        }

        /// <summary>
        /// 某些Panel在attach到UI treeview之后内部的game object会改变layer
        /// 此方法用于设置正确的这些内部game object正确的layer，
        /// 以确保这些game object不再位于root panel的put atsystem layers 外面
        /// </summary>
        public void SetInitPositionAfterSetParent(GameObject panelGo, GameObject parent)
        {
            // The local transform is reset so the panel sits at the parent's origin with unit
            // scale and no rotation.
            panelGo.transform.parent = parent.transform;
            panelGo.transform.localPosition = UnityEngine.Vector3.zero;
            panelGo.transform.localRotation = UnityEngine.Quaternion.identity;
            panelGo.transform.localScale = UnityEngine.Vector3.one;
            // The layer keys the active lists, so the panel is removed from its old layer's list
            // before its layer changes. It is not added to the new layer's list here.
            if (panelGo.layer != parent.layer)
            {
                if (_layerActivePanels.ContainsKey(panelGo.layer))
                {
                    PanelBase panel = panelGo.GetComponent<PanelBase>();
                    _layerActivePanels[panelGo.layer].Remove(panel);
                }

                panelGo.layer = parent.layer;
                // With true, GetComponentsInChildren includes inactive children and also the
                // panel's own transform. That transform is already updated, so it is skipped.
                Transform[] transforms = panelGo.GetComponentsInChildren<Transform>(true);
                for (int idx = 0; idx < transforms.Length; ++idx)
                {
                    if (panelGo.transform == transforms[idx])
                    {
                        continue;
                    }

                    transforms[idx].gameObject.layer = parent.layer;
                }
            }
        }

        /// <summary>
        /// 移除一个正在加载的请求
        /// </summary>
        public void RemoveLoadingPanel(string panelName)
        {
            _loadingPanels.Remove(panelName);
        }

        public LoadPanelRequest LoadPanel(string panelName, Transform parent)
        {
            // The caller waits on the returned LoadPanelRequest. DoLoadPanel decides how an
            // existing or loading panel is handled.
            return DoLoadPanel(panelName, parent, AfterPanelLoaded.dontDo);
        }

        public LoadPanelRequest LoadPanelAndSwitch(string panelName, Transform parent)
        {
            return DoLoadPanel(panelName, parent, AfterPanelLoaded.switchPanel);
        }

        public LoadPanelRequest LoadPanelAndActive(string panelName, Transform parent)
        {
            return DoLoadPanel(panelName, parent, AfterPanelLoaded.activePanel);
        }

        /// <summary>
        /// exception is null on success. On failure panelGo is null and exception describes the
        /// error. args are whatever the caller passed along with the callback.
        /// </summary>
        public delegate void PanelLoaded(string panelName, GameObject panelGo, PanelException exception, object[] args);

        public void LoadPanel(string panelName, Transform parent, PanelLoaded cb, params object[] args)
        {
            // A registered panel is reported synchronously with a null exception, and nothing is
            // loaded.
            if (PanelIsExist(panelName))
            {
                GameObject panelGo = GetPanel(panelName).gameObject;
                if (cb != null)
                {
                    cb(panelName, panelGo, null, args);
                }
                return;
            }

            DoLoadPanel(panelName, parent, cb, AfterPanelLoaded.dontDo, args);
        }

        public void LoadPanelAndSwitch(string panelName, Transform parent, PanelLoaded cb, params object[] args)
        {
            if (PanelIsExist(panelName))
            {
                GameObject panelGo = GetPanel(panelName).gameObject;
                // The panel is switched before the callback runs, so the callback sees it active.
                SwitchPanel(panelName);
                if (cb != null)
                {
                    cb(panelName, panelGo, null, args);
                }
                return;
            }

            LoadPanelRequest req = null;
            // A load already in progress for this name gets the callback appended. The after-load
            // action stays whatever that request was created with.
            if (PanelIsLoading(panelName))
            {
                req = _loadingPanels[panelName];
                req.AddLoadedPanelCb(cb, args);
                return;
            }
            DoLoadPanel(panelName, parent, cb, AfterPanelLoaded.switchPanel, args);
        }

        public void LoadPanelAndActive(string panelName, Transform parent, PanelLoaded cb, params object[] args)
        {
            if (PanelIsExist(panelName))
            {
                GameObject panelGo = GetPanel(panelName).gameObject;
                // Activates the GameObject directly, before the callback runs.
                panelGo.SetActive(true);
                if (cb != null)
                {
                    cb(panelName, panelGo.gameObject, null, args);
                }
                return;
            }

            DoLoadPanel(panelName, parent, cb, AfterPanelLoaded.activePanel, args);
        }

        /// <summary>
        /// 已经加载完毕了
        /// </summary>
        public bool PanelIsExist(string panelName)
        {
            return GetPanel(panelName) != null ? true : false;
        }

        public bool PanelIsLoading(string panelName)
        {
            // Null-checked because OnDestroy sets _loadingPanels to null.
            return _loadingPanels != null && _loadingPanels.ContainsKey(panelName);
        }

        public void RemovePanel(string panelName)
        {
            // Only unregisters the name. The GameObject is neither destroyed nor removed from the
            // layer lists.
            if (_panels.ContainsKey(panelName))
            {
                _panels[panelName] = null;
                _panels.Remove(panelName);
            }
        }

        public void RemoveAndDestroyPanel(string panelName)
        {
            PanelBase panel = GetPanel(panelName);
            RemovePanel(panelName);
            // Unity destroys the object at the end of the frame, after the name has already been
            // unregistered.
            UnityEngine.Object.Destroy(panel.gameObject);
        }

        public void ClearAndDestroyAllPanel()
        {
            // Tracking state is cleared first. Then each non-null registered panel is destroyed
            // and the map is emptied.
            if (_layerActivePanels != null)
            {
                _layerActivePanels.Clear();
            }

            if (_specialActivePanels != null)
            {
                _specialActivePanels.Clear();
            }

            if (_loadingPanels != null)
            {
                _loadingPanels.Clear();
            }

            if (_panels != null)
            {
                foreach (PanelBase panel in _panels.Values)
                {
                    if (panel != null)
                    {
                        UnityEngine.Object.Destroy(panel.gameObject);
                    }
                }
                _panels.Clear();
            }
        }

        /// <summary>
        /// recive:Panel destroyed event, set panels is null when restart game
        /// </summary>
        private void OnDestroy()
        {
            // After clearing, the collections are set to null. AddPanel and AddLoadingPanel
            // recreate theirs on next use.
            ClearAndDestroyAllPanel();
            _loadingPanels = null;
            _layerActivePanels = null;
            _specialActivePanels = null;
            _panels = null;
        }

        private void Awake()
        {
            _panels = new Dictionary<string, PanelBase>();
            _loadingPanels = new Dictionary<string, LoadPanelRequest>();

            _layerActivePanels = new Dictionary<int, List<PanelBase>>();
            _specialActivePanels = new List<string>();
        }

        private void Start()
        {
            // just for protected
            if (!_started)
            {
                // _started gates AddTopPanelWhenActive and RemoveTopPanelWhenInactive, so
                // activations before Start are not recorded in the layer lists.
                _started = true;
            }
        }

        private int CalculateTopPanelDepthAdjustment(int layer, PanelBase topPanel)
        {
            int depthAdjustment = 0;
            // A missing or empty layer list leaves nothing to rise above, so the adjustment is 0.
            if (!_layerActivePanels.ContainsKey(layer)
                || _layerActivePanels[layer].Count == 0)
            {
                return depthAdjustment;
            }

            int index = _layerActivePanels[layer].Count - 1;
            PanelBase panel = _layerActivePanels[layer][index];

            // Destroyed panels compare equal to null in Unity. Stale top entries are popped and
            // the check repeats on the next entry down, until a live panel or an empty list
            // remains.
            if (panel == null || panel.gameObject == null)
            {
                _layerActivePanels[layer].RemoveAt(index);
                return CalculateTopPanelDepthAdjustment(layer, topPanel);
            }

            // The top panel's depth is taken as the highest among its own UIPanel and all child
            // UIPanels, inactive ones included.
            UIPanel uIPanel = panel.gameObject.GetComponent<UIPanel>();
            depthAdjustment = uIPanel.depth;
            UIPanel[] panels = panel.gameObject.GetComponentsInChildren<UIPanel>(true);
            foreach (UIPanel p in panels)
            {
                if (p.depth > depthAdjustment)
                {
                    depthAdjustment = p.depth;
                }
            }

            UIPanel topUIPanel = topPanel.gameObject.GetComponent<UIPanel>();
            // The +1 puts the new panel strictly above the top. A panel already above it needs no
            // change.
            return (depthAdjustment >= topUIPanel.depth) ? depthAdjustment - topUIPanel.depth + 1 : 0;
        }

        private LoadPanelRequest DoLoadPanel(string panelName, Transform parent, AfterPanelLoaded state)
        {
            LoadPanelRequest req = null;

            // 如果面板已经加载好了，设置返回的异步操作处于完成状态
            if (PanelIsExist(panelName))
            {
                // An already loaded panel gets a new request that is completed at once. Its
                // after-load action is never set, and Done still runs its action and removal
                // steps.
                req = AsyncOpManager.Instance.CreateManagedAsyncOp<LoadPanelRequest>(30f);
                req.Done(GetPanel(panelName), parent, panelName, null);
                return req;
            }

            // 如果面板正在加载，则返回还在加载中的异步操作对象
            if (PanelIsLoading(panelName))
            {
                // The in-flight request is returned as is, so this call's after-load state is not
                // applied. For example, LoadPanelAndActive during a plain LoadPanel leaves the
                // panel inactive.
                req = _loadingPanels[panelName];
                return req;
            }

            PanelBuilder builder = new PanelBuilder(panelName);
            // 30f is the timeout handed to AsyncOpManager.
            req = AsyncOpManager.Instance.CreateManagedAsyncOp<LoadPanelRequest>(30f);
            req.AfterPanelLoadedToDoState((int)state);

            // Registered before Execute, so other loads of this name during the build join this
            // request and Done can remove the entry.
            AddLoadingPanel(panelName, req);

            req.Execute(builder, parent);
            return req;
        }

        private void DoLoadPanel(string panelName, Transform parent, PanelLoaded cb, AfterPanelLoaded state, params object[] args)
        {
            LoadPanelRequest req = null;
            if (PanelIsExist(panelName))
            {
                if (cb != null)
                {
                    cb(panelName, GetPanel(panelName).gameObject, null, args);
                }
            }
            else if (PanelIsLoading(panelName))
            {
                // A load in progress gets the callback queued on it. The state passed here is not
                // applied.
                req = _loadingPanels[panelName];
                req.AddLoadedPanelCb(cb, args);
                return;
            }

            PanelBuilder builder = new PanelBuilder(panelName);
            req = AsyncOpManager.Instance.CreateManagedAsyncOp<LoadPanelRequest>(30f);
            // The callback and after-load state are set before Execute, so they are in place
            // whenever the build calls back.
            req.AddLoadedPanelCb(cb, args);
            req.AfterPanelLoadedToDoState((int)state);

            AddLoadingPanel(panelName, req);

            req.Execute(builder, parent);
        }

        private void AddLoadingPanel(string panelName, LoadPanelRequest req)
        {
            if (_loadingPanels == null)
            {
                _loadingPanels = new Dictionary<string, LoadPanelRequest>();
            }

            // An existing entry is kept, so the first request for a name stays the one that later
            // loads join.
            if (!_loadingPanels.ContainsKey(panelName))
            {
                _loadingPanels.Add(panelName, req);
            }
        }
    }
}
