/*
 * Holds bytes in one array as a window of _count bytes from _start. Write appends after the
 * window, and read takes bytes from its front.
 */
using System;

namespace TitanUtil
{
    /// <summary>
    /// A growing first-in first-out byte buffer; not thread-safe.
    /// </summary>
    public sealed class FIFOBuffer
    {
        private byte[] _data = new byte[4096];
        private int _start;
        private int _count;

        public int length { get { return _count; } }

        public void write(byte[] buf, int offset, int size)
        {
            // When there is no room after the window, the bytes move to index 0. A bigger array is
            // made only when the bytes held plus the new ones exceed its size. For example, with
            // 3000 held in 4096 and 2000 written, the new size is max(8192, 5000) = 8192.
            if (_start + _count + size > _data.Length)
            {
                byte[] data = _data;
                if (_count + size > _data.Length)
                {
                    data = new byte[Math.Max(_data.Length * 2, _count + size)];
                }
                Buffer.BlockCopy(_data, _start, data, 0, _count);
                _data = data;
                _start = 0;
            }
            Buffer.BlockCopy(buf, offset, _data, _start + _count, size);
            _count += size;
        }

        /// <summary>
        /// Moves up to size bytes out of the buffer and returns how many it moved.
        /// </summary>
        public int read(byte[] buf, int offset, int size)
        {
            int n = Math.Min(size, _count);
            Buffer.BlockCopy(_data, _start, buf, offset, n);
            _start += n;
            _count -= n;
            // Resetting on empty lets later writes start at the front without copying.
            if (_count == 0)
            {
                _start = 0;
            }
            return n;
        }

        public void clear()
        {
            _start = 0;
            _count = 0;
        }
    }
}
