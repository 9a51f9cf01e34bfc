/*
 * Wraps the callback form of AudioBuilder.Build as an async operation managed by AsyncOpManager,
 * which creates it with an id and a timeout. Execute passes the builder to OnExecute, which starts
 * a callback build, and the callback stores the result through Done. Error exposes the result as
 * an AudioException, translating the base operation's InternalError when no audio error was set.
 */
using Game.Core.Async;
using Game.Core.Common;
using UnityEngine;

namespace Game.Core.Audio
{
    /// <summary>
    /// <para>BuildAudioRequest is an async container object which is being returned when you call AudioBuilder.Build().</para>
    /// </summary>
    public sealed class BuildAudioRequest : AsyncOpBase
    {
        private AudioCtrl _audioCtrl;
        private AudioException _audioException;

        public BuildAudioRequest(ulong id, float timeout) : base(id, timeout)
        {
            _audioCtrl = null;
            _audioException = null;
        }

        public AudioCtrl AudioCtrl
        {
            get
            {
                return _audioCtrl;
            }
        }

        public AudioException AudioException
        {
            get
            {
                // Converts InternalError once and caches it, so later reads return the same
                // AudioException instance.
                if (_audioException == null && InternalError != null)
                {
                    switch (InternalError.No)
                    {
                        // timeout
                        case 4:
                            // Error number 4 from the base operation maps to AsyncOpTimeout; every
                            // other number becomes AsyncOpError carrying its text.
                            _audioException = new AudioException(AudioException.AsyncOpTimeout);
                            break;

                        default:
                            _audioException = new AudioException(AudioException.AsyncOpError, InternalError.ToString());
                            break;
                    }
                }

                return _audioException;
            }
        }

        public override ExceptionBase Error
        {
            get
            {
                // AudioBuilder.Build reads this right after creation and calls Execute only when
                // it is null.
                return AudioException;
            }
        }

        public void Done(AudioCtrl audioCtrl, AudioException audioException)
        {
            _audioCtrl = audioCtrl;
            _audioException = audioException;
            // Result fields are set before the base Done, so they are in place when completion is
            // reported.
            Done(null);
        }

        protected override void OnExecute(params object[] args)
        {
            // args[0] is the builder that AudioBuilder.Build passed to Execute.
            AudioBuilder audioBuilder = args[0] as AudioBuilder;
            audioBuilder.Build(CbBuildAudioRequest);
        }

        private void CbBuildAudioRequest(AudioCtrl audioCtrl, AudioException audioException, params object[] args)
        {
            // Once the manager no longer holds this operation, the result has no receiver, so any
            // built ctrl is destroyed rather than left alive.
            if (!SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(Id))
            {
                if (audioCtrl != null)
                {
                    audioCtrl.Destroy();
                }
                return;
            }

            Done(audioCtrl, audioException);
        }
    }
}
