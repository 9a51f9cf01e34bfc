/*
 * Exercises NetCore, Header, RC4, Protocol and RpcUtil directly, with no connection. Frames are
 * built as a server sends them, encrypted with a fresh RC4, and fed to NetCore.on_read whole or in
 * pieces. NetCore.poll then hands the decoded messages and errors to a Recorder. The RPC test
 * round-trips an Rpc through Protocol and reads each pushed value back by its slot.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolbeNix;
using TitanUtil;
using Xunit;

namespace Tests
{
    // The rules the TCP login rests on: the frame header and its checksum, the RC4 streams and the
    // RPC argument slots.
    public class NetRuleTests
    {
        /// <summary>
        /// Keeps every message NetCore delivers with its type, and the description of each error;
        /// the connection callbacks are ignored.
        /// </summary>
        sealed class Recorder : NetCoreEvent
        {
            public readonly List<KeyValuePair<byte, titan.Client>> Messages = new List<KeyValuePair<byte, titan.Client>>();
            public readonly List<string> Errors = new List<string>();
            public void on_connected() { }
            public void on_connect_timeout() { }
            public void on_connect_error(int errno, string errmsg) { }
            public void on_closed() { }
            public void on_message(byte type, titan.Client msg) { Messages.Add(new KeyValuePair<byte, titan.Client>(type, msg)); }
            public void on_message_error(int errno, string desc, string errmsg) { Errors.Add(desc); }
        }

        static readonly byte[] ZeroKey = new byte[8];

        // A frame as the server sends it, before RC4.
        static byte[] Frame(byte type, titan.Client msg)
        {
            int size;
            // Protocol.encode gives a buffer and the size of its used part; only size bytes go
            // into the frame, after the header.
            byte[] body = Protocol.encode(msg, out size);
            byte[] frame = new byte[Header.Length + size];
            Header.encode(type, (ushort)size, frame);
            Array.Copy(body, 0, frame, Header.Length, size);
            return frame;
        }

        static byte[] Concat(params byte[][] parts)
        {
            var all = new List<byte>();
            foreach (var p in parts) all.AddRange(p);
            return all.ToArray();
        }

        [Fact]
        public void HeaderCarriesChecksumTypeAndBigEndianSizeAndABadChecksumStallsTheStream()
        {
            // ((121 * 3 + 300) % 30) ^ 0x5C = 3 ^ 0x5C
            Assert.Equal(new byte[] { 0x5F, 121, 0x01, 0x2C }, Header.encode(121, 300));
            // Size 300 is 0x012C, stored high byte first as 0x01, 0x2C; decode accepts the header
            // back only when the checksum byte matches.
            var header = new Header();
            Assert.True(header.decode(new byte[] { 0x5F, 121, 0x01, 0x2C }));
            Assert.Equal(121, header.message_type);
            Assert.Equal(300, header.message_size);
            // A checksum one off, 0x5E, is rejected.
            Assert.False(header.decode(new byte[] { 0x5E, 121, 0x01, 0x2C }));

            var good = Frame(StackCore.MessageTypeLogin, new titan.Client { cmd = 12, login_reply = new titan.LoginReply { success = true } });
            var bad = (byte[])good.Clone();
            // Flipping one bit of the first byte breaks the bad frame's checksum.
            bad[0] ^= 1;
            var recorder = new Recorder();
            var net = new NetCore(recorder);
            var stream = Concat(bad, good);
            new RC4(ZeroKey).crypt(stream, 0, stream.Length);
            net.on_read(stream, stream.Length);
            net.poll();
            // The bad header stops reading: the good frame after it is not delivered, and exactly
            // one error is reported.
            Assert.Empty(recorder.Messages);
            Assert.Equal(new[] { "header decode error" }, recorder.Errors);
        }

        [Fact]
        public void Rc4IsTheStandardCipherWithOneKeystreamAcrossCalls()
        {
            var data = Encoding.ASCII.GetBytes("Plaintext");
            var rc4 = new RC4(Encoding.ASCII.GetBytes("Key"));
            // Encrypting in two calls, 4 bytes and then 5, gives the standard RC4 output for this
            // key and text, so the keystream carries across calls.
            rc4.crypt(data, 0, 4);
            rc4.crypt(data, 4, 5);
            Assert.Equal("BB-F3-16-E8-D9-40-AF-0A-D3", BitConverter.ToString(data));
            // A fresh RC4 with the same key undoes the encryption, because RC4 XORs the same
            // keystream.
            new RC4(Encoding.ASCII.GetBytes("Key")).crypt(data, 0, data.Length);
            Assert.Equal("Plaintext", Encoding.ASCII.GetString(data));

            // Server to client: two frames under one keystream, read in pieces that cut through both.
            var reply = new titan.Client { cmd = 12, login_reply = new titan.LoginReply { success = false, errno = 0x10 } };
            var push = new titan.Client { cmd = 13 };
            push.rpc_pack.Add(new rpc.Rpc { index = 50 });
            var stream = Concat(Frame(StackCore.MessageTypeLogin, reply), Frame(StackCore.MessageTypeRPC, push));
            new RC4(ZeroKey).crypt(stream, 0, stream.Length);
            var recorder = new Recorder();
            var net = new NetCore(recorder);
            // Three-byte pieces cut through the headers and bodies of both frames, so NetCore has
            // to hold partial data across on_read calls.
            for (int at = 0; at < stream.Length; at += 3)
            {
                var piece = new byte[Math.Min(3, stream.Length - at)];
                Array.Copy(stream, at, piece, 0, piece.Length);
                net.on_read(piece, piece.Length);
            }
            net.poll();
            Assert.Empty(recorder.Errors);
            Assert.Equal(2, recorder.Messages.Count);
            Assert.Equal(StackCore.MessageTypeLogin, recorder.Messages[0].Key);
            Assert.Equal(0x10u, recorder.Messages[0].Value.login_reply.errno);
            Assert.Equal(StackCore.MessageTypeRPC, recorder.Messages[1].Key);
            Assert.Equal(50u, recorder.Messages[1].Value.rpc_pack[0].index);
        }

        [Fact]
        public void AReconnectReadsTheNewStreamFromItsStart()
        {
            var reply = new titan.Client { cmd = 12, login_reply = new titan.LoginReply { success = true } };
            var first = Frame(StackCore.MessageTypeLogin, reply);
            new RC4(ZeroKey).crypt(first, 0, first.Length);
            var recorder = new Recorder();
            var net = new NetCore(recorder);
            // The first connection drops in the middle of a frame.
            net.on_read(first, 5);

            // on_connected makes NetCore read the new connection from its start: the five bytes
            // left from the dropped frame are not joined to the new stream.
            net.on_connected();
            var second = Frame(StackCore.MessageTypeLogin, reply);
            new RC4(ZeroKey).crypt(second, 0, second.Length);
            net.on_read(second, second.Length);
            // Closing before poll still leaves the decoded message to be delivered.
            net.on_closed();
            net.poll();
            Assert.Empty(recorder.Errors);
            Assert.Single(recorder.Messages);
        }

        [Fact]
        public void RpcSlotsCountPerTypeAndAnArrayHoldsAtMost32()
        {
            var r = new rpc.Rpc { index = 18 };
            // Each push type keeps its own list, so a pop's index counts only values of that type.
            // The scalar uint32 is at index 0 and the uint32 array at index 1, while the uint64,
            // the string array and the sint64 array are each at index 0.
            RpcUtil.push_uint32(r, 2);
            RpcUtil.push_uint64(r, 0x123456789uL);
            var ints = new List<uint>();
            for (uint i = 0; i < 32; i++) ints.Add(i);
            RpcUtil.push_uint32_array(r, ints);
            RpcUtil.push_string_array(r, new List<string> { "a", "bc" });
            RpcUtil.push_sint64_array(r, new List<long> { -5, long.MaxValue });

            var msg = new titan.Client { cmd = 13 };
            msg.rpc_pack.Add(r);
            int size;
            // Encoded and then decoded through Protocol, so the slots are read from what crosses
            // the wire.
            var back = Protocol.decode(Protocol.encode(msg, out size), size).rpc_pack[0];
            Assert.Equal(2u, RpcUtil.pop_uint32(back, 0));
            Assert.Equal(0x123456789uL, RpcUtil.pop_uint64(back, 0));
            Assert.Equal(ints, RpcUtil.pop_uint32_array(back, 1));
            Assert.Equal(new List<string> { "a", "bc" }, RpcUtil.pop_string_array(back, 0));
            Assert.Equal(new List<long> { -5, long.MaxValue }, RpcUtil.pop_sint64_array(back, 0));

            ints.Add(32);
            // An array of 33 elements is refused with an exception and nothing of it is added, so
            // the uint32 list keeps its 2 entries.
            Assert.Throws<Exception>(() => RpcUtil.push_uint32_array(r, ints));
            Assert.Equal(2, r.uint32.Count);
        }
    }
}
