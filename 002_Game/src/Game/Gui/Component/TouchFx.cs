/*
 * Spawns a particle effect where the screen is touched, and again while a held touch moves, capped
 * at a fixed number of live copies. Awake finds the template, which is the first child with a
 * particle system, and the camera tagged SystemCam. Update reads touch 0 and calls GenerateFx.
 * Each spawned copy schedules one RemoveHitFx after its particle duration, and that call destroys
 * the oldest copy.
 */
using Game.Core.Common;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Gui.Component
{
	public class TouchFx : MonoBehaviour {
        /// <summary>
        /// At most this many copies are alive at once. Touches beyond the cap spawn nothing until a
        /// copy is removed.
        /// </summary>
        private const int MaxGameObjectNum = 10;

        private GameObject _hitFx;

        private Camera _cam;

        private List<GameObject> _cloenHitFxList;

        private Vector3 _lastPos;
        private float _deltaTime;   //用来触发上一次touch down位置的持续刷新

	    void Awake () 
        {
            _cloenHitFxList = new List<GameObject>();

            _lastPos = Vector3.zero;

            // FindWithTag returns null when no object has this tag, and in that case this line
            // throws before _hitFx is searched for.
            GameObject sysCam = GameObject.FindWithTag("SystemCam");
            _cam = sysCam.GetComponent<Camera>();

            _deltaTime = 0.0f;

            // Only the first child with a particle system becomes the template. If none is found,
            // _hitFx stays null and GenerateFx does nothing.
            for (int i = 0; i < transform.childCount; ++i)
            {
                GameObject childObj = transform.GetChild(i).gameObject;
                if (childObj.particleSystem != null)
                {
                    _hitFx = childObj;
                    break;
                }
            }
	    }

	    void Start () 
        {
	
	    }

	    void Update () 
        {
            if (GameInputHelper.IsTouchDown(0))
            {
                Vector3 pos = GameInputHelper.GetScreenPosition(0);

                GenerateFx(pos);

                _deltaTime = 0;
                _lastPos = pos;
            }
            else if (GameInputHelper.IsKeepingTouch(0))
            {
                Vector3 pos = GameInputHelper.GetScreenPosition(0);

                //0.3秒刷新一次touch down生成特效位置
                if (_deltaTime >= 0.3f)
                {
                    // If the touch hasn't moved, the timer is neither reset nor advanced, so the
                    // first movement after 0.3 s spawns at once.
                    if (_lastPos != pos)
                    {
                        _lastPos = pos;

                        GenerateFx(_lastPos);

                        _deltaTime = 0;
                    }
                }
                else
                {
                    // Unscaled time keeps this working while Time.timeScale is 0.
                    _deltaTime += Time.unscaledDeltaTime;
                }
            }
	    }

        private void GenerateFx(Vector3 pos)
        {
            // The count includes copies whose particles are still playing, because they leave the
            // list only when their scheduled removal runs.
            if (_cloenHitFxList.Count >= MaxGameObjectNum)
            {
                return;
            }

            if (_hitFx != null && _cam != null)
            {
                GameObject go = UnityEngine.Object.Instantiate(_hitFx) as GameObject;

                go.particleSystem.Stop();

                go.layer = this.gameObject.layer;

                go.transform.parent = this.transform;
                go.transform.localScale = Vector3.one;
                go.transform.localEulerAngles = Vector3.zero;


                // ScreenToWorldPoint uses the z of pos as the distance from the camera.
                go.transform.position = _cam.ScreenToWorldPoint(pos);
              
                go.SetActive(true);

                go.particleSystem.Play();

                _cloenHitFxList.Add(go);

                // Each copy copies the template's particle system, so all copies share one
                // duration and expire in the order they were spawned. This is what lets
                // RemoveHitFx always take index 0.
                this.Invoke("RemoveHitFx", go.particleSystem.duration);
            }
        }

        private void RemoveHitFx()
        {
            // The oldest copy is taken, which matches the FIFO order of the scheduled calls.
            GameObject go = _cloenHitFxList[0];

            _cloenHitFxList.Remove(go);

            UnityEngine.Component.Destroy(go); 
        }
	}
}
