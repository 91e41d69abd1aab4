/*
 * Builds every path and URL the updater uses: the package's streaming folders, the persistent
 * local folder, and CDN roots chosen by platform and by the normal or pre-server flag. SetCdnPath
 * and SetLoadAppUrl must run before serverPath or GetLoadAppUrl return anything but empty strings;
 * UpdateManager calls them after it fetches the CDN JSON from strCdnHttp. The strRequestListInfo
 * setter fills the CDN and white-list URLs from a JSON array. The local paths are for file IO and
 * the Www variants are for WWW, which needs a file scheme except on Android.
 */
using UnityEngine;
using System;
using System.IO;
using LitJson;

namespace Soldevio.Resource
{
	// 游戏目录管理，读取的是服务器上的资源，本地资源
	public class ResourcePath
	{
		#region SetNormalPath

		public const string assetBundleSuffix = "";
		public const string lzmaSuffix = ".7z";

		private static string resUrlNormal = string.Empty;
		private static string resUrlPre = string.Empty;

		private static string loadAppUrlNormal = string.Empty;
		private static string loadAppUrlPre = string.Empty;

		/// <summary>
		/// The URL comes from AppDefConfig, which holds a LAN entry and a WAN entry.
		/// UpdateParmsData.networkType picks between them, so InitAppInfo should have run first.
		/// </summary>
		public static string strRequestHttp
		{
			get
			{
				string strUrl = string.Empty;
                if (PlayerPrefs.HasKey("strRequestInfoUrl"))
                {
                }

				if (string.IsNullOrEmpty(strUrl))
				{
					if (UpdateParmsData.networkType == NetworkType.LAN)
					{
						strUrl = AppDefConfig.Instance.strRequestHttpLan;
					}
					else
					{
						strUrl = AppDefConfig.Instance.strRequestHttpWan;
					}
				}

				return strUrl;
			}
		}

		private static string m_strRequestListInfo = string.Empty;
		public static string strRequestListInfo
		{
			get
			{
				return m_strRequestListInfo;
			}

			set
			{
				try
				{
					// The raw value is stored even when parsing fails. The JSON is an array whose
					// items 0, 4 and 9 are the CDN list URL, the white-list URL and a resource
					// URL. A short array or a non-string item throws; the error is caught and
					// logged, and any field set before the failing index keeps its new value.
					m_strRequestListInfo = value;

					JsonData jd = JsonMapper.ToObject(value);
					strCdnListUrl		= (string)jd[0];
					strWiteListUrl		= (string)jd[4];
					string strResource	= (string)jd[9];

					// An empty resource entry leaves any earlier strRequestInfoUrl saved in
					// PlayerPrefs untouched.
					if (!string.IsNullOrEmpty(strResource))
					{
						PlayerPrefs.SetString("strRequestInfoUrl", strResource);
					}
				}
				catch
				{
					Debug.LogError("back RequestHttpInfo parms error:" + value);
				}
			}
		}

		public static string strWhiteListHttp
		{
			get
			{
				return strWiteListUrl;
			}
		}

		public static string strCdnHttp
		{
			get
			{
				return strCdnListUrl;
			}
		}

		public static string strCdnListUrl = string.Empty;
		public static string strWiteListUrl = string.Empty;

		// 设置CDN 根路径
		public static void SetCdnPath(string rootNormal, string rootPre)
		{
			// An empty pre root falls back to the normal one, so both servers resolve to the same
			// CDN.
			if (string.IsNullOrEmpty(rootPre))
			{
				rootPre = rootNormal;
			}

			Debug.Log(string.Format("Set cnd root:{0} preRoot:{1}, isPresever:{2}", rootNormal, rootPre, UpdateParmsData.isPreServer));

			if (Application.platform == RuntimePlatform.Android)
			{
				resUrlNormal = string.Format("http://{0}/Android/", rootNormal);
				resUrlPre = string.Format("http://{0}/Android/", rootPre);
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				if (UpdateParmsData.networkType == NetworkType.LAN)
				{
					resUrlNormal = string.Format("http://{0}/IOS/", rootNormal);
					resUrlPre = string.Format("http://{0}/IOS/", rootPre);
				}
				else
				{
					resUrlNormal = string.Format("http://{0}/IOS/", rootNormal);
					resUrlPre = string.Format("http://{0}/IOS/", rootPre);
				}
			}
		}

		// 设置下载应用的 URL
		public static void SetLoadAppUrl(string urlNormal, string urlPre)
		{
			loadAppUrlNormal = urlNormal;
			loadAppUrlPre = urlPre;
		}

		// 获取下载应用的 URL
		public static string GetLoadAppUrl()
		{
			return UpdateParmsData.isPreServer ? loadAppUrlPre : loadAppUrlNormal;
		}

