namespace TitanUtil
{
    /// <summary>
    /// What an AsyncSock reports. The calls come from its background threads.
    /// </summary>
    public interface AsyncSockEvent
    {
        void on_connected();
        void on_closed();
        void on_read(byte[] data, int size);
        void on_connect_error(int errno, string errmsg);
        void on_read_error(int errno, string errmsg);
        void on_write_error(int errno, string errmsg);
    }
}
