/*
 * A protobuf-net contract holding a dependency map whose keys and values are stored in encrypted
 * form, with a lookup that returns the dependency names decrypted.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Soldevio.Resource
{
	[global::System.Serializable, global::ProtoBuf.ProtoContract(Name="ResDependeceConfig")]
	public class ResDependeceConfig : global::ProtoBuf.IExtensible
	{
		
		[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name="dicResDependece", DataFormat = global::ProtoBuf.DataFormat.Default)]
		public Dictionary<string,string[]> dicResDependece = new Dictionary<string,string[]>();
		
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

        public string[] GetAllDependence(string strAssetName)
        {
			// Keys are stored encrypted, so the plain asset name is encrypted the same way before
			// the lookup.
			strAssetName = UnityUtils.EncryptString (strAssetName);

            if (this.dicResDependece.ContainsKey(strAssetName))
            {
                string[] origAssets = this.dicResDependece[strAssetName];
                // Decrypts into a new array and leaves the stored encrypted one untouched; an
                // entry with two stored names yields a fresh two-element array.
                string[] assets = new string[origAssets.Length];

                for (int i = 0, max = assets.Length; i < max; i++)
                {
                    assets[i] = UnityUtils.DecryptString( origAssets[i]);
                }

                return assets;
            }

            // An unknown name gets an empty array rather than null.
            return new string[]{};
        }
	}
}
