/*
 * Tests round-trip titan.Client messages through a single TitanProto model: a login and an rpc
 * pack with each argument type at its boundary values, then a hand-written byte sequence read and
 * written again.
 */
using System.IO;
using System.Text;
using Xunit;

namespace Tests
{
    // Job: the wire messages, written and read through the precompiled TitanProto type model.
    public class WireMessageTests
    {
        /// <summary>
        /// A single model instance is shared by every test.
        /// </summary>
        static readonly TitanProto Model = new TitanProto();

        static byte[] Write(titan.Client msg)
        {
            var ms = new MemoryStream();
            Model.Serialize(ms, msg);
            return ms.ToArray();
        }

        static titan.Client Read(byte[] bytes)
        {
            // A null value asks the model to create a new titan.Client from the stream.
            return (titan.Client)Model.Deserialize(new MemoryStream(bytes), null, typeof(titan.Client));
        }

        [Fact]
        public void LoginAndRpcRoundTripWithEveryField()
        {
            var login = new titan.Client { cmd = 11, login = new titan.Login { username = "tok", password = new byte[] { 1, 2 }, json_data = "{}" } };
            var back = Read(Write(login));
            Assert.Equal(11u, back.cmd);
            Assert.Equal("tok", back.login.username);
            Assert.Equal(new byte[] { 1, 2 }, back.login.password);
            Assert.Equal("{}", back.login.json_data);
            // A sub-message that was never set reads back as null.
            Assert.Null(back.login_reply);

            var r = new rpc.Rpc { index = 6, uid = new byte[] { 9 } };
            // Each numeric argument list carries its type's extreme values, for example 0 and
            // uint.MaxValue, to prove they survive encoding.
            var u32 = new rpc.Rpc.UInt32(); u32.args.AddRange(new uint[] { 0, uint.MaxValue }); r.uint32.Add(u32);
            var s32 = new rpc.Rpc.SInt32(); s32.args.AddRange(new[] { -1, int.MinValue }); r.sint32.Add(s32);
            var u64 = new rpc.Rpc.UInt64(); u64.args.Add(ulong.MaxValue); r.uint64.Add(u64);
            var s64 = new rpc.Rpc.SInt64(); s64.args.Add(long.MinValue); r.sint64.Add(s64);
            var dbl = new rpc.Rpc.Double(); dbl.args.Add(2.5); r.@double.Add(dbl);
            // Strings travel as UTF-8 bytes, and a non-ASCII character checks multi-byte content.
            var str = new rpc.Rpc.String(); str.args.Add(Encoding.UTF8.GetBytes("名")); r.@string.Add(str);
            var msg = new titan.Client { cmd = 13 };
            msg.rpc_pack.Add(r);

            var rb = Read(Write(msg)).rpc_pack[0];
            Assert.Equal(6u, rb.index);
            Assert.Equal(new byte[] { 9 }, rb.uid);
            Assert.Equal(new uint[] { 0, uint.MaxValue }, rb.uint32[0].args);
            Assert.Equal(new[] { -1, int.MinValue }, rb.sint32[0].args);
            Assert.Equal(ulong.MaxValue, rb.uint64[0].args[0]);
            Assert.Equal(long.MinValue, rb.sint64[0].args[0]);
            Assert.Equal(2.5, rb.@double[0].args[0]);
            Assert.Equal("名", Encoding.UTF8.GetString(rb.@string[0].args[0]));
        }

        [Fact]
        public void ReaderKeepsUnknownFieldsAndLeavesAbsentUidNull()
        {
            // cmd = 12, then an unknown field 99 (varint 300), then a login_reply {success = true}.
            var bytes = new byte[] { 0x08, 12, 0x98, 0x06, 0xAC, 0x02, 0x62, 0x02, 0x08, 0x01 };
            var msg = Read(bytes);
            Assert.True(msg.login_reply.success);
            var again = Write(msg);
            // Writing the read message again still emits the unknown field's bytes, which shows up
            // in BitConverter's hyphen-separated hex.
            Assert.Contains("98-06-AC-02", System.BitConverter.ToString(again));

            var r = new rpc.Rpc { index = 1 };
            var m = new titan.Client { cmd = 13 };
            m.rpc_pack.Add(r);
            // A uid that was never set reads back as null, not as an empty array.
            Assert.Null(Read(Write(m)).rpc_pack[0].uid);
        }
    }
}
