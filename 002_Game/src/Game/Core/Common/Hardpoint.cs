/*
 * Serializable attachment point that pairs a Transform with a calibration angle vector. The
 * private fields carry SerializeField so Unity stores them, and the one-argument constructor uses
 * a zero vector.
 */
using UnityEngine;
using System;

namespace Game.Core.Common
{
	[Serializable]
    public sealed class Hardpoint
	{
		[SerializeField]
        private Transform _hp;                  // 挂点，挂点名字必须和模板名字一样

        [SerializeField]
        private Vector3 _angleToCalibrate;      // 挂点方向

        public Hardpoint(Transform transform)
        {
			this._hp = transform;
			this._angleToCalibrate = Vector3.zero;
		}

		public Hardpoint(Transform transform, Vector3 angleToCalibrate)
        {
			this._hp = transform;
			this._angleToCalibrate = angleToCalibrate;
		}

        public Transform Hp { get { return this._hp; } set { this._hp = value; } }
        public Vector3 AngleToCalibrate            { get { return this._angleToCalibrate;   } set { this._angleToCalibrate   = value; } }
	}
}
