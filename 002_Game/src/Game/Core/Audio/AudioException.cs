/*
 * Turns numeric audio error codes into message text for ExceptionBase, which receives the code and
 * its format arguments through the constructor. Each code reads a fixed number of arguments when
 * the message is built, so callers must pass them in that order.
 */
using Game.Core.Common;

namespace Game.Core.Audio
{
    /// <summary>
    /// Audio exception class.
    /// </summary>
    public sealed class AudioException : ExceptionBase
    {
        /// <summary>
        /// Codes 1 and 2 expect the clip name as their only argument.
        /// </summary>
        public const int NoClipToLoad = 1;
        public const int NoClipLoaded = 2;
        public const int UnknownAudioType = 16;
        public const int ZeroClipToBuild = 17;
        /// <summary>
        /// FailInitCtrl expects two arguments: the failing object, then the error text.
        /// </summary>
        public const int FailInitCtrl = 18;
        public const int AsyncOpTimeout = 19;
        public const int AsyncOpError = 20;
        public const int InternalAssetError = 21;
        public const int InternalUnhandledError = 22;

        public AudioException(int no, params object[] args) : base(no, args)
        {
        }

        /// <summary>
        /// ZeroClipToBuild and AsyncOpTimeout read no arguments; every other known code reads
        /// args[0], which throws if it is missing.
        /// </summary>
        protected override string ToMessage(int no, params object[] args)
        {
            switch (no)
            {
                case NoClipToLoad:
                    return string.Format("No '{0}' clip to load", args[0]);

                case NoClipLoaded:
                    return string.Format("No '{0}' clip loaded", args[0]);

                case UnknownAudioType:
                    return string.Format("Unknown audio type '{0}'", args[0]);

                case ZeroClipToBuild:
                    return string.Format("Zero clip to build");

                case FailInitCtrl:
                    return string.Format("Failed to initiate ctrl of '{0}': '{1}'", args[0], args[1]);

                case AsyncOpTimeout:
                    return string.Format("Builder async operation timeout");

                case AsyncOpError:
                    return string.Format("Builder async operation error: {0}", args[0]);

                case InternalAssetError:
                    return string.Format("Internal asset error: {0}", args[0]);

                case InternalUnhandledError:
                    return string.Format("Internal unhandled error: {0}", args[0]);
            }

            // An unrecognised code yields an empty message rather than throwing.
            return string.Empty;
        }
    }
}
