/*
 * Defines three protobuf-net contracts: a bundle name paired with an asset name, a map from string
 * keys to such pairs plus a flag, and a plain string-to-string map. Each one keeps an extension
 * object so that unrecognized fields survive a round trip through protobuf-net.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;



namespace Soldevio.Resource
{
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name="MergeBundleConfigBVo")]
	public class MergeBundleConfigBVo : global::ProtoBuf.IExtensible
	{
		
		/// <summary>
		/// Member numbers, not field names, identify values on the wire, so changing 1 or 2 makes
		/// data written earlier read into the wrong field or not at all.
		/// </summary>
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name="strBundle", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public string strBundle;
		
		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name="strAssetName", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public string strAssetName;
		
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}
	}
	
		
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name="MergeResConfigB")]
	public class MergeResConfigB : global::ProtoBuf.IExtensible
	{
		
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name="dicMerge", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public Dictionary<string,MergeBundleConfigBVo> dicMerge = new Dictionary<string,MergeBundleConfigBVo>();
		
		/// <summary>
		/// Marked required, so serialization writes it even when it is false.
		/// </summary>
		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name="hasRelfectionRes", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public bool hasRelfectionRes;
		
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}
	}
	
		
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name="RelfectionResConfig")]
	public class RelfectionResConfig : global::ProtoBuf.IExtensible
	{
		/// <summary>
		/// Created empty, so a message without this map still yields a usable dictionary.
		/// </summary>
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name="dicRealRes", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public Dictionary<string,string> dicRealRes = new Dictionary<string,string>();
		
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}
	}
}
