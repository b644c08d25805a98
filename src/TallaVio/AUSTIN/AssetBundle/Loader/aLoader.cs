/*
 * Base for loaders that describe one asset request: its path, load type, data type, and bundle
 * names taken from an optional ABT manifest. abname, unityAbName and basename fall back to
 * m_abname when no ABT manifest is set. The constructor trims trailing slashes and takes the first
 * reference. checkAndCleanupDlcAndFixedUrl manages downloaded files on disk, and getAllPrefabNames
 * lists names from a bundle or from Resources. The virtual load methods do nothing here and are
 * overridden by subclasses.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TallaVio.AUSTIN.Development;
using TallaVio.AUSTIN.ExtensionMethod;
using TallaVio.AUSTIN.Network;
using TallaVio.AUSTIN.Referencer;
using TallaVio.AUSTIN.Utility;
using UnityEngine;

namespace TallaVio.AUSTIN.AssetBundle.Loader
{
	public abstract class aLoader : aReferenceObject
	{
		/// <summary>
		/// The bundle this loader belongs to, set once in the constructor.
		/// </summary>
		protected readonly cAssetBundle m_assetBundle;

		/// <summary>
		/// Name used when no ABT manifest is set; subclass constructors fill it in.
		/// </summary>
		public string m_abname = string.Empty;

		private cAssetBundleManager m_mng;

		/// <summary>
		/// Reused buffer for the url check in checkAndCleanupDlcAndFixedUrl, cleared on each call.
		/// </summary>
		private List<string> m_checkAndCleanupDlcAndFixedUrl_checkUrlList = new List<string>();

		public string path { get; protected set; }

		public eLoadType type { get; protected set; }

		public eLoadDataType dataType { get; protected set; }

		public AssetBundleManifest manifest { get; protected set; }

		public string assetbundle_path { get; protected set; }

		public string filename { get; protected set; }

		public cABTManifest ABTManifest { get; protected set; }

		public bool isAddLoadEnabled { get; protected set; }

		public bool isNoLoadAsset { get; protected set; }

		public bool isManifest { get; protected set; }

		public bool isManifestOfDLC
		{
			get
			{
				return type == eLoadType.ABTManifestDLC || type == eLoadType.ManifestDLC;
			}
		}

		/// <summary>
		/// The ABT manifest's file name when there is one, otherwise m_abname. Handlers use it to
		/// match shared www objects and bundles.
		/// </summary>
		public string abname
		{
			get
			{
				if (ABTManifest != null)
				{
					return ABTManifest.fileName;
				}
				return m_abname;
			}
		}

		/// <summary>
		/// Hash-carrying name, used to look up dependencies in the AssetBundleManifest.
		/// </summary>
		public string unityAbName
		{
			get
			{
				if (ABTManifest != null)
				{
					return ABTManifest.fileNameWithUnityHash;
				}
				return m_abname;
			}
		}

		public string basename
		{
			get
			{
				if (ABTManifest == null)
				{
					return m_abname;
				}
				return ABTManifest.name;
			}
		}

		protected cAssetBundleManager mng
		{
			get
			{
				if (m_mng == null)
				{
					m_mng = cAssetBundleManager.getInstance();
				}
				return m_mng;
			}
		}

		public aLoader(cAssetBundle _assetBundle, string _path, eLoadType _type)
		{
			m_assetBundle = _assetBundle;
			type = _type;
			path = _path.TrimEnd('/');
			// The loader starts with one reference of its own.
			addReference();
		}

		public static T resourcesLoad<T>(string path, string extension = "") where T : Object
		{
			return Resources.Load<T>(path);
		}

		/// <summary>
		/// Checks whether the data already exists on disk at url, and deletes older files.
		/// ABTManifest must be set, since its name and dlcVersion are read. If url is missing: when
		/// the fixed ".download" file is also missing, every file matching the remove patterns is
		/// deleted; then the CDN url goes to urlCallback and true is returned. If url exists, false
		/// is returned, and when the ".download" file is missing, matching files other than url
		/// itself are deleted.
		/// </summary>
		public bool checkAndCleanupDlcAndFixedUrl(string url, System.Action<string> urlCallback = null)
		{
			List<string> impl_sourceUrls = m_checkAndCleanupDlcAndFixedUrl_checkUrlList;
			impl_sourceUrls.Clear();
			impl_sourceUrls.Add(url);
			var checkUrls = impl_sourceUrls.ToArray();
			var fixedDownloadUrls = new string[]
			{
				cAssetBundleUtility.getDownloadDataPath(abname, ".download")
			};
			var removeUrls = cAssetBundleUtility.getRemoveUrls(ABTManifest.name);
			if (!existsDownloadData(checkUrls))
			{
				if (!existsDownloadData(fixedDownloadUrls))
				{
					foreach (string removeUrl in removeUrls)
					{
						var removeDir = Path.GetDirectoryName(removeUrl);
						var removeFile = Path.GetFileName(removeUrl);
						// Each remove url is split into a directory and a file-name search
						// pattern, and every match in that directory is deleted.
						var constRemoveFiles = Directory.GetFiles(removeDir, removeFile);
						foreach (string constRemoveFile in constRemoveFiles)
						{
							cAssetBundleUtility.deleteFile(constRemoveFile);
						}
					}
				}
				if (urlCallback != null)
				{
					urlCallback(cAssetBundleUtility.getCdnURL(ABTManifest.dlcVersion) + abname);
				}
				return true;
			}
			if (!existsDownloadData(fixedDownloadUrls))
			{
				foreach (string removeUrl in removeUrls)
				{
					var removeDir = Path.GetDirectoryName(removeUrl);
					var removeFile = Path.GetFileName(removeUrl);
					var constRemoveFiles = Directory.GetFiles(removeDir, removeFile);
					foreach (string constRemoveFile in constRemoveFiles)
					{
						// The file at url is kept; only other matches are deleted.
						if (CSLinq.FindIndex(checkUrls, (x) => CSString.isSameDiscrimination(constRemoveFile, x)) >= 0)
						{
							continue;
						}
						cAssetBundleUtility.deleteFile(constRemoveFile);
					}
				}
			}
			return false;
		}

		/// <summary>
		/// True when at least one of the listed files exists.
		/// </summary>
		private static bool existsDownloadData(string[] checkUrls)
		{
			return CSLinq.FindIndex(checkUrls, File.Exists) >= 0;
		}

		public virtual IEnumerator loadAssetsAsync(cWWW www, params string[] filename)
		{
			yield break;
		}

		public virtual IEnumerator loadAssetsFromResource(params string[] filename)
		{
			yield break;
		}

		public virtual IEnumerator loadAssetAsync(cWWW www)
		{
			yield break;
		}

		public virtual void loadAssetFromResource()
		{
		}

		/// <summary>
		/// Throws in this base; asset-type loaders override it with a real pool.
		/// </summary>
		public virtual cAssetPool assetPool
		{
			get
			{
				throw new System.NotImplementedException("not implemented asset pool items.");
			}
		}

		public virtual cAssetPool binderAssetPool
		{
			set
			{
				throw new System.NotImplementedException("not implemented asset pool items.");
			}
		}

		/// <summary>
		/// With a www, returns the file name of every asset in its bundle, e.g.
		/// "assets/ui/icon.png" becomes "icon.png". Without one, loads everything under path from
		/// Resources and returns the object names.
		/// </summary>
		public string[] getAllPrefabNames(cWWW www)
		{
			if (www != null)
			{
				var assetPaths = www.assetBundle.GetAllAssetNames();
				var assetNames = new string[assetPaths.Length];
				for (int i = 0; i < assetPaths.Length; i++)
				{
					assetNames[i] = Path.GetFileName(assetPaths[i]);
				}
				return assetNames;
			}
			else
			{
				var objArrayFromResource = Resources.LoadAll(path);
				var objNameArrayFromResource = new string[objArrayFromResource.Length];
				for (int i = 0; i < objArrayFromResource.Length; i++)
				{
					objNameArrayFromResource[i] = objArrayFromResource[i].name;
				}
				return objNameArrayFromResource;
			}
		}
	}
}
