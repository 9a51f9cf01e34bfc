/*
 * Holds general settings as a Unity asset: a target frame rate, a maximum available disk space
 * value and a public bundleVersion string, each read and written directly with no checks.
 */
using UnityEngine;

namespace Game.Conf
{
    // 一般設定
    public sealed class ConfigGeneral : ScriptableObject
    {
        [SerializeField]
        private int _targetFrameRate;

        [SerializeField]
        private int _maximumAvailableDiskSpace;

        public string bundleVersion;

        public int TargetFrameRate
        {
            get { return _targetFrameRate; }
            set { _targetFrameRate = value; }
        }

        public int MaximumAvailableDiskSpace
        {
            get { return _maximumAvailableDiskSpace; }
            set { _maximumAvailableDiskSpace = value; }
        }
    }
}
