/*
 * Persistent MonoBehaviour singleton that boots the asset bundle system. Awake initializes the
 * debug, definition, utility and critical-section modules in order. It then creates the asset
 * bundle, coroutine and debug-output managers and starts the asset bundle manager's initialize
 * routine on this behaviour. Each created manager is kept in a list so dispose can release them
 * together, and reboot runs dispose and then Awake again. Update pumps the global yield slicer and
 * the thread-safe debug log every frame.
 */
using System;
using TallaVio.AUSTIN.AssetBundle;
using TallaVio.AUSTIN.Coroutine;
using TallaVio.AUSTIN.Development;
using TallaVio.AUSTIN.Utility;
using System.Collections.Generic;
using UnityEngine;
using TallaVio.AUSTIN.ExtensionMethod;

namespace TallaVio.AUSTIN
{
    /// <summary>
    /// AssetBundle管理
    /// </summary>
    public class cAustin : MonoBehaviour, iDisposable
    {
        /// <summary>
        /// AssetBundle管理
        /// </summary>
        public cAustin()
        {
        }

        public static cAustin getInstance()
        {
            return g_instance;
        }

        /// <summary>
        /// AssetBundleの制御クラス
        /// </summary>
        public cAssetBundleManager assetBundleManager { get; private set; }

        /// <summary>
        /// コルーチンの制御クラス
        /// </summary>
        public cCoroutineManager coroutineManager { get; private set; }

        public void setListner(aAustinListner listner)
        {
            m_listner = listner;
        }

        public aAustinListner getListner()
        {
            if(m_listner == null)
            {
                // Callers must call setListner first; an unset listener throws rather than
                // returning null.
                throw new Exception("Astin Listner not initialized!");
            }
            return m_listner;
        }

        /// <summary>
        /// 初期化済み？
        /// </summary>
        public bool isInitialize
        {
            get
            {
                // Reads the asset bundle manager, so Awake must have run first.
                return (assetBundleManager.isInitialize);
            }
        }
        
        /// <summary>
        /// Passed to the cAssetBundleManager constructor in Awake. As a public field, Unity can set
        /// it in the Inspector.
        /// </summary>
        public bool m_isEditorUsed;
        /// <summary>
        /// Set only at the end of a successful Awake and cleared by dispose.
        /// </summary>
        private static cAustin g_instance = null;

        private List<iDisposable> m_disposableList = new List<iDisposable>();
        private aAustinListner m_listner;
        
        /// <summary>
        /// 初期化処理
        /// </summary>
        private void Awake()
        {
            //===========================================================
            // 既に削除済みの場合は何もしない
            //===========================================================
            if (disposed)
            {
                // Lets reboot re-enter Awake only after it has reset disposed.
                return;
            }

            //===========================================================
            // すでにインスタンスが存在する場合、新しく生成された物は削除する
            //===========================================================
            if (g_instance != null)
            {
                // A duplicate destroys its own GameObject. Its OnDestroy sees that g_instance is
                // not itself, so the live instance is left intact.
                Destroy(gameObject);
                return;
            }

            //===========================================================
            // 消えないように設定
            //===========================================================
            DontDestroyOnLoad(gameObject);

            //===========================================================
            // デバックの初期化
            //===========================================================
            cDebug.initialize();

            //===========================================================
            // 定義ファイルの読み込み
            //===========================================================
            cDefine.initialize();

            //===========================================================
            // AssetBundleのユーティリティクラスを初期化
            //===========================================================
            cAssetBundleUtility.initialize(true);

            //===========================================================
            // クリティカルセクション機能を初期化
            //===========================================================
            cCriticalSectionManager.initialize();

            //===========================================================
            // AssetBundleの管理を行うクラスを生成
            //===========================================================
            assetBundleManager = new cAssetBundleManager(m_isEditorUsed);
            // The list order sets the dispose order: asset bundle manager, then coroutine manager,
            // then debug output.
            m_disposableList.Add(assetBundleManager);

            //===========================================================
            // コルーチンの制御クラスを生成
            //===========================================================
            coroutineManager = new cCoroutineManager(this);
            // Must exist before the startCoroutine call below, which goes through the coroutine
            // manager's static instance hosted on this behaviour.
            m_disposableList.Add(coroutineManager);

            //===========================================================
            // デバック用ログ出力
            //===========================================================
            m_debugout = new TallaVio.AUSTIN.Development.cDebugOut();
            m_disposableList.Add(m_debugout);

            //===========================================================
            // 初期化を開始する
            //===========================================================
            cCoroutineManager.startCoroutine(assetBundleManager.initialize());

            //===========================================================
            // シングルトンに格納
            //===========================================================
            g_instance = this;

            // Turns off Unity's GUILayout pass for this behaviour.
            useGUILayout = false;
        }
        
        /// <summary>
        /// 削除済み？
        /// </summary>
        public bool disposed { get; private set; }

        /// <summary>
        /// 削除
        /// </summary>
        public void dispose()
        {
            //===========================================================
            // 既に削除済みの場合は何もしない
            //===========================================================
            if (disposed)
            {
                return;
            }

            foreach (var disposable in m_disposableList)
            {
                // Disposing the coroutine manager stops every coroutine on this behaviour,
                // including the asset bundle initialize routine.
                disposable.dispose();
            }

            m_disposableList.Clear();

            //===========================================================
            // シングルトンから削除
            //===========================================================
            g_instance = null;
                       
            disposed = true;
        }

        /// <summary>
        /// 再起動
        /// </summary>
        public void reboot()
        {
            dispose();
            // disposed must be reset before Awake, whose first check returns early while it is
            // set.
            disposed = false;
            Awake();
        }

        //For Debug
        private TallaVio.AUSTIN.Development.cDebugOut m_debugout;

        private void OnDestroy()
        {
            // Only the registered instance disposes; a destroyed duplicate never created any
            // managers.
            if(g_instance == this)
            {
                dispose();
            }
        }

        private void Update()
        {
            // Runs every frame on Unity's main thread, where cThreadSafeDebugLog receives the
            // cDebug calls made from other threads.
            cYieldSlicer.globalSlicer.sync();
            cThreadSafeDebugLog.GetInstance().Update();
        }
    }
}
