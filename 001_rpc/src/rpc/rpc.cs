/*
 * Defines protobuf-net message contracts for a generic call record: a required numeric index, an
 * optional byte id, and six repeated fields. Each of those fields holds nested messages that carry
 * one list of values of a single kind. The nested classes are named after System types, so inside
 * Rpc the names UInt32, SInt32, UInt64, SInt64, Double and String mean these nested message types,
 * while their own fields use the C# keywords to reach the primitives. Every class keeps an
 * extension object, so fields it does not declare survive a decode and re-encode.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace rpc
{
    [Serializable, ProtoContract(Name = @"Rpc")]
    public class Rpc : IExtensible
    {
        /// <summary>
        /// Marked required, so the serializer writes it even when it is 0.
        /// </summary>
        private uint _index;
        /// <summary>
        /// With DefaultValue(null), a null id is left out of the output, and a decoded message
        /// lacking field 2 keeps null.
        /// </summary>
        private byte[] _uid = null;
        /// <summary>
        /// Lists are created once and exposed get-only; protobuf-net fills them by adding to the
        /// existing instance, so clear them before reusing a message for another decode.
        /// </summary>
        private readonly List<UInt32> _uint32 = new List<UInt32>();
        private readonly List<SInt32> _sint32 = new List<SInt32>();

        private readonly List<UInt64> _uint64 = new List<UInt64>();
        private readonly List<SInt64> _sint64 = new List<SInt64>();

        private readonly List<Double> _double = new List<Double>();
        private readonly List<String> _string = new List<String>();

        /// <summary>
        /// Holds fields not declared here that were read during decode; GetExtensionObject creates
        /// it lazily only when createIfMissing is true.
        /// </summary>
        private IExtension extensionObject;

        public Rpc()
        {
        }

        [ProtoMember(1, IsRequired = true, Name = @"index", DataFormat = DataFormat.TwosComplement)]
        public uint index
        {
            get { return _index; }
            set { _index = value; }
        }

        [ProtoMember(2, IsRequired = false, Name = @"uid", DataFormat = DataFormat.Default), DefaultValue(null)]
        public byte[] uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        /// <summary>
        /// Each entry becomes one nested UInt32 message, so adding groups with args {1,2} and {3}
        /// yields two separate groups on the wire rather than one flat list of three values.
        /// </summary>
        [ProtoMember(11, Name = @"uint32", DataFormat = DataFormat.Default)]
        public List<UInt32> uint32
        {
            get { return _uint32; }
        }

        [ProtoMember(15, Name = @"sint32", DataFormat = DataFormat.Default)]
        public List<SInt32> sint32
        {
            get { return _sint32; }
        }

        [ProtoMember(12, Name = @"uint64", DataFormat = DataFormat.Default)]
        public List<UInt64> uint64
        {
            get { return _uint64; }
        }

        /// <summary>
        /// Field 16 is above 15, so its tag takes two bytes on the wire, while fields 11 to 15 take
        /// one.
        /// </summary>
        [ProtoMember(16, Name = @"sint64", DataFormat = DataFormat.Default)]
        public List<SInt64> sint64
        {
            get { return _sint64; }
        }

        [ProtoMember(13, Name = @"double", DataFormat = DataFormat.Default)]
        public List<Double> @double
        {
            get { return _double; }
        }

        [ProtoMember(14, Name = @"string", DataFormat = DataFormat.Default)]
        public List<String> @string
        {
            get { return _string; }
        }

        /// <summary>
        /// The explicit interface implementation lets protobuf-net reach the stored extension
        /// without adding it to the public members.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }

        [Serializable, ProtoContract(Name = @"UInt32")]
        public class UInt32 : IExtensible
        {
            private readonly List<uint> _args = new List<uint>();
            private IExtension extensionObject;

            public UInt32()
            {
            }

            /// <summary>
            /// TwosComplement on an unsigned value is a plain varint, so 300 encodes in two bytes.
            /// </summary>
            [ProtoMember(1, Name = @"args", DataFormat = DataFormat.TwosComplement)]
            public List<uint> args
            {
                get { return _args; }
            }

            IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            {
                return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
            }
        }

        [Serializable, ProtoContract(Name = @"SInt32")]
        public class SInt32 : IExtensible
        {
            private readonly List<int> _args = new List<int>();
            private IExtension extensionObject;

            public SInt32()
            {
            }

            /// <summary>
            /// ZigZag maps -1 to 1 and 1 to 2, so small negatives stay one byte. Switching to
            /// TwosComplement would make each negative value ten bytes and change the wire format
            /// that existing readers expect.
            /// </summary>
            [ProtoMember(1, Name = @"args", DataFormat = DataFormat.ZigZag)]
            public List<int> args
            {
                get { return _args; }
            }

            IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            {
                return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
            }
        }

        [Serializable, ProtoContract(Name = @"UInt64")]
        public class UInt64 : IExtensible
        {
            private readonly List<ulong> _args = new List<ulong>();
            private IExtension extensionObject;

            public UInt64()
            {
            }

            [ProtoMember(1, Name = @"args", DataFormat = DataFormat.TwosComplement)]
            public List<ulong> args
            {
                get { return _args; }
            }


            IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            {
                return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
            }
        }

        [Serializable, ProtoContract(Name = @"SInt64")]
        public class SInt64 : IExtensible
        {
            private readonly List<long> _args = new List<long>();
            private IExtension extensionObject;

            public SInt64()
            {
            }

            /// <summary>
            /// ZigZag, as in SInt32, so -2 is written as 3 in a single byte.
            /// </summary>
            [ProtoMember(1, Name = @"args", DataFormat = DataFormat.ZigZag)]
            public List<long> args
            {
                get { return _args; }
            }

            IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            {
                return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
            }
        }

        [Serializable, ProtoContract(Name = @"Double")]
        public class Double : IExtensible
        {
            private readonly List<double> _args = new List<double>();
            private IExtension extensionObject;

            public Double()
            {
            }

            [ProtoMember(1, Name = @"args", DataFormat = DataFormat.TwosComplement)]
            public List<double> args
            {
                get { return _args; }
            }

            IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            {
                return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
            }
        }

        [Serializable, ProtoContract(Name = @"String")]
        public class String : IExtensible
        {
            /// <summary>
            /// Values are kept as raw bytes; this class does no text encoding or decoding, so
            /// callers choose the character encoding.
            /// </summary>
            private readonly List<byte[]> _args = new List<byte[]>();
            private IExtension extensionObject;

            public String()
            {
            }

            [ProtoMember(1, Name = @"args", DataFormat = DataFormat.Default)]
            public List<byte[]> args
            {
                get { return _args; }
            }

            IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            {
                return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
            }
        }
    }
}
