/*
 * Declares two callback interfaces and two network-type enums; one set of callbacks reports raw
 * connection events and messages with numeric error codes, the other reports per-address
 * connection events and a login result.
 */
namespace SolbeNix
{
    public interface NetCoreEvent
    {
        void on_connected();
        void on_connect_timeout();
        void on_connect_error(int errno, string errmsg);
        void on_closed();
        void on_message(byte type, titan.Client msg);
        void on_message_error(int errno, string desc, string errmsg);
    }

    public interface ClientEvent
    {
        void OnConnected(string addr);
        void OnConnectTimeout(string addr);
        void OnConnectError(string addr, int errno, string errmsg);
        void OnDisconnected(string addr);
        void OnLoginReply(bool success, uint errno);
    }

    public enum MobileNetworkType
    {
        Mobile = 0,
        Wifi = 1,
        WiMax = 6,
        Bluetooth = 7,
        Ethernet = 9,
        VPN = 17,
        /// <summary>
        /// None is the only negative value, so it cannot overlap any other member.
        /// </summary>
        None = -1,
    }

    /// <summary>
    /// Names and values match MobileNetworkType member for member, so a cast through int maps each
    /// member onto its namesake.
    /// </summary>
    public enum NetworkType
    {
        Mobile = 0,
        Wifi = 1,
        WiMax = 6,
        Bluetooth = 7,
        Ethernet = 9,
        VPN = 17,
        None = -1,
    }
}
