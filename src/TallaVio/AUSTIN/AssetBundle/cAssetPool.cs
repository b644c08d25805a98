/*
 * Keeps a reference-counted pool of cAssetPoolItem wrappers around Unity objects, and both pools
 * and items register themselves with cAssetBundleManager, so a manager instance must exist before
 * either is created. Items gain references through addItem and lose them through removeItem or
 * when the pool is released. flush drops items that have no references left. In additive mode, an
 * unreferenced item stays until three minutes have passed since its last update, or until a flush
 * is forced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TallaVio.AUSTIN.Referencer;
using TallaVio.AUSTIN.Development;
using TallaVio.AUSTIN.ExtensionMethod;
using Object = UnityEngine.Object;

namespace TallaVio.AUSTIN.AssetBundle
{
	public class cAssetPool : aReferenceObject, IEnumerable<cAssetPoolItem>
	{
		/// <summary>
		/// アセットプールアイテムの生存時間
		/// </summary>
		private static readonly TimeSpan assetPoolItemLifeSpan = new TimeSpan ( 0, 3, 0 );


		/// <summary>
		/// flush reuses this list: doomed items are collected first and removed afterwards, so
		/// m_assetPool is not changed while it is being indexed.
		/// </summary>
		private ArrayList m_flush_removeAssetPool = new ArrayList();
		private List<cAssetPoolItem> m_assetPool;

		public cAssetPool()
		{
			m_assetPool = new List<cAssetPoolItem>();
			// The pool starts with one reference, and that first reference registers it in the
			// manager's pool list.
			addReference();
		}

		/// <summary>
		/// アセットプールに追加モードで登録されるかどうか
		/// </summary>
		public bool additiveMode { get; set; }

		/// <summary>
		/// foreach ループ用ポインタ発行
		/// </summary>
		/// <returns></returns>
		public IEnumerator<cAssetPoolItem> GetEnumerator()
		{
			foreach ( var assetPool in m_assetPool )
			{
				yield return assetPool;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// インデックスアクセスのサポート
		/// </summary>
		/// <param name="i"></param>
		/// <returns></returns>
		public cAssetPoolItem this[int i]
		{
			get
			{
				return m_assetPool[i];
			}
		}

		public cAssetPoolItem find( string filename )
		{
			return m_assetPool.Find( x => x.determineName.isSameDiscrimination( filename ) );
		}

		public cAssetPoolItem find( Predicate<cAssetPoolItem> match )
		{
			return m_assetPool.Find( match );
		}

		public int count
		{
			get { return m_assetPool.Count; }
		}

		public void addItem( cAssetPoolItem item, string name )
		{
			// A duplicate item is not added a second time but still gains a reference. The name is
			// combined with the pool's determineName only when the item has no name yet.
			if ( m_assetPool.FindIndex( x => x == item ) < 0 )
			{
				m_assetPool.Add( item );
				if ( String.IsNullOrEmpty( item.determineName ) ) item.determineName = determineName.combineToDiscrimination( name );
			}
			item.addReference();
			// Additive mode only spreads from pool to item; an item that is already additive stays
			// so.
			if ( !item.additiveMode ) item.additiveMode = additiveMode;
		}

		public void removeItem( cAssetPoolItem item )
		{
			if ( m_assetPool.FindIndex( x => x == item ) >= 0 )
			{
				// Items that are not in this pool are ignored. An item that reaches zero in a
				// non-additive pool is eradicated and flushed out at once, and in an additive pool
				// it waits for the lifespan check.
				int count = item.release();
				if ( count <= 0 )
				{
					if ( !additiveMode )
					{
						item.eradication();
						flush();
					}
				}
			}
		}

		public override int addReference()
		{
			int count = base.addReference();
			if ( count == 1 ) cAssetBundleManager.getInstance().addAssetPoolList( this );
			return count;
		}

		private bool lifeSpanExhausted( cAssetPoolItem item )
		{
			return DateTime.UtcNow - item.lastUpdate > assetPoolItemLifeSpan;
		}

		public void flush( bool force = false )
		{
			ArrayList removeAssetPool = m_flush_removeAssetPool; removeAssetPool.Clear();
			for ( int i = 0; i < m_assetPool.Count; i++ )
			{
				cAssetPoolItem item = m_assetPool[i];
				int count = item.referenceCount;
				if ( count <= 0 )
				{
					removeAssetPool.Add( item );
				}
			}
			foreach ( cAssetPoolItem item in removeAssetPool )
			{
				if ( additiveMode )
				{
					// For example, an item released one minute ago stays, while one released four
					// minutes ago, or any item when force is true, is removed.
					if ( force || lifeSpanExhausted( item ) )
					{
						m_assetPool.Remove( item );
						item.flush();
					}
				}
				else
				{
					m_assetPool.Remove( item );
					// Leaving a non-additive pool unregisters an item from the manager only if the
					// item itself is not additive.
					if ( !item.additiveMode ) item.flush();
				}
			}
		}

		public override int release()
		{
			// At zero references, only the non-additive force flush runs, so the count never drops
			// below zero.
			if ( referenceCount > 0 )
			{
				int count = base.release();
				if ( count <= 0 )
				{
					if ( cAssetBundleManager.getInstance() != null ) cAssetBundleManager.getInstance().removeAssetPoolList( this );
					// Each item that still has references is released once, which handles the
					// single reference this pool gave it.
					for ( int i = 0; i < m_assetPool.Count; i++ )
					{
						var item = m_assetPool[i];
						if ( item.referenceCount > 0 ) item.release();
					}

					flush( true ); // force remove 
				}

				if ( !additiveMode )
				{
					// Non-additive pools force a flush on every release, so unreferenced items are
					// dropped even while the pool itself is still referenced.
					flush( true ); // force remove 
				}
				return count;
			}
			else
			{
				if ( !additiveMode )
				{
					flush( true ); // force remove 
				}

				return 0;
			}
		}
	}
	/// <summary>
	/// Wraps one Unity object with its own reference count and a timestamp. The timestamp is
	/// refreshed on addReference, release and any change to determineName, and the pool's lifespan
	/// check reads it.
	/// </summary>
	public class cAssetPoolItem : aReferenceObject
	{
		public cAssetPoolItem( Object obj )
		{
			this.obj = obj;
			// obj must be non-null, since its name is read here. The item is registered with the
			// manager right away.
			this.name = obj.name;
			lastUpdate = DateTime.UtcNow;
			cAssetBundleManager.getInstance().addAssetPoolItemList( this );
		}

		/// <summary>
		/// オブジェクト
		/// </summary>
		public Object obj { get; private set; }

		/// <summary>
		/// アセットプールに追加モードで登録されるかどうか
		/// </summary>
		public bool additiveMode { get; set; }

		/// <summary>
		/// 最終参照時刻
		/// </summary>
		public DateTime lastUpdate { get; private set; }

		/// <summary>
		/// オブジェクト名
		/// </summary>
		public string name { get; private set; }

		/// <summary>
		/// 参照時刻の更新
		/// </summary>
		public void update()
		{
			lastUpdate = DateTime.UtcNow;
		}

		public void eradication()
		{
			// Setting lastUpdate to tick zero makes any later lifespan check treat the item as
			// expired.
			lastUpdate = new DateTime( 0 );
		}

		public override string determineName
		{
			set
			{
				update();
				base.determineName = value;
			}
			get { return base.determineName; }
		}

		public override int addReference()
		{
			update();
			return base.addReference();
		}

		public override int release()
		{
			update();
			return base.release();
		}

		public void flush()
		{
			// The item is unregistered only when it has no references left and a manager still
			// exists; otherwise nothing happens.
			if ( referenceCount <= 0 && cAssetBundleManager.getInstance() != null ) cAssetBundleManager.getInstance().removeAssetPoolItemList( this );
		}
	}
}
