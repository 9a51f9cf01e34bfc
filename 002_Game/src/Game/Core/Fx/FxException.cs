/*
 * Error type for fx building whose message is chosen by its number: 1 initiate failure, 2 timeout,
 * 3 async operation error, 4 asset error, 5 unhandled error.
 */
namespace Game.Core.Fx
{
    using Game.Core.Common;

    public sealed class FxException : ExceptionBase
    {
        public FxException(int no, params object[] args) : base(no, args)
        {
        }

        /// <summary>
        /// For example, number 4 with args {"missing"} reads "Internal asset error: missing".
        /// Unknown numbers give an empty message.
        /// </summary>
        protected override string ToMessage(int no, params object[] args)
        {
            switch (no)
            {
                case 1:
                    return string.Format("Failed to initiate ctrl of '{0}': '{1}'", args[0], args[1]);
                case 2:
                    return "Builder async operation timeout";
                case 3:
                    return string.Format("Builder async operation error: {0}", args[0]);
                case 4:
                    return string.Format("Internal asset error: {0}", args[0]);
                case 5:
                    return string.Format("Internal unhandled error: {0}", args[0]);
                default:
                    return string.Empty;
            }
        }
    }
}
