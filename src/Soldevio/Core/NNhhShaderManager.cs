using System;
using UnityEngine;
using Soldevio.Resource;
namespace Soldevio.Core
{
    /// <summary>
    /// shader管理
    /// </summary>
    public class NNhhShaderManager : NNhhSingleton<NNhhShaderManager>
    {
        private bool oOppm_isShader = false;
        private NNhhAssetBundleLoader oOppm_shaderLoader;
        private NNhhAssetBundleLoader oOppm_shaderLoader2;

        public NNhhShaderManager()
        {
        }

        /// <summary>
        /// Loads the shader bundle only when isEnd is true; otherwise call is never invoked.
        /// </summary>
        public void Init(Action call,bool isEnd=true)
        {
           
            if (isEnd)
            {
                this.FFeeGetShaderName(null);
                oOppm_isShader = true;
                oOppm_shaderLoader = new NNhhABFileLoader("shader/shaderobj", true);
                // The loader returned by LoadLoader replaces the one built above, so GetShader
                // uses the manager's instance.
                oOppm_shaderLoader = NNhhResourceManager.Instance.LoadLoader(oOppm_shaderLoader, innerLoader =>
                {
                    call();
                }, false);
            }
        }
        /// <summary>
        /// Returns null until Init has started the shader bundle load.
        /// </summary>
        public Shader GetShader(string name)
        {
            return oOppm_shaderLoader == null ? null : oOppm_shaderLoader.FFeeLoadAsset<Shader>(name, true);
        }
        public string FFeeGetShaderName(string name)
        {
            name = "234234";
            return name;
        }
    }
}
