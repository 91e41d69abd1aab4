/*
 * A protobuf-net contract that maps each string key to a list of UpdateFileInfo entries, stored as
 * required field 1. The explicit GetExtensionObject lets protobuf-net keep fields it does not
 * recognize, creating the holder only when asked.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;



namespace Soldevio.Resource
{
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name="DynLoadConfigData")]
	public class DynLoadConfigData : global::ProtoBuf.IExtensible
	{
		
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name="dicResModules", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public Dictionary<string, global::System.Collections.Generic.List<UpdateFileInfo>> dicResModules = new Dictionary<string, global::System.Collections.Generic.List<UpdateFileInfo>>();
		
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}
	}
}
