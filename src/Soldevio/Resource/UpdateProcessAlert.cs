/*
 * Drives a two-button popup for the update's blocking states. Load binds the label and buttons
 * found under the given object and stores the buttons' starting positions. SetState then sets the
 * text and button layout for StartDownApp or NoFreeSpace and leaves the popup as it is for other
 * states. Open and Close only toggle the object, and Load must run before any of them.
 */
using UnityEngine;
using Soldevio.ModelData;
using Soldevio.Configs;
using UnityEngine.SceneManagement;
using Soldevio.Core;
using Soldevio;
using Soldevio.Resource;

namespace Soldevio.Resource
{
    public class UpdateProcessAlert
    {
        private GameObject m_go;
        private UIButton m_btnLeft;
        private UIButton m_btnRight;
        private UILabel m_txtTips;
        private Vector3 m_vecLeft;
        private Vector3 m_vecRight;

        public void Load(
            GameObject obj,
            EventDelegate.Callback onLeft,
            EventDelegate.Callback onRight)
        {
            m_go = obj;
            // Hidden until Open, whatever its state in the scene.
            obj.SetActive(false);

            m_txtTips = UICommonTools.GetChild<UILabel>(obj, "Txt");
            m_btnLeft = UICommonTools.GetChild<UIButton>(obj, "BtnLeft");
            m_btnRight = UICommonTools.GetChild<UIButton>(obj, "BtnRight");

            UICommonTools.SetEventDel(m_btnLeft.onClick, onLeft, false);
            UICommonTools.SetEventDel(m_btnRight.onClick, onRight, false);

            // Kept so that StartDownApp can put both buttons back after NoFreeSpace has moved the
            // right one.
            m_vecLeft = m_btnLeft.transform.localPosition;
            m_vecRight = m_btnRight.transform.localPosition;
        }

        public void Open()
        {
            if (!m_go.activeSelf)
            {
                m_go.SetActive(true);
            }
        }

        public void Close()
        {
            m_go.SetActive(false);
        }

        public void SetState(UpdateState state)
        {
            if (state == UpdateState.StartDownApp)
            {
                m_btnLeft.gameObject.SetActive(true);
                m_btnRight.gameObject.SetActive(true);
                m_btnLeft.transform.localPosition = m_vecLeft;
                m_btnRight.transform.localPosition = m_vecRight;
                m_txtTips.text = AppDefConfig.Instance.strTipsApp;
            }
            else if (state == UpdateState.NoFreeSpace)
            {
                m_btnLeft.gameObject.SetActive(false);
                m_btnRight.gameObject.SetActive(true);
                // Only x is zeroed, which centres the single button while keeping its height.
                m_btnRight.transform.localPosition = new Vector3(0, m_vecRight.y, 0);
                m_txtTips.text = AppDefConfig.Instance.strTipsNoFreeSpace;
            }
        }
    }
}
