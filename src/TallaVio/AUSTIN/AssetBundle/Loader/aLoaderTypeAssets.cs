/*
 * Loader that keeps loaded assets in a reference-counted cAssetPool, optionally mirrored into a
 * second binder pool. loadAssetsAsync holds the AssetBundleRequest critical section. It starts up
 * to ten LoadAssetAsync requests per batch for names not already pooled, waits for the batch and
 * registers each result. loadAssetsFromResource does the same from Resources, one file per frame.
 * release takes this loader's items out of the binder pool, then frees its own pool when the last
 * reference goes.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TallaVio.AUSTIN.Coroutine;
using TallaVio.AUSTIN.Development;
using TallaVio.AUSTIN.ExtensionMethod;
using TallaVio.AUSTIN.Network;
using TallaVio.AUSTIN.Utility;
using UnityEngine;

namespace TallaVio.AUSTIN.AssetBundle.Loader
{
	public class aLoaderTypeAssets : aLoader
	{
		/// <summary>
		/// Own pool; its determineName follows this loader's determineName.
		/// </summary>
		private cAssetPool m_assetPool;

		/// <summary>
		/// Optional second pool that also receives each item registered after it is bound.
		/// </summary>
		private cAssetPool m_binderAssetPool;

		public aLoaderTypeAssets(cAssetBundle assetBundle, string path, eLoadType type) : base(assetBundle, path, type)
		{
			isAddLoadEnabled = true;
			m_assetPool = new cAssetPool();
			m_binderAssetPool = null;
		}

		public override string determineName
		{
			get
			{
				return base.determineName;
			}
			set
			{
				// Keeps the pool's name in step with the loader's, since getAssetPool builds item
				// names from the pool's name.
				base.determineName = m_assetPool.determineName = value;
			}
		}

		public override cAssetPool assetPool
		{
			get
			{
				return m_assetPool;
			}
		}

		/// <summary>
		/// Setting a new binder releases the old one, releases and re-adds a reference on the own
		/// pool, and takes a reference on the new binder when it is not null. Items registered
		/// earlier are not added to the new binder.
		/// </summary>
		public override cAssetPool binderAssetPool
		{
			set
			{
				if (m_binderAssetPool != null)
				{
					m_binderAssetPool.release();
					m_binderAssetPool = null;
				}
				m_assetPool.release();
				m_assetPool.addReference();
				m_binderAssetPool = value;
				if (m_binderAssetPool != null)
				{
					m_binderAssetPool.addReference();
				}
			}
		}

		protected cAssetPoolItem getAssetPool(string name)
		{
			try
			{
				// Finds the item named by the pool name combined with the asset name. Errors are
				// logged and thrown again.
				var determineName = m_assetPool.determineName.combineToDiscrimination(name);
				return m_assetPool.find((x) => x.determineName.isSameDiscrimination(determineName));
			}
			catch (System.Exception e)
			{
				cDebug.LogError("GetAssetPool() ... " + name + " is find Failed! ... " + e.Message + ", " + e.Source + ", " + e.StackTrace);
				throw e;
			}
		}

		/// <summary>
		/// Wraps obj in a new pool item and adds it to the own pool and, if set, to the binder. A
		/// null obj or any failure is logged and null is returned instead of an exception.
		/// </summary>
		public cAssetPoolItem RegistAssetPool(Object obj, string name)
		{
			try
			{
				if (obj == null)
				{
					throw new System.NullReferenceException(" RegistAssetPool(obj=null)... name=" + name);
				}
				var item = new cAssetPoolItem(obj);
				m_assetPool.addItem(item, name);
				if (m_binderAssetPool != null)
				{
					m_binderAssetPool.addItem(item, name);
				}
				return item;
			}
			catch (System.Exception e)
			{
				cDebug.LogError("assetpool=" + determineName + ", assetname=" + name + ", " + e.Message + ", " + e.Source + ", " + e.StackTrace);
			}
			return null;
		}

		/// <summary>
		/// Turns a request into an enumerator that ends when the request is done, so it can be
		/// stepped by hand.
		/// </summary>
		private IEnumerator wait(AssetBundleRequest request)
		{
			while (!request.isDone)
			{
				yield return null;
			}
		}

		public override IEnumerator loadAssetsAsync(cWWW www, params string[] filenames)
		{
			// The section is held from here to the end of the method. A null filenames is replaced
			// by every asset name in the bundle.
			yield return cCriticalSectionManager.lockSection(eCriticalSection.AssetBundleRequest, true,
															"aAssetLoaderTypeAssetLoadEnabled.LoadAssetsAsync() ..." + filenames.ToStringArray());
			if (filenames == null)
			{
				filenames = getAllPrefabNames(www);
			}
			var index_max = filenames.Length;
			var index = 0;
			while (index < index_max)
			{
				var requestWaitList = new List<IEnumerator>();
				requestWaitList.Clear();
				var requestDict = new Dictionary<string, AssetBundleRequest>();
				requestDict.Clear();
				var count = 0;
				// At most ten names go into each batch, skipped ones included; e.g. 25 names give
				// batches of 10, 10 and 5.
				while (index < index_max)
				{
					string filename = filenames[index];
					// Empty names, duplicates within the batch, and names already pooled are
					// skipped. A name repeated in a later batch is found in the pool by then.
					if (!string.IsNullOrEmpty(filename) && filename != string.Empty && !requestDict.ContainsKey(filename))
					{
						var cachedItem = getAssetPool(filename);
						if (cachedItem == null)
						{
							try
							{
								var request = www.assetBundle.LoadAssetAsync(filename);
								requestDict.Add(filename, request);
								requestWaitList.Add(wait(request));
							}
							catch (System.Exception e)
							{
								cDebug.LogError(e.Message + " : filename = " + filename);
							}
						}
					}
					index++;
					count++;
					if (count >= 10)
					{
						break;
					}
				}
				// Steps the waiters and drops finished ones, yielding a frame per pass until none
				// remain.
				while (requestWaitList.Count > 0)
				{
					for (var i = 0; i < requestWaitList.Count; i++)
					{
						var loadWait = requestWaitList[i];
						if (!loadWait.MoveNext())
						{
							requestWaitList.RemoveAt(i);
						}
					}
					yield return null;
				}
				// Registration happens only after the whole batch is done; a null asset is logged
				// by RegistAssetPool and not pooled.
				foreach (var filename in requestDict.Keys)
				{
					var request = requestDict[filename];
					RegistAssetPool(request.asset, filename);
				}
			}
			cCriticalSectionManager.unlockSection(eCriticalSection.AssetBundleRequest);
		}

		public override IEnumerator loadAssetsFromResource(params string[] filenames)
		{
			foreach (string filename in filenames)
			{
				if (string.IsNullOrEmpty(filename) || filename == string.Empty)
				{
					continue;
				}
				string _path = string.Empty;
				// Directory loaders read from path itself, other loaders from path's directory;
				// e.g. path "ui/icon" gives "ui/" plus the file name.
				if (type == eLoadType.Directory)
				{
					_path = path.Trim('/');
				}
				else
				{
					_path = Path.GetDirectoryName(path).Trim('/');
				}
				var obj = aLoader.resourcesLoad<Object>(_path + "/" + filename);
				RegistAssetPool(obj, filename);
				// Loads one file per frame.
				yield return null;
			}
		}

		/// <summary>
		/// Binder items are removed and the binder reference dropped on every release call, not
		/// only the last. The own pool is freed only when the count reaches zero.
		/// </summary>
		public override int release()
		{
			if (m_binderAssetPool != null)
			{
				foreach (var item in m_assetPool)
				{
					m_binderAssetPool.removeItem(item);
				}
				m_binderAssetPool.release();
				m_binderAssetPool = null;
			}
			var refCount = base.release();
			if (refCount <= 0)
			{
				m_assetPool.release();
				m_assetPool = null;
			}
			return refCount;
		}
	}
}
