/*
 * Clips this object's renderers and particles to the nearest UIPanel's clip area. It does this by
 * swapping each child material to a clip shader and giving it the panel's clip rectangle as the
 * _Area vector. Start and Update call Adjust, which calls GetVert for the rectangle and then
 * SetRender and SetParticle to apply it. UIPanelStatic is shared between these calls as a dirty
 * flag: OnEnable and the panel's onClipMove clear it, so the next Update reapplies the clip once.
 */
using UnityEngine;


namespace Soldevio.Core
{
	public class ParticleClip : MonoBehaviour
	{
        /// <summary>
        /// False means the next Update reapplies the clip; Update sets it back to true after
        /// Adjust.
        /// </summary>
        public bool UIPanelStatic = false;

		UIPanel m_panel;

		Material m_material;

		Vector4 m_region;

        /// <summary>
        /// Static, so Set changes the shader names used by every ParticleClip's later Adjust calls.
        /// </summary>
        static string m_stTempShader = "nx_clip";
        static string m_stTempShader2 = "Custom/UI/nx_clip";
        static string m_stTempShader3 = "Custom/UI/nx_clip2";

		/// <summary>
		/// Found once and cached; GetComponentInParent also checks this object itself.
		/// </summary>
		protected UIPanel ownerPanel
		{
			get{
				if( null == m_panel )
				{
					m_panel = gameObject.GetComponentInParent<UIPanel>();
				}

				return m_panel;
			}
		}

		/// <summary>
		/// Needs a UIPanel on this object or an ancestor, because the handler is added to the panel
		/// found here.
		/// </summary>
		public void Start()
		{
			UIPanel panel = ownerPanel;
			panel.onClipMove += OnPanelClipMove;
            Adjust();
		}

        public void OnEnable()
        {
            UIPanelStatic = false;
        }

        public void Update()
        {
            if (!UIPanelStatic)
            {
                Adjust();

                UIPanelStatic = true;
            }
        }

        /// <summary>
        /// finalClipRegion holds a centre (x, y) and size (z, w), turned here into min and max
        /// corners. For example, (0, 0, 200, 100) gives (-100, -50, 100, 50). With manualHeight 640
        /// and pixelSize 1, pixelRatio is 2/640, so the min x becomes offset.x - 0.3125.
        /// </summary>
        Vector4 GetVert()
        {
            Vector4 v4t = ownerPanel.finalClipRegion;

            // Copy the clipping data to vertex shader arguments
            Vector4 clip = new Vector4();
            clip.x = v4t.x - (v4t.z * 0.5f);
            clip.y = v4t.y - (v4t.w * 0.5f);
            clip.z = v4t.x + (v4t.z * 0.5f);
            clip.w = v4t.y + (v4t.w * 0.5f);

            // Apply the distance between the panel's position and widget's position to the clip arguments
            float pixelSize;
            // A fitWidth root scales the height by UIArgumentManager.fltScreenScale before the
            // ratio is taken.
            if (ownerPanel.root.fitWidth)
            {
                pixelSize = UIArgumentManager.fltScreenScale;
            }
            else
            {
                pixelSize = 1.0f;
            }

            Vector3 offset = ownerPanel.transform.position - ownerPanel.root.transform.position;
            float pixelRatio = 2.0f / (ownerPanel.root.manualHeight * pixelSize);
            return new Vector4(
                    offset.x + clip.x * pixelRatio,
                    offset.y + clip.y * pixelRatio,
                    offset.x + clip.z * pixelRatio,
                    offset.y + clip.w * pixelRatio);
        }

        void Adjust()
        {
            if (null != ownerPanel)
            {
                // Tries the shader bundle first and falls back to Shader.Find with the second
                // name.
                Shader shader=ShaderManager.Instance.GetShader(m_stTempShader);

                if (null == shader)
                {
                    shader = Shader.Find(m_stTempShader2);
                }
                Vector4 v4t = GetVert();

                SetRender(shader, v4t);
                SetParticle(shader, v4t);
            }
        }

        /// <summary>
        /// Covers every Renderer below this object, inactive ones included.
        /// </summary>
        void SetRender(Shader shader,Vector4 v4t)
        {
            Renderer[] renderers=GetComponentsInChildren<Renderer>(true);

            Renderer render = null;
            Texture tex = null;
            Material mat = null;
            int rq = 0;
            for(int i=0,max=renderers.Length;i<max;i++)
            {
                 render = renderers[i];

				 // Edits the renderer's own copy of the material, so other objects using it keep theirs.
				 mat = render.material;

                 // The render queue and _MainTex are read before the shader swap and written back
                 // after it, so both keep their values.
                 rq = mat.renderQueue;
                 tex = mat.GetTexture("_MainTex");

                mat.shader = shader;
                mat.SetTexture("_MainTex", tex);
				// Assigns the same instance back, which leaves the renderer on this per-renderer
				// copy.
				render.sharedMaterial = mat;
                mat.SetVector("_Area", v4t);

                mat.renderQueue = rq;
            }
        }

        /// <summary>
        /// Applies the same shader, texture and render-queue handling to the Renderer of each child
        /// ParticleSystem, skipping systems that have none.
        /// </summary>
        void SetParticle(Shader shader, Vector4 v4t)
        {
            ParticleSystem[] ps = GetComponentsInChildren<ParticleSystem>(true); 

            Renderer render = null;
            Texture tex = null;

            Material mat = null;
            int rq = 0;
            for (int i = 0, max = ps.Length; i < max; i++ )
            {
                render = ps[i].GetComponent<Renderer>();

                if (null!=render)
                {
                    mat =render.material;

                    rq = mat.renderQueue;
                    tex = mat.GetTexture("_MainTex");

                    mat.shader = shader;
                    mat.SetTexture("_MainTex", tex);
                    render.sharedMaterial = mat;
                    mat.SetVector("_Area", v4t);

                    mat.renderQueue = rq;
                }
            }
        }

        void OnPanelClipMove(UIPanel panel)
        {
            UIPanelStatic = false;
        }
        

        /// <summary>
        /// Overwrites the static shader names and returns what UICommonTools.TryGetComponent gives
        /// for gameObject.
        /// </summary>
        public static ParticleClip Set(GameObject gameObject, string strShader="nx_clip",string strShader2 = "Custom/UI/nx_clip")
        {
            m_stTempShader = strShader;

            m_stTempShader2 = strShader2;

            return UICommonTools.TryGetComponent<ParticleClip>(gameObject);
        }
    }
}
