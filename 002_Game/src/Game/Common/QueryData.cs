/*
 * Carries the settings for one query dialog: a system-message content ID with its format
 * arguments, string IDs and callbacks for the left, middle and right buttons, a close callback, a
 * delay with its callback, and an entering mode. Callers fill it through the Set methods and the
 * dialog reads it back through the getters. Each Set overwrites the earlier value, and anything
 * never set stays 0 or null.
 */
using System;


namespace Game.Common
{
    public class QueryData
    {
        /// <summary>
        /// Stays Normal unless SetQueryEntering is called.
        /// </summary>
        private QueryEntering _enteringNum = QueryEntering.Normal;

        private int _contentID;
        private object[] _contentArgs;
        private int _middleBtnStrID;
        private int _leftBtnStrID;
        private int _rightBtnStrID;
        private float _delayTime;

        private System.Action _middleBtnCb;
        private System.Action _leftBtnCb;
        private System.Action _rightBtnCb;
        private System.Action _closeCb;
        private System.Action _delayCb;
        

        public QueryData()
        {
        }

        public int ContentID
        {
            get { return _contentID; }
        }

        public object[] ContentArgs
        {
            get { return _contentArgs; }
        }

        public int MiddleBtnStrID
        {
            get { return _middleBtnStrID; }
        }

        public int LeftBtnStrID
        {
            get { return _leftBtnStrID; }
        }

        public int RightBtnStrID
        {
            get { return _rightBtnStrID; }
        }

        public float DelayTime
        {
            get { return _delayTime; }
        }

        public System.Action MiddleBtnCb
        {
            get { return _middleBtnCb; }
        }

        public System.Action LeftBtnCb
        {
            get { return _leftBtnCb; }
        }

        public System.Action RightBtnCb
        {
            get { return _rightBtnCb; }
        }

        public System.Action DelayCb
        {
            get { return _delayCb; }
        }

        public System.Action CloseCb
        {
            get { return _closeCb; }
        }

        public QueryEntering EnteringNum
        {
            get { return _enteringNum; }
        }

        /// <summary>
        /// 設定內容
        /// </summary>
        /// <param name="id">內容字串ID</param>
        /// <param name="args">格式化參數</param>
        public void SetContent(SysMsgID id, params object[] args)
        {
            // args comes from params, so a call with no extra arguments stores an empty array
            // rather than null.
            _contentID = (int)id;
            _contentArgs = args;
        }

        /// <summary>
        /// 單獨設定中間的按鈕
        /// </summary>
        /// <param name="id"></param>
        /// <param name="cb"></param>
        public void SetMiddleBtn(SysMsgID id, System.Action cb)
        {
            // Each button's string ID and callback are set together; passing a null cb leaves that
            // button with no stored action.
            _middleBtnStrID = (int)id;
            _middleBtnCb = cb;      
        }

        public void SetLeftBtn(SysMsgID id, System.Action cb)
        {
            _leftBtnStrID = (int)id;
            _leftBtnCb = cb;
        }

        public void SetRightBtn(SysMsgID id, System.Action cb)
        {
            _rightBtnStrID = (int)id;
            _rightBtnCb = cb;
        }

        public void SetDelay(float time, System.Action cb)
        {
            // The time and the callback are stored as given; this class runs no timer itself.
            _delayTime = time;
            _delayCb = cb;
        }

        public void SetCloseCb(System.Action cb)
        {
            _closeCb = cb;
        }

        public void SetQueryEntering(QueryEntering num)
        {
            _enteringNum = num;
        }
    }
}
