/*
 * A serializable Unity asset holding a list of object references, exposed through assetList.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TallaVio.AUSTIN.AssetBundle
{
	public class cAssetBundleDependencies : ScriptableObject
	{
		[SerializeField]
		private List<Object> m_assetList; // アセットリストパスのリスト
		public List<Object> assetList { set { m_assetList = value; } get { return m_assetList; } }
	}
}
