/*
 * Drives the update progress screen. Init gets the UI prefab through UIModelManager, attaches this
 * component and shows it only once the loading background texture arrives, or it reuses the
 * existing instance. On alternate frames, Update reads the state held in the shared UpdateStateMVo
 * and writes the matching tip text and bar fill. App download states open an alert whose buttons
 * start the APK download or open the app URL, or quit. The view destroys itself some time after
 * reaching End, and OnDestroy stops the download and frees memory.
 */
using Soldevio;
using Soldevio.Core;
using Soldevio.Resource;
using System;
using UnityEngine;

namespace Soldevio.Resource
{
    // 包更新的进度条处理
    public class UpdateProcessView : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy. Init reuses it instead of loading the prefab
        /// again.
        /// </summary>
        private static UpdateProcessView m_instance;

        private float m_fltEndTime;
        private int m_stepUpdate;
        private bool m_hasUnload;

        private UILabel m_updateTipsLabel;
        private UISprite m_spProcess;

        private float m_fltRate = 1024f * 1024f;
        /// <summary>
        /// Divisor for the APK sizes shown on screen, so a size of 1048576 displays as 1.00.
        /// </summary>
        private float m_fltAppRate = 1024f * 1024f;
        private UpdateStateMVo m_updateStateMvo;
        private UpdateProcessAlert m_alertWidget;

        public static void Init(UpdateStateMVo mvo, Action call)
        {
            if (null == m_instance)
            {
                Singleton<UIModelManager>.Instance.GetUIGameObject(
                    "UIPb/Update/UIUpdateView",
                    (obj, parms) =>
                        {
                            // Adding the component runs Awake, which sets m_instance before the
                            // state object is assigned.
                            UpdateProcessView view = obj.AddComponent<UpdateProcessView>();
                            view.updateStateMvo = mvo;

                            UITexture Bg = UICommonTools.GetChild<UITexture>(obj, "Bg");
                            Singleton<Soldevio.Core.IconModelPool>.Instance.GetIconTexture2D(
                                ResourcePath.GetStreamWwwPathB("icon_loading.jpg"),
                                Bg,
                                t =>
                                    {
                                        // The view stays hidden, and the caller waits, until the
                                        // background texture is ready.
                                        obj.SetActive(true);
                                        call();
                                    },
                                false);
                        },
                    null,
                    true,
                    null);
            }
            else
            {
                // On reuse, the new state is swapped in and the caller is called back at once,
                // without reloading the background.
                m_instance.updateStateMvo = mvo;
                m_instance.gameObject.SetActive(true);
                call();
            }
        }

        public static void Destroy()
        {
            if (null != m_instance)
            {
                // m_instance is cleared by OnDestroy, not here.
                NGUITools.Destroy(m_instance.gameObject);
            }
        }

        public UpdateStateMVo updateStateMvo
        {
            set
            {
                m_updateStateMvo = value;
            }
        }

        public void Awake()
        {
            m_instance = this;

            m_updateTipsLabel = UICommonTools.GetChild<UILabel>(gameObject, "BarLabel");
            m_spProcess = UICommonTools.GetChild<UISprite>(gameObject, "Bar");
            // The bar starts empty and hidden. Only the app download and resource updating states
            // show it.
            m_spProcess.fillAmount = 0;
            m_spProcess.gameObject.SetActive(false);

            m_alertWidget = new UpdateProcessAlert();
            // The alert's first handler starts the app download and the second quits.
            m_alertWidget.Load(
                UICommonTools.GetChild(gameObject, "ObjAlert"),
                OnClickDown,
                OnClickQuit);
        }

        public void OnEnable()
        {
            // These are reset on each enable, so a reused instance unloads the prefab again and
            // restarts the end delay.
            m_hasUnload = false;
            m_fltEndTime = 0;
        }

