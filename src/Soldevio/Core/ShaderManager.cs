/*
 * Holds the loader for the "shader/shaderobj" bundle so clip effects can take their shaders from
 * it. Init starts the load through ResourceManager and runs call once it finishes. GetShader
 * returns null until Init has created the loader.
 */
using System;
using UnityEngine;
using Soldevio.Resource;
namespace Soldevio.Core
{
    /// <summary>
    /// shader管理
    /// </summary>
    public class ShaderManager : Singleton<ShaderManager>
    {
        private bool m_isShader = false;
        private AssetBundleLoader m_shaderLoader;
        private AssetBundleLoader m_shaderLoader2;

        public ShaderManager()
        {
        }

        public void Init(Action call,bool isEnd=true)
        {
           
            // With isEnd false nothing is loaded and call is never run.
            if (isEnd)
            {
                this.GetShaderName(null);
                m_isShader = true;
                m_shaderLoader = new ABFileLoader("shader/shaderobj", true);
                m_shaderLoader = ResourceManager.Instance.LoadLoader(m_shaderLoader, innerLoader =>
                {
                    call();
                }, false);
            }
        }
        /// <summary>
        /// Returns null before Init; after that, the result depends on the loader's bundle.
        /// </summary>
        public Shader GetShader(string name)
        {
            return m_shaderLoader == null ? null : m_shaderLoader.LoadAsset<Shader>(name, true);
        }
        public string GetShaderName(string name)
        {
            name = "234234";
            return name;
        }
    }
}
