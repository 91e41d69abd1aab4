/*
 * Describes one updatable file by name, md5, size and a location bit mask, and exposes each bit of
 * that mask as a boolean property.
 */
using System;
using ProtoBuf;

namespace Soldevio.Resource
{
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name="UpdateFileInfo")]
	public class UpdateFileInfo : global::ProtoBuf.IExtensible
	{
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name="name", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public string name;
		
		[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name="md5", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public string md5;
		
		[global::ProtoBuf.ProtoMember(3, IsRequired = true, Name="size", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public long size;
		
		/// <summary>
		/// The properties below read these bits: 0x01 isInLocalPath, 0x02 isDynRes, 0x04 isZip,
		/// 0x08 isLua, 0x10 wantCompareMd5 (inverted) and 0x20 issDownBackground. For example, 0x15
		/// sets isInLocalPath and isZip and clears wantCompareMd5.
		/// </summary>
		[global::ProtoBuf.ProtoMember(4, IsRequired = true, Name="location", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
		public int location;
		
		public bool isZip
		{
			get{ return (0x04==(0x04&location)); }
		}
		
		public bool isLua
		{
			get{ return (0x08==(0x08&location)); }
		}
		
		public bool isInLocalPath
		{
			get{ return (0x01==(0x01&location)); }
		}

		public bool isDownSus
		{
			// True for any md5 other than the string "0", including null.
			get{ return "0"!= md5;}
		}

		public bool wantCompareMd5
		{
			// Inverted: when this bit is set, md5 comparison is turned off.
			get{ return (0x10!=(0x10&location));}
		}
		
		public bool isDynRes
		{
			get{ return (0x02==(0x02&location)); }
		}

		public bool issDownBackground
		{
			get{ return (0x20==(0x20&location)); }
		}
		private ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}
		
	}
}
