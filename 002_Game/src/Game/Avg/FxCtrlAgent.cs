/*
 * Pools visual effects under one parent transform. AddFx registers each effect name once, with an
 * optional sound found under the parent's audio child. Build then loads one hidden template per
 * name asynchronously and sets IsBuilded once every load has called back. AttachToPos and
 * AttachToTransform take an instance from the reserve or clone the template, place it and queue
 * its sound. SetActive(true) shows every placed instance and plays the queued sounds, while
 * SetActive(false) hides them back into the reserve and empties the queues. Dispose destroys the
 * templates and the reserved instances.
 */
using UnityEngine;
using System;

namespace Game.Avg
{
    using TitanUtil;
    using System.Collections.Generic;
    using Game.Core.Common;
    using Game.Core.Fx;

    public class FxCtrlAgent : IDisposable
    {
        private Transform _parent;
        /// <summary>
        /// Used as a set of registered names; its count is the number of templates Build waits for.
        /// </summary>
        private Dictionary<string, bool> _fxNames;
        /// <summary>
        /// Template per name, filled by build callbacks; a failed load is stored as null.
        /// </summary>
        private Dictionary<string, FxCtrl> _fxCtrls;
        private Dictionary<string, UJUIPlaysound> _fxAudios;
        /// <summary>
        /// Instances placed since the last SetActive(false).
        /// </summary>
        private List<FxCtrl> _serve; 
        private List<UJUIPlaysound> _serveAudio;
        /// <summary>
        /// Hidden instances per effect name, reused first-in first-out before any new clone is
        /// made.
        /// </summary>
        private Dictionary<string, List<FxCtrl>> _reserve;

        /// <summary>
        /// Becomes true once and is never cleared in this class.
        /// </summary>
        public bool IsBuilded { get; private set; }
        public bool HasAttached { get { return _serve.Count > 0; } }

        public FxCtrlAgent(Transform parent)
        {
            _parent = parent;
            _fxNames = new Dictionary<string, bool>();
            _fxCtrls = new Dictionary<string, FxCtrl>();
            _fxAudios = new Dictionary<string, UJUIPlaysound>();
            _serve = new List<FxCtrl>();
            _serveAudio = new List<UJUIPlaysound>();
            _reserve = new Dictionary<string, List<FxCtrl>>();
        }

        #region IDispose
        public void Dispose()
        {
            Clear();
        }
        #endregion

        private void Clear()
        {
            _fxNames.Clear();
            _fxNames = null;
            _parent = null;

            // Templates are destroyed first. SetActive(false) then moves placed instances into the
            // reserve, so the loop below destroys them as well.
            foreach (string key in _fxCtrls.Keys)
            {
                if (_fxCtrls[key] != null)
                    _fxCtrls[key].Destroy();
            }

            _fxCtrls.Clear();

            SetActive(false);

            foreach (string key in _reserve.Keys)
            {
                for (int i = 0; i < _reserve[key].Count; ++i)
                {
                    if (_reserve[key][i].IsDestroying == false && _reserve[key][i].IsDestroyed == false)
                    {
                        // With _parent already null, ResetFxCtrl moves each instance to the scene
                        // root and hides it before Destroy.
                        ResetFxCtrl(_reserve[key][i]);
                        _reserve[key][i].Destroy();
                    }
                }
            }

            _reserve.Clear();
        }

        public void Build()
        {
            // With nothing registered there is nothing to load, so the agent counts as built at
            // once.
            if (_fxNames == null || _fxNames.Count == 0)
            {
                IsBuilded = true;
                return;
            }

            FxBuilder builder = null;
            List<string> keys = new List<string>(_fxNames.Keys);

            for (int i = 0; i < keys.Count; ++i)
            {
                builder = new FxBuilder(keys[i]);
                // Templates load hidden and are only cloned from, never shown.
                builder.SetBuilderOption(FxBuilderOption.Hiding);
                // The name is passed as the callback argument so CbBuilded knows which entry it
                // filled.
                builder.Build(CbBuilded, keys[i]);
            }
        }

