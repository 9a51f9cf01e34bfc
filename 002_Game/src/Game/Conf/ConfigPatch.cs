/*
 * Patch settings asset: a serialized list of named patch servers, plus a root and a bundle path
 * that are set only at run time and marked NonSerialized so they are not saved with the asset. The
 * string indexer finds a server by its name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Conf
{
	public class ConfigPatch : ScriptableObject
	{
		[NonSerialized]
		private string _patchRoot;
		
		[NonSerialized]
		private string _patchBundlePath;

		[SerializeField]
		private PatchServer[] _patchServers = {};

		

		private Dictionary<string, PatchServer> _servers;

		public string PatchRoot
		{
			get { return _patchRoot; }
			set { _patchRoot = value; }
		}

		public string PatchBundlePath
		{
			get { return _patchBundlePath; }
			set { _patchBundlePath = value; }
		}

		public PatchServer this[string name]
		{
			get
			{
				// The lookup is built once, on first use. Duplicate names make Add throw, a later
				// change to _patchServers is not picked up, and an unknown name returns null.
				if (_servers == null)
				{
					_servers = new Dictionary<string, PatchServer>();
					foreach (var server in _patchServers)
					{
						_servers.Add(server.Name, server);
					}
				}
				if (_servers.ContainsKey(name))
				{
					return _servers[name];
				}
				else
				{
					return null;
				}
			}
		}
	}
	
	[Serializable]
	public class PatchServer
	{
		[SerializeField]
		private string _name;

		[SerializeField]
		private string _host;

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public string Host
		{
			get { return _host; }
			set { _host = value; }
		}
	}
}
