/*
 * Collects the changed values for one notice as a first-in, first-out queue of id/value pairs,
 * alongside a notice type, a level and a finish callback. Callers enqueue with SetChangeIdAndValue
 * and drain with GetChangeValueList, which removes what it returns.
 */
using System.Collections.Generic;
using Game.Gui.Panel;

namespace Game.Common
{
    public class ChangeNoticeData
    {
        private const int MaxIconCount = 3;

		public PanelChangeNotice.onFinish onFinished;
        private NoticeType _type;
        private Queue<ChangeValueClass> _changeValueQueue;
        private int _lv;

        public ChangeNoticeData(NoticeType lvType, NoticeType otherType)
        {
            // The two types are merged into one NoticeType value through
            // BitwiseFlagHelper.SetFlag.
            _type = (NoticeType)Game.Core.Util.BitwiseFlagHelper.SetFlag((int)lvType, (int)otherType);
            _changeValueQueue = new Queue<ChangeValueClass>();
        }

        public ChangeNoticeData(NoticeType type)
        {
            _type = type;
            _changeValueQueue = new Queue<ChangeValueClass>();
        }
        
        public NoticeType NoticeType
        {
            get { return _type; }
        }

        public int DataCount
        {
            get { return _changeValueQueue.Count; }
        }

        public int GetLv()
        {
            return _lv;
        }

        public void SetLv(int lv)
        {
            _lv = lv;
        }

        public void SetChangeIdAndValue(int id, int value)
        {
            ChangeValueClass valSet = new ChangeValueClass(id, value);
            _changeValueQueue.Enqueue(valSet);
        }

        /// <summary>
        /// Dequeues at most MaxIconCount entries in insertion order, so reading is destructive.
        /// With five queued, the first call returns three and leaves two, the next call returns
        /// those two, and a third call returns an empty list.
        /// </summary>
        public List<ChangeValueClass> GetChangeValueList()
        {
            int count = (DataCount > MaxIconCount) ? (MaxIconCount) : (DataCount);
            List<ChangeValueClass> list = new List<ChangeValueClass>();
            for (int i = 0; i < count; i++)
            {
                list.Add(_changeValueQueue.Dequeue());
            }
            return list;
        }
    }

    public class ChangeValueClass
    {
        private int _id;
        private int _value;

        public ChangeValueClass(int id, int value)
        {
            _id = id;
            _value = value;
        }

        public int Id
        {
            get { return _id; }
        }

        public int Value
        {
            get { return _value; }
        }
    }
}
