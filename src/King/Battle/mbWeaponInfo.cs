/*
 * Applies a unit's weapon look to its rig. changeWeapon resolves the unit's weapon through the
 * parameter manager to its form data. It then sets a uniform scale and swaps in the sprite mesh
 * loaded from the given asset bundle.
 */
#pragma warning disable 0219	// Remove warning about assigned but not used.
#pragma warning disable 0169	// Remove warning about unused functions.

using UnityEngine;

using TallaVio.AUSTIN;
using TallaVio.AUSTIN.AssetBundle;
using TallaVio.AUSTIN.Binary;

using TallaVio.MechanicsBuilder;
using King.Common;
using Anima2D;

namespace King.Battle
{
	// 武器情報
	public class mbWeaponInfo : MonoBehaviour
	{
		// スプライトメッシュインスタンス.
		public SpriteMeshInstance m_Mesh = null;

		// スケール変更Transform.
		public Transform m_ScaleRoot = null;

		// Use this for initialization
		void Start () {
		}
		
		// Update is called once per frame
		void Update () {
		}

		// 武器変更.
		public void changeWeapon( cUnitInfomation info, cAssetBundle abWeapon )
		{
			mbParamManager paramManager = mbGameManager.getInstance().ParamManager;
			if( paramManager == null ) return;

			// 装備データ取得.
			cEquipData ei = paramManager.GetEquipData( info.m_Weapon );

			// 見た目情報取得.
			cWeaponFormData fi = paramManager.GetWeaponFormData( ei );
			// Without form data nothing changes. The scale root and the mesh are each skipped on
			// their own when unassigned.
			if( fi == null ) return;

			// 対象が装備されている場合、リソースを入れ替え.
			{
				if( m_ScaleRoot != null )
				{
					// スケール変更.
					m_ScaleRoot.localScale = Vector3.one * fi._scale;
				}

				if( m_Mesh != null )
				{
					// メッシュ変更.
					m_Mesh.spriteMesh = abWeapon.getObjectFromName( fi._mesh + ".prefab" ) as SpriteMesh;
				}
			}
		}
	}
}
