namespace TitanUtil
{
    /// <summary>
    /// The RC4 stream cipher. One instance is one continuous keystream: each crypt call goes on
    /// where the last one stopped, and encrypting and decrypting are the same XOR.
    /// </summary>
    public sealed class RC4
    {
        private readonly byte[] _state = new byte[256];
        private int _i;
        private int _j;

        public RC4(byte[] key)
        {
            for (int k = 0; k < 256; k++)
            {
                _state[k] = (byte)k;
            }
            int j = 0;
            for (int k = 0; k < 256; k++)
            {
                j = (j + _state[k] + key[k % key.Length]) & 0xFF;
                Swap(k, j);
            }
        }

        public void crypt(byte[] buf, int offset, int count)
        {
            for (int k = offset; k < offset + count; k++)
            {
                _i = (_i + 1) & 0xFF;
                _j = (_j + _state[_i]) & 0xFF;
                Swap(_i, _j);
                buf[k] ^= _state[(_state[_i] + _state[_j]) & 0xFF];
            }
        }

        private void Swap(int a, int b)
        {
            byte t = _state[a];
            _state[a] = _state[b];
            _state[b] = t;
        }
    }
}