        public void Update()
        {
            if (!m_hasUnload)
            {
                // Runs once per enable, after the view exists, to release the prefab through
                // UIModelManager.
                m_hasUnload = true;
                Singleton<UIModelManager>.Instance.UnLoad("UIPb/Update/UIUpdateView", false);
            }

            if (null != m_updateTipsLabel)
            {
                // Even counts return early, so the state switch runs on alternate frames only.
                m_stepUpdate++;
                if (0 == m_stepUpdate % 2)
                {
                    return;
                }

                switch (m_updateStateMvo.m_updateState)
                {
                    case UpdateState.Connecting:
                        m_updateTipsLabel.text = AppDefConfig.Instance.strTipsLink;
                        break;

                    case UpdateState.Uncompress:
                        // Shows the current uncompressed size times 100 over the total, so 30 of
                        // 120 gives 25, and hides the bar.
                        m_updateTipsLabel.text =
                            string.Format(
                                string.Format(AppDefConfig.Instance.strTipsUnpress,
                                              m_updateStateMvo.m_currentUncompressSize*100/m_updateStateMvo.m_totalUncompressSize));

                        if (m_spProcess.gameObject.activeSelf)
                        {
                            m_spProcess.gameObject.SetActive(false);
                        }
                        break;

                    case UpdateState.CheckUpdate:
                        m_updateTipsLabel.text = AppDefConfig.Instance.strTipsCheckUpdate;
                        break;

                    case UpdateState.StartDownApp:
                        {
                            m_updateTipsLabel.text = AppDefConfig.Instance.strTipsPrepareApp;
                            m_alertWidget.SetState(m_updateStateMvo.m_updateState);
                            m_alertWidget.Open();
                        }
                        break;

                    case UpdateState.DownAppUpdating:
                        // Completion is polled here. When the download finishes, the state moves
                        // to DownAppEnd, which fills the bar on a later processed frame.
                        if (DownApk.Instance.IsDone)
                        {
                            DownApk.Instance.OnDownloadEnd();
                            m_updateStateMvo.m_updateState = UpdateState.DownAppEnd;
                        }
                        else
                        {
                            if (!m_spProcess.gameObject.activeSelf)
                            {
                                m_spProcess.gameObject.SetActive(true);
                            }

                            // Sizes are divided by m_fltAppRate and shown with two decimals, so
                            // 5242880 of 10485760 shows 5.00 and 10.00.
                            m_updateTipsLabel.text = string.Format(AppDefConfig.Instance.strTipsDownApp, (DownApk.Instance.GetCurFileSize() / m_fltAppRate).ToString("f2"), (DownApk.Instance.GetTotalFileSize() / m_fltAppRate).ToString("f2"));
                            m_spProcess.fillAmount = DownApk.Instance.GetProgress();
                        }
                        break;

                    case UpdateState.DownAppEnd:
                        m_updateTipsLabel.text = AppDefConfig.Instance.strTipsDownAppEnd;
                        m_spProcess.fillAmount = 1;
                        break;

                    case UpdateState.Updating:
                        if (!m_spProcess.gameObject.activeSelf)
                        {
                            m_spProcess.gameObject.SetActive(true);
                        }

                        m_updateTipsLabel.text =
                            string.Format(AppDefConfig.Instance.strTipsDownRes,
                                          m_updateStateMvo.m_currentUpdateCount,
                                          m_updateStateMvo.m_totalUpdateCount);

                        // 特殊处理
                        if (0 == m_updateStateMvo.m_totalUpdateSize)
                        {
                            // An empty total would divide by zero, so the bar is shown full
                            // instead.
                            m_spProcess.fillAmount = 1;
                        }
                        else
                        {
                            // Works out a percent first, then a fraction: 512 of 2048 gives 25,
                            // then 0.25.
                            m_spProcess.fillAmount = ( m_updateStateMvo.m_currentUpdateSize * 100 / m_updateStateMvo.m_totalUpdateSize) / 100.0f;
                        }
                        break;

                    case UpdateState.End:
                        m_spProcess.fillAmount = 1;
                        m_updateTipsLabel.text = AppDefConfig.Instance.strTipsDownResEnd;
                        // Only alternate frames reach this line, so at a steady frame rate the sum
                        // passes 1 after roughly two seconds.
                        m_fltEndTime += Time.smoothDeltaTime;
                        if (1 <= m_fltEndTime)
                        {
                            m_fltEndTime = 0;

                            //隐藏界面
                            NGUITools.Destroy(gameObject);
                        }
                        break;

                    case UpdateState.NoFreeSpace:
                        m_alertWidget.SetState(m_updateStateMvo.m_updateState);
                        m_alertWidget.Open();
                        break;

                    default:
                        // 不用做任何处理，显示曾经最后一个状态，直到全部更新成功
                        break;
                }
            }
        }

        public void OnDestroy()
        {
            m_instance = null;
            // Stops any APK download and frees unused assets and memory when the screen goes away.
            DownApk.Instance.DestroyDown();
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }

        private void OnClickDown()
        {
            if (AppDefConfig.updateAppType == AppDefConfig.UpdateAppType.DownApp)
            {
                // The state change makes Update show the bar and poll DownApk.
                m_updateStateMvo.m_updateState = UpdateState.DownAppUpdating;

                string strUrl = ResourcePath.GetLoadAppUrl();
                int lastIdx = strUrl.LastIndexOf("/");
                // Builds the save name from the last segment of the URL. With app version 1.2,
                // .../game.apk becomes game1.2.apk, so the segment must contain .apk.
                string strFileName = strUrl.Substring(lastIdx + 1, strUrl.Length - lastIdx - 1);
                strFileName = strFileName.Substring(0, strFileName.LastIndexOf(".apk"));
                strFileName = strFileName + UpdateParmsData.strAppVersion + ".apk";

                DownApk.Instance.Begin(strUrl, strFileName);
                m_alertWidget.Close();
            }
            else
            {
                // Other update types open the download URL outside the app instead.
                Application.OpenURL(ResourcePath.GetLoadAppUrl());
            }
        }

        private void OnClickQuit()
        {
            Application.Quit();
        }
    }
}
