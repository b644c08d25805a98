using System;
using TallaVio.AUSTIN.ExtensionMethod;

namespace TallaVio.AUSTIN.AssetBundle
{
	public sealed partial class cAssetBundle
	{
		/// <summary>
		/// 読み込みキャッシュデータを名称で取得.
		/// 読み込み中、プールに無い、または型が違う時は null が返ります.
		/// </summary>
		/// <param name="name">名称(.prefab は有っても無くても良い)</param>
		/// <returns>T</returns>
		public T getObjectFromName<T>(String name) where T : UnityEngine.Object
		{
			if (isLoading || assetPool == null)
			{
				return null;
			}
			cAssetPoolItem data = assetPool.find(a => CSString.isSameDiscrimination(name, a.obj));
			if (data == null)
			{
				return null;
			}
			// The entry is updated even when the cast below fails and null comes back.
			data.update();
			return data.obj as T;
		}
	}
}
