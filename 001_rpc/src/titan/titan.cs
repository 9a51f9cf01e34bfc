/*
 * Defines the protobuf-net envelope exchanged with a peer. A Client message carries a required
 * command number, optional login request and login reply bodies, and a repeated list of rpc.Rpc
 * call records. Login and LoginReply are embedded as fields 11 and 12. Every class keeps an
 * extension object so unknown fields round-trip.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using rpc;
using titan;

namespace titan
{
    [Serializable, ProtoContract(Name = @"Client")]
    public class Client : IExtensible
    {
        /// <summary>
        /// Required, so it is written even when 0; nothing in these classes ties the cmd value to
        /// which optional body is set.
        /// </summary>
        private uint _cmd;
        private readonly List<rpc.Rpc> _rpc_pack = new List<rpc.Rpc>();
        private Login _login = null;
        private LoginReply _login_reply = null;
        private IExtension extensionObject;

        public Client()
        {
        }

        [ProtoMember(1, IsRequired = true, Name = @"cmd", DataFormat = DataFormat.TwosComplement)]
        public uint cmd
        {
            get { return _cmd; }
            set { _cmd = value; }
        }

        [ProtoMember(11, IsRequired = false, Name = @"login", DataFormat = DataFormat.Default), DefaultValue(null)]
        public Login login
        {
            get { return _login; }
            set { _login = value; }
        }

        [ProtoMember(12, IsRequired = false, Name = @"login_reply", DataFormat = DataFormat.Default), DefaultValue(null)]
        public LoginReply login_reply
        {
            get { return _login_reply; }
            set { _login_reply = value; }
        }

        /// <summary>
        /// Field 31 needs a two-byte tag. Each Rpc is written as its own length-delimited entry,
        /// and decoding appends to the existing get-only list.
        /// </summary>
        [ProtoMember(31, Name = @"rpc_pack", DataFormat = DataFormat.Default)]
        public List<rpc.Rpc> rpc_pack
        {
            get { return _rpc_pack; }
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }

    [Serializable, ProtoContract(Name = @"Login")]
    public class Login : IExtensible
    {
        private string _username;
        /// <summary>
        /// Carried as bytes rather than a string; a null value leaves field 2 out of the output.
        /// </summary>
        private byte[] _password = null;
        /// <summary>
        /// Starts equal to its DefaultValue, so an untouched value is not written, and a decoded
        /// message without field 3 reads back with this same initial value.
        /// </summary>
        private string _json_data = "";
        private IExtension extensionObject;

        public Login()
        {
        }

        [ProtoMember(1, IsRequired = true, Name = @"username", DataFormat = DataFormat.Default)]
        public string username
        {
            get { return _username; }
            set { _username = value; }
        }

        [ProtoMember(2, IsRequired = false, Name = @"password", DataFormat = DataFormat.Default), DefaultValue(null)]
        public byte[] password
        {
            get { return _password; }
            set { _password = value; }
        }

        [ProtoMember(3, IsRequired = false, Name = @"json_data", DataFormat = DataFormat.Default), DefaultValue("")]
        public string json_data
        {
            get { return _json_data; }
            set { _json_data = value; }
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }

    [Serializable, ProtoContract(Name = @"LoginReply")]
    public class LoginReply : IExtensible
    {
        /// <summary>
        /// Required, so a false result is still written explicitly rather than omitted.
        /// </summary>
        private bool _success;
        /// <summary>
        /// Zero matches the declared default, so an errno of 0 is not sent, and a reply without
        /// field 2 decodes as 0.
        /// </summary>
        private uint _errno = 0;
        private IExtension extensionObject;

        public LoginReply()
        {
        }

        [ProtoMember(1, IsRequired = true, Name = @"success", DataFormat = DataFormat.Default)]
        public bool success
        {
            get { return _success; }
            set { _success = value; }
        }

        [DefaultValue((uint)0)]
        [ProtoMember(2, IsRequired = false, Name = @"errno", DataFormat = DataFormat.TwosComplement)]
        public uint errno
        {
            get { return _errno; }
            set { _errno = value; }
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }
    }
}