        private void CbBuilded(FxCtrl fxCtrl, FxException fxException, params object[] args)
        {
            string key = args[0].ToString();

            if (fxCtrl == null)
            {
                if (fxException != null)
                    TitanUtil.Log.Error(fxException.ToString());
            }
            else
            {
                ResetFxCtrl(fxCtrl);
            }

            // Failures are stored too, so the count still reaches the number of names and
            // IsBuilded is set; for example, three names with one failed load still complete.
            _fxCtrls.Add(key, fxCtrl);

            if (_fxCtrls.Count == _fxNames.Count)
                IsBuilded = true;
        }

        private void ResetFxCtrl(FxCtrl fxCtrl)
        {
            if (fxCtrl == null)
                return;

            fxCtrl.transform.parent = _parent;
            fxCtrl.transform.localPosition = Vector3.zero;
            fxCtrl.transform.localScale = Vector3.one;

            fxCtrl.gameObject.SetActive(false);
        }

        private void AddReserve(FxCtrl fxCtrl)
        {
            if (fxCtrl == null)
                return;

            ResetFxCtrl(fxCtrl);

            string key = fxCtrl.FxName;

            if (!_reserve.ContainsKey(key))
                _reserve.Add(key, new List<FxCtrl>());

            _reserve[key].Add(fxCtrl);
        }

        private FxCtrl GetServe(string fxName)
        {
            if (string.IsNullOrEmpty(fxName))
                return null;

            FxCtrl fxCtrl = null;
            // Reuse takes from the front of the reserve list.
            if (_reserve.ContainsKey(fxName) && _reserve[fxName].Count > 0)
            {
                fxCtrl = _reserve[fxName][0];
                _reserve[fxName].RemoveAt(0);
            }

            // When no reserved instance exists, the template for the name is cloned.
            if (fxCtrl == null)
                fxCtrl = CtrlBase.Clone(_fxCtrls[fxName]) as FxCtrl;

            if (fxCtrl != null)
            {
                ResetFxCtrl(fxCtrl);
                _serve.Add(fxCtrl);
            }

            return fxCtrl;
        }

        public void AddFx(string fxName, string audioName)
        {
            // A name that is already registered is ignored, along with its audio name.
            if (_fxNames.ContainsKey(fxName))
                return;

            _fxNames.Add(fxName, true);

            if (!string.IsNullOrEmpty(audioName))
            {
                // The sound is looked up by name under the parent's audio child; if it is not
                // found, the effect has no sound.
                Transform audioTran = _parent.Find(string.Format("audio/{0}", audioName));
                UJUIPlaysound audio = audioTran != null ? audioTran.GetComponent<UJUIPlaysound>() : null;

                if (audio != null)
                    _fxAudios.Add(fxName, audio);
            }
        }

        public void AttachToPos(string fxName, Vector3 pos)
        {
            FxCtrl fxCtrl = GetServe(fxName);

            if (fxCtrl == null)
                return;

            // The sound is queued once per attach, so attaching the same name twice calls Play
            // twice on the next SetActive(true).
            if (_fxAudios.ContainsKey(fxName))
                _serveAudio.Add(_fxAudios[fxName]);

            // ResetFxCtrl has already put the instance, hidden, at the parent's origin; this moves
            // it to pos in the parent's local space.
            fxCtrl.transform.localPosition = pos;
        }

        public void AttachToTransform(string fxName, Transform tf)
        {
            if (tf == null)
                return;

            // Copies tf's localPosition, which is relative to tf's own parent, and uses it as a
            // position under the agent's parent.
            AttachToPos(fxName, tf.localPosition);
        }

        public void SetActive(bool active)
        {
            if (!HasAttached)
                return;

            for (int i = 0; i < _serve.Count; ++i)
            {
                FxCtrl fxCtrl = _serve[i];
                if (fxCtrl == null)
                    continue;

                if (active)
                    fxCtrl.gameObject.SetActive(true);
                else
                    AddReserve(fxCtrl);
            }

            for (int i = 0; i < _serveAudio.Count; ++i)
            {
                UJUIPlaysound audio = _serveAudio[i];
                if (audio == null)
                    continue;

                // Sounds play only on activation; deactivation just drops them from the queue.
                if (active)
                    audio.Play();
            }

            if (!active)
            {
                _serve.Clear();
                _serveAudio.Clear();
            }
        }
    }
}
