/*
 * Event that carries an optional EduException; a null Exception, set by the parameterless
 * constructor, marks a successful outcome.
 */
using Game.Core.Event;

namespace Game.Play.Edu
{
    public class EduEvent : EventBase
    {
        /// <summary>
        /// 正確無誤時初始化
        /// </summary>
        public EduEvent()
        {
            Exception = null;
        }

        /// <summary>
        /// 發生錯誤時初始化
        /// </summary>
        public EduEvent(EduException exception)
        {
            Exception = exception;
        }

		public EduException Exception
		{
			get;
			private set;
		}
    }
}
