/*
 * Base exception that builds its text from a number and arguments through the subclass's
 * ToMessage. If ToMessage throws, the error is logged and the message stays empty, but the number
 * is still kept.
 */
using System;

namespace Game.Core.Common
{
	public abstract class ExceptionBase : Exception
	{
        public ExceptionBase(int no, params object[] args)
		{
            string msg = string.Empty;
            try
            {
                msg = this.ToMessage(no, args);
            }
            catch (Exception ex)
            {
                TitanUtil.Log.Error("{0}", ex.ToString());
            }
            finally
            {
                this._no = no;
                this._message = msg;
            }
		}

        public int No {get{return this._no;}}
		/// <summary>
		/// Number 1 with the text x reads as (0x0001) x.
		/// </summary>
		public override string Message { get { return string.Format("(0x{0:X4}) {1}", this._no, _message); } }

        protected abstract string ToMessage(int no, params object[] args);

        #region Private

        private int _no;
        private string _message;

        #endregion
	}
}
