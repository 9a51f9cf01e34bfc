/*
 * Exception for the panel build path, numbered 34 to 39. ToMessage picks a message template by
 * number and fills in the args given to the constructor, and an unknown number yields an empty
 * string. Each code expects its own args. For example, RELATED_ASSET_FAIL with "missing" reads
 * "Internal asset error: missing".
 */
using Game.Core.Common;

using Type = System.Type;

namespace Game.Core.Gui.Panel
{
    public class PanelException : ExceptionBase
    {
        #region Constants

        public const int FAILED_TO_INITIATE_CTRL = 34;
        public const int FAILED_TO_GET_BASE = 35;
        public const int UNHANDLED_INTERNAL_EXCEPTION = 36;
        public const int RELATED_ASSET_FAIL = 37;
        public const int ASYNCOPERATION_TIMEOUT = 38;
        public const int ASYNCOPERATION_ERROR = 39;

        #endregion //Constants

        #region Constructor

        /// <summary>
        /// The number and args go to the base exception.
        /// </summary>
        public PanelException( int no, params object[] args ) : base( no, args )
        {
            
        }

        #endregion //Constructor

        #region Exception Overrides

        protected override string ToMessage( int no, params object[] args )
        {
            // FAILED_TO_INITIATE_CTRL needs two args, the object and the error text. The timeout
            // message needs none, and the other cases read only args[0].
            switch ( no )
            {
                case ASYNCOPERATION_TIMEOUT:
                    {
                        return "Builder async operation timeout";
                    }

                case ASYNCOPERATION_ERROR:
                    {
                        return string.Format( "Builder async operation error: {0}", args[0] );
                    }


                case FAILED_TO_INITIATE_CTRL:
                    {
                        return string.Format( "Failed to initiate ctrl of '{0}': '{1}'", args[ 0 ], args[ 1 ] );
                    }

                case FAILED_TO_GET_BASE:
                    {
                        return string.Format( "Failed to get panel base from ctrl of '{0}'", args[ 0 ] );
                    }

                case RELATED_ASSET_FAIL:
                    {
                        return string.Format( "Internal asset error: {0}", args[ 0 ] );
                    }

                case UNHANDLED_INTERNAL_EXCEPTION:
                    {
                        return string.Format( "Internal unhandled error: {0}", args[ 0 ] );
                    }

                default:
                    break;
            }



            return string.Empty;
        }

        #endregion //Exception Overrides
    }
}
