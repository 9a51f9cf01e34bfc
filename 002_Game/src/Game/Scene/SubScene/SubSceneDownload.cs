/*
 * Works out which asset bundles need fetching at game start, queues a download for each, and
 * drives the transition panel's progress bar and hint text until they finish.
 * DownLoadAllAssetBundle sorts the addresses by category priority, drops those whose saved version
 * matches the current bundle version, files the rest into per-category lists and requests each one
 * with CbCountFileDownload as its callback. That callback records the version, counts the file,
 * removes it from its list and picks the hint message from the first non-empty list in priority
 * order. Once the scene is switched in, CheckPercentAdnDownloadTimer polls per-file progress each
 * frame to smooth the bar. The version record is written back to ClientPrefs only when every
 * counted file has reported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Common;
using Game.Core.Asset;
using Game.Core.Common;
using Game.Core.Form;
using Game.Core.Gui.Panel;
using Game.Core.Scene;
using Game.Form.Table;
using Game.Gui.Panel;
using UnityEngine;
using Newtonsoft.Json;

namespace Game.Scene.SubScene
{
    /// <summary>
    /// 開遊戲的時候，SubSceneDownload負責下載所有需要更新的AssetBundle
    /// </summary>
    public class SubSceneDownload : SceneBase
    {
        /// <summary>
        /// Address substrings that pick a bundle's category. Matching is plain Contains, so an
        /// address holding several keywords falls into whichever category is tested first; for
        /// example, fx is tested before scene.
        /// </summary>
        private const string AvgKeyWord = "avg";
        private const string BatKeyWord = "bat";
        private const string SdxKeyWord = "sdx";
        private const string FxKeyWord = "fx";
        private const string ItemKeyWord = "item";

        private const string SceneKeyWord = "scene";
        private const string BgmKeyWord = "bgm";
        private const string VoiceKeyWord = "voice";
        private const string DesignKeyWord = "design";
        private const string SingleAtlasKeyWord = "single_atlases";
        private const string DataKeyWord = "data";

        /// <summary>
        /// Hint message shown under the bar. The coroutine looks it up in SysMsgDesignTable each
        /// frame, and it moves through the categories as their lists empty.
        /// </summary>
        private SysMsgID _curSysMsgID = SysMsgID.DownloadHolder;

        public int DownloadCount;//已经下载的文件数量，外部只读
        /// <summary>
        /// AllFilesCount starts as the full address count and is decremented for each up-to-date
        /// bundle, so it ends as the number of requests actually sent.
        /// </summary>
        public int AllFilesCount;//所有文件数量，外部只读。如果这个数量为0表示连所有文件资源都还没开始下载，继续等待。

        private float _startTimer;
        /// <summary>
        /// Share of finished files, DownloadCount / AllFilesCount, from 0 to 1. The coroutine can
        /// also force it to 1 when the agent reports no download in progress.
        /// </summary>
        private float _percent = 0f;
        /// <summary>
        /// Handle of the running progress coroutine. It is kept so the coroutine starts only once
        /// per switch and can be stopped when the scene is disabled.
        /// </summary>
        private IEnumerator _coroutine;

        /// <summary>
        /// Addresses still pending, one list per category. An address is added when its request is
        /// sent and removed in the callback, and the first non-empty list in priority order chooses
        /// the hint message.
        /// </summary>
        private List<string> _modelLoadingList;
        private List<string> _designLoadingList;
        private List<string> _fxLoadingList;
        private List<string> _sceneLoadingList;
        private List<string> _bgmLoadingList;
        private List<string> _voiceLoadingList;
        private List<string> _atlasLoadingList;
        private List<string> _dataLoadingList;
        private List<string> _otherLoadingList;
        //已经下载过的文件
        private Dictionary<string, int> _downlaodDic;

        /// <summary>
        /// False while AllFilesCount is 0, which also covers the case where every bundle was
        /// already up to date; otherwise true until _percent reaches 1.
        /// </summary>
        public bool IsDownloading
        {
            get
            {
                if (AllFilesCount == 0)
                    return false;

                return _percent < 1f;
            }
        }

        public void DownLoadAllAssetBundle()
        {
            _startTimer = Time.realtimeSinceStartup;
            var addressList = SingletonBase<AssetsAgent>.Instance.GetAllDownloadObjectAddress();
            AllFilesCount = addressList.Count;

            // Orders requests by AddressPriority, lowest first, so model bundles are requested
            // before scene, fx and the rest. List.Sort is not stable, so addresses of equal
            // priority keep no set order.
            addressList.Sort((x, y) => { return CompareAddress(x, y); });

            var msgID = SysMsgID.DownloadHolder;
            // The saved record is a JSON object mapping each address to the bundle version last
            // downloaded. With nothing saved, every address is treated as new.
            var jsonString = ClientPrefs.DownLoadData;
            if (jsonString != null && !jsonString.Equals(string.Empty))
            {
                _downlaodDic = JsonConvert.DeserializeObject<Dictionary<string, int>>(jsonString);
            }
            else
            {
                _downlaodDic = new Dictionary<string, int>();
            }

            for (var i = 0; i < addressList.Count; ++i)
            {
                var address = addressList[i];
                AssetBundleInfo abInfo = SingletonBase<AssetsAgent>.Instance.GetAssetBundleInfo(address);

                // A bundle is skipped only when its saved version equals the current one; a
                // changed version, or an address never recorded, is downloaded again. Example: 20
                // addresses with 15 matching versions leave AllFilesCount at 5.
                if (_downlaodDic.ContainsKey(address))
                {
                    var oldVersion = _downlaodDic[address];
                    if (oldVersion == abInfo.Version)
                    {
                        AllFilesCount--;
                        continue;
                    }
                }

                // Same tests in the same order as AddressPriority, so the list a bundle joins
                // matches its sort position.
                if (address.Contains(AvgKeyWord) ||
                    address.Contains(BatKeyWord) ||
                    address.Contains(SdxKeyWord) ||
                    address.Contains(ItemKeyWord))
                {
                    _modelLoadingList.Add(address);
                }
                else if (address.Contains(FxKeyWord))
                {
                    _fxLoadingList.Add(address);
                }
                else if (address.Contains(SceneKeyWord))
                {
                    _sceneLoadingList.Add(address);
                }
                else if (address.Contains(BgmKeyWord))
                {
                    _bgmLoadingList.Add(address);
                }
                else if (address.Contains(DesignKeyWord))
                {
                    _designLoadingList.Add(address);
                }
                else if (address.Contains(SingleAtlasKeyWord))
                {
                    _atlasLoadingList.Add(address);
                }
                else if (address.Contains(DataKeyWord))
                {
                    _dataLoadingList.Add(address);
                }
                else if (address.Contains(VoiceKeyWord))
                {
                    _voiceLoadingList.Add(address);
                }
                else
                {
                    _otherLoadingList.Add(address);
                }

                if (i == 0)
                {
                    _curSysMsgID = msgID;
                }

                // The address is passed back as args[0] so CbCountFileDownload can tell which
                // bundle finished.
                SingletonBase<AssetsAgent>.Instance.DownloadObjectRequest(address, CbCountFileDownload, new object[] { address });
            }
        }


        protected override void OnSceneAwake()
        {
            // Every list and the record are created here, before DownLoadAllAssetBundle can fill
            // them.
            SceneName = "download";
            _modelLoadingList = new List<string>();
            _designLoadingList = new List<string>();
            _fxLoadingList = new List<string>();
            _sceneLoadingList = new List<string>();
            _bgmLoadingList = new List<string>();
            _voiceLoadingList = new List<string>();
            _atlasLoadingList = new List<string>();
            _dataLoadingList = new List<string>();
            _otherLoadingList = new List<string>();
            _downlaodDic = new Dictionary<string, int>();
        }

        protected override void OnSceneStart()
        {

        }

        protected override void OnSceneUpdate()
        {

        }

        protected override void OnSceneEnabled()
        {
            // Progress is set full at once. _percent restarts at 0 so IsDownloading and the
            // coroutine loop begin again.
            Progress = 1f;
            _percent = 0f;
        }

        protected override void OnSceneSwitched()
        {
            // The transition panel carries the bar and hint text. An empty record, meaning no
            // bundle has been recorded as downloaded, adds the first-download notice.
            var panelTransitions = SingletonBase<SceneGlobal>.Instance.ShowTransitionsPanelWithDownlad() as PanelTransitions;
            if (_downlaodDic.Count == 0)
            {
                panelTransitions.ShowFirstTimeDownloadNoticeHint();
            }
            // The null check keeps a second switch from starting a second polling coroutine while
            // one is running.
            if (_coroutine == null)
            {
                _coroutine = CheckPercentAdnDownloadTimer();
                StartCoroutine(_coroutine);
            }
        }

        protected override void OnSceneDisabled()
        {
            // Stopping and clearing the handle lets the next OnSceneSwitched start a fresh
            // coroutine.
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
                _coroutine = null;
            }
        }

        protected override void OnSceneDestroy()
        {
        }

        #region 共用方法

        /// <summary>
        /// Returns the sort rank for an address, lower first: 1 for model keywords, 2 scene, 3 fx,
        /// 4 bgm, 5 voice, 6 design, 7 data, 8 single_atlases, 9 anything else. The tests run in a
        /// different order from the ranks, so an address containing both fx and scene ranks 3, not
        /// 2.
        /// </summary>
        private int AddressPriority(string address)
        {
            if (address.Contains(AvgKeyWord) ||
                address.Contains(BatKeyWord) ||
                address.Contains(SdxKeyWord) ||
                address.Contains(ItemKeyWord))
            {
                return 1;
            }

            if (address.Contains(FxKeyWord))
            {
                return 3;
            }
            if (address.Contains(SceneKeyWord))
            {
                return 2;
            }
            if (address.Contains(BgmKeyWord))
            {
                return 4;
            }
            if (address.Contains(DesignKeyWord))
            {
                return 6;
            }
            if (address.Contains(SingleAtlasKeyWord))
            {
                return 8;
            }
            if (address.Contains(DataKeyWord))
            {
                return 7;
            }
            if (address.Contains(VoiceKeyWord))
            {
                return 5;
            }

            return 9;
        }

        /// <summary>
        /// Comparison for List.Sort that orders by AddressPriority alone, returning 0 for any two
        /// addresses of the same rank.
        /// </summary>
        private int CompareAddress(string x, string y)
        {
            if (AddressPriority(x) > AddressPriority(y))
            {
                return 1;
            }
            if (AddressPriority(x) < AddressPriority(y))
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Called once per requested bundle. A null obj means the download failed: the version is
        /// not recorded, so the bundle is fetched again next launch, yet it still counts toward
        /// DownloadCount so the total can be reached.
        /// </summary>
        private void CbCountFileDownload(object obj, AssetException assetException, object[] args)
        {
            if (obj != null)
            {
                var address = (string)args[0];
                AssetBundleInfo abInfo = SingletonBase<AssetsAgent>.Instance.GetAssetBundleInfo(address);
                int version = abInfo.Version;
                _downlaodDic[address] = version;
            }

            ++DownloadCount;
            // The record is saved and IsDone set only when the last counted file reports. If the
            // run stops earlier, the record saved before this run stays as it was.
            if (DownloadCount == AllFilesCount)
            {
                var jsonString = JsonConvert.SerializeObject(_downlaodDic);
                ClientPrefs.DownLoadData = jsonString;
                IsDone = true;
            }

            // Example: 3 of 8 files reported gives _percent 0.375.
            _percent = DownloadCount / (float)AllFilesCount;

            if (args.Length > 0)
            {

                var address = (string)args[0];

                // Removes the address from whichever list holds it. The test order here differs
                // from the keyword order, but each address was added to only one list.
                if (_modelLoadingList.Contains(address))
                {
                    _modelLoadingList.Remove(address);
                }
                else if (_sceneLoadingList.Contains(address))
                {
                    _sceneLoadingList.Remove(address);
                }
                else if (_fxLoadingList.Contains(address))
                {
                    _fxLoadingList.Remove(address);
                }
                else if (_bgmLoadingList.Contains(address))
                {
                    _bgmLoadingList.Remove(address);
                }
                else if (_voiceLoadingList.Contains(address))
                {
                    _voiceLoadingList.Remove(address);
                }
                else if (_designLoadingList.Contains(address))
                {
                    _designLoadingList.Remove(address);
                }
                else if (_dataLoadingList.Contains(address))
                {
                    _dataLoadingList.Remove(address);
                }
                else if (_atlasLoadingList.Contains(address))
                {
                    _atlasLoadingList.Remove(address);
                }
                else if (_otherLoadingList.Contains(address))
                {
                    _otherLoadingList.Remove(address);
                }

                // The hint follows the first category in priority order that still has pending
                // files. When all lists are empty, the last message stays.
                if (_modelLoadingList.Count > 0)
                {
                    _curSysMsgID = SysMsgID.DownloadModel;
                }
                else if (_sceneLoadingList.Count > 0)
                {
                    _curSysMsgID = SysMsgID.DownloadScene;
                }
                else if (_fxLoadingList.Count > 0)
                {
                    _curSysMsgID = SysMsgID.DownloadFx;
                }
                else if (_bgmLoadingList.Count > 0)
                {
                    _curSysMsgID = SysMsgID.DownloadBgm;
                }
                else if (_voiceLoadingList.Count > 0)
                {
                    _curSysMsgID = SysMsgID.DownloadVoice;
                }
                else if (_designLoadingList.Count > 0)
                {
                    _curSysMsgID = SysMsgID.DownloadDesign;
                }
                else if (_dataLoadingList.Count > 0)
                {
                    _curSysMsgID = SysMsgID.DownloadScriptData;
                }
                else if (_atlasLoadingList.Count > 0)
                {
                    _curSysMsgID = SysMsgID.DownloadAtlas;
                }
                else if (_otherLoadingList.Count > 0)
                {
                    _curSysMsgID = SysMsgID.DownloadOther;
                }
            }
        }

        /// <summary>
        /// Runs each frame while _percent is below 1. It adds the partial progress of in-flight
        /// files to the finished share for the bar and refreshes the hint text.
        /// </summary>
        private IEnumerator CheckPercentAdnDownloadTimer()
        {
            var panelTransitions = SingletonBase<SceneGlobal>.Instance.PanelTransitions;
            while (_percent < 1f)
            {
                // While the panel is still flying in, one extra frame passes before the update.
                if (panelTransitions.WaitFlyedIn())
                {
                    yield return null;
                }
                var unCompleteProgerss = 0f;
                // When the agent reports no download running, the bar is taken as full and the
                // loop ends after this frame.
                if (!SingletonBase<AssetsAgent>.Instance.IsDownLoadingAbd)
                {
                    _percent = 1f;
                }
                else
                {
                    Dictionary<string, float> addressProgressDic = SingletonBase<AssetsAgent>.Instance.GetDownloadAddressProgress();
                    var allProgress = 0f;
                    foreach (var addressProgress in addressProgressDic)
                    {
                        var address = addressProgress.Key;
                        var progress = addressProgress.Value;
                        // Only addresses still in a pending list count, and only while below 1, so
                        // a finished file is not counted twice alongside DownloadCount.
                        if (_modelLoadingList.Contains(address) ||
                            _sceneLoadingList.Contains(address) ||
                            _fxLoadingList.Contains(address) ||
                            _bgmLoadingList.Contains(address) ||
                            _voiceLoadingList.Contains(address) ||
                            _designLoadingList.Contains(address) ||
                            _dataLoadingList.Contains(address) ||
                            _atlasLoadingList.Contains(address) ||
                            _otherLoadingList.Contains(address))
                        {
                            if (progress < 1f)
                            {
                                allProgress += progress;
                            }
                        }
                    }

                    // Partial progress is spread over the whole file count. Example: 10 files, 4
                    // done and one at 0.5 gives 0.4 + 0.05 = 0.45 on the bar.
                    unCompleteProgerss = allProgress / AllFilesCount;
                }
                // Panel updates happen only while this scene is active; the loop keeps polling
                // otherwise.
                if (IsActive)
                {
                    panelTransitions.UpdateProgressBar(_percent + unCompleteProgerss);
                    var table = SingletonBase<DesignTableManager>.Instance.GetDesignTable<SysMsgDesignTable>();
                    var data = table.GetDesignData((int)_curSysMsgID);
                    if (data != null)
                    {
                        panelTransitions.SetDownloadHintText(data.text);
                    }
                }

                yield return null;
            }

            // After the loop, IsDone waits for the panel's RunDone, so the bar can finish before
            // the scene reports done. If the scene is inactive, the coroutine just ends.
            if (IsActive)
            {
                while (!panelTransitions.RunDone())
                {
                    yield return null;
                }
                IsDone = true;
            }
        }

        #endregion
    }
}