		#endregion

		#region AssetList

		// 服务器的版本清单的文件名
		public static string strManifestFile
		{
			get
			{
				return "manifestconfig";
			}
		}

		#endregion

		#region GetFilePath
		// 获取 Streaming 本地资源目录 file:///data/data/-------
		public static string streamingFilePath
		{
			get
			{
				if (Application.platform == RuntimePlatform.Android)
				{
					return Application.streamingAssetsPath + "/Android/";
				}
				else if(Application.platform == RuntimePlatform.IPhonePlayer)
				{
					return Application.streamingAssetsPath + "/IOS/";
				}

				// Any platform other than iPhone uses the Android folder.
				return Application.streamingAssetsPath + "/Android/";
			}
		}

		// 获取 Streaming 的 www 的路径
		public static string streamingWwwPathB
		{
			get
			{
				if (Application.platform == RuntimePlatform.Android)
				{
					return Application.streamingAssetsPath + "/";
				}
				else if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
					return "file://" + Application.streamingAssetsPath + "/";
				}

				return "file:///" + Application.streamingAssetsPath + "/";
			}
		}

		public static string streamingWwwPath
		{
			get
			{
				if (Application.platform == RuntimePlatform.Android)
				{
					return Application.streamingAssetsPath + "/Android/";
				}
				else if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
					return "file://" + Application.streamingAssetsPath + "/IOS/";
				}
				
				return "file:///" + Application.streamingAssetsPath + "/Android/";
			}
		}

		// 获取本地 资源目录
		public static string localFilePath
		{
			get
			{
				return Application.persistentDataPath + "/";
			}
		}

		// 获取本地WWW 资源目录, www.LoadFromCacheOrDownload
		public static string localWwwPath
		{
			get
			{
				return "file://" + Application.persistentDataPath + "/";
			}
		}

		// 获取服务器 资源的更目录
		public static string serverPath
		{
			get
			{
				// Chosen at each call, so changing isPreServer switches servers without calling
				// SetCdnPath again.
				return UpdateParmsData.isPreServer ? resUrlPre : resUrlNormal;
			}
		}

		public static string GetLuaFilePath(string fileName)
		{
			return string.Format("{0}/luabytes/{1}", localFilePath, GetLuaFileName(fileName));
		}

		public static string GetLuaFileName(string fileName)
		{
			// Keeps the text after the last dot, or else after the last slash. "ui.main.Login" and
			// "ui/Login" both give "Login", and a name with neither comes back unchanged.
			int idx = fileName.LastIndexOf(".");
			if (idx != -1)
			{
				fileName = fileName.Substring(idx + 1);
			}
			else
			{
				idx = fileName.LastIndexOf("/");
				if (idx != -1)
				{
					fileName = fileName.Substring(idx + 1);
				}
			}
			return fileName;
		}

		// 获取文件加载的路径
		public static string GetStreamFilePath(string path)
		{
			return string.Format("{0}{1}{2}", streamingFilePath, path, assetBundleSuffix);
		}

		public static string GetStreamWwwPath(string path)
		{
			return string.Format("{0}{1}{2}", streamingWwwPath, path, assetBundleSuffix);
		}

		public static string GetStreamWwwPathB(string path)
		{
			return string.Format("{0}{1}{2}", streamingWwwPathB, path, assetBundleSuffix);
		}

		public static string GetDecompressFilePath(string path)
		{
			return string.Format("{0}{1}{2}", localFilePath, path, assetBundleSuffix);
		}

		public static string GetDecompressWwwPath(string path)
		{
			return string.Format("{0}{1}{2}", localWwwPath, path, assetBundleSuffix);
		}

		public static string GetServerFilePath(string path)
		{
			// The query is the number of seconds since the Unix epoch, so it changes every second
			// and each request gets a fresh URL rather than an HTTP-cached copy.
			long lngRand = Convert.ToInt64((DateTime.UtcNow- new DateTime (1970, 1, 1, 0, 0, 0, 0)).TotalSeconds);
			string strRand = lngRand.ToString ();
			return string.Format("{0}{1}{2}?{3}", serverPath, path, assetBundleSuffix, strRand);
		}

		public static string GetServerFilePath(string path, string strCrc)
		{
			// The given checksum is the query, so the URL stays the same for as long as the file's
			// content does not change.
			return string.Format("{0}{1}{2}?{3}", serverPath, path, assetBundleSuffix, strCrc);
		}

		public static bool ExitsLocalFile(string strFile)
		{
			FileInfo fileInfo = new FileInfo (GetDecompressFilePath (strFile));
			// A zero-length file counts as missing.
			return fileInfo.Exists ? 0 < fileInfo.Length : false;
		}

		#endregion
	}
}
