/*
 * Keeps a single persistent game manager that sets up sound, then waits for the cAustin instance
 * to report it is initialised. It then loads the fade canvas and parameter manager prefabs from
 * asset bundles, keeps them across scene loads, and has the parameter manager load all data. Other
 * code reaches it through getInstance and should wait for isInit to become true before using
 * FadeManager or ParamManager, which stay null until their prefabs are created.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using TallaVio.GoogleMobileAds;
using King.Common;
using King.Battle;

using TallaVio.AUSTIN;
using TallaVio.AUSTIN.AssetBundle;
using TallaVio.AUSM;

namespace King {
    public class mbGameManager : MonoBehaviour {

        //サウンドミキサー
        [SerializeField]
        public AudioMixer m_Mixer = null;


        static mbGameManager g_instance = null;

        //Fade
        private mbFadeManager m_FadeManager = null;

        //パラメータ
        private mbParamManager m_ParamManager = null;

        //オースチン
        private cAustin m_Austin = null;

        //初期化
        private bool m_isInit = false;

        //ads
        private mbAds m_ads = null;


        public static mbGameManager getInstance(){
            return g_instance;
        }

        public mbFadeManager FadeManager { get { return m_FadeManager; } }

        public mbParamManager ParamManager { get { return m_ParamManager; } }

        public cAustin Austin { get { return m_Austin; } }

        public bool isInit { get { return m_isInit; } }

        /// <summary>
        /// Fetched lazily from the cAustin object on first read, so it needs Initialize to have
        /// assigned m_Austin first; until an mbAds component is found, each read searches again.
        /// </summary>
        public mbAds ads {
            get {
                if (m_ads == null) {
                    m_ads = m_Austin.GetComponent<mbAds>();
                }

                return m_ads; 
            }
        }

        void Start(){
            //ゲームが終了するまで破棄しない
            DontDestroyOnLoad( this.gameObject );

            //サウンドの初期化
            if( m_Mixer != null ){
                cSound.Init( m_Mixer );
                cSoundSource.Init();
            }

            //初期化
            m_isInit = false;
            // Loading runs as a coroutine spread over frames, and isInit turns true only after
            // every step in Initialize has finished.
            StartCoroutine(Initialize());
        }

        private void Awake(){
            // Any later copy destroys itself so getInstance keeps returning the first instance and
            // its loaded data.
            if( g_instance != null ){
                Destroy( this.gameObject );
                return;
            }
            
            if( g_instance == null ){
                g_instance = this;
            }
            
            DontDestroyOnLoad( this.gameObject );

            //ターゲットフレームレートを設定
            Application.targetFrameRate = 60;
        }

        private void Update(){
            // Sound state is advanced once per frame here.
            cSound.Update();
        }

        private IEnumerator Initialize(){
            m_isInit = false;

            //Austin初期化
            m_Austin = cAustin.getInstance();

            //Austinの初期化が完了するまで待つ
            yield return new WaitUntil( () => m_Austin.isInitialize );

            //アセットバンドルマネージャ取得
            cAssetBundleManager abm = m_Austin.assetBundleManager;

            //Fadeを先に取りつける
            cAssetBundle ab_fade = abm.loadDirectory( "PrefabAssets/Common/", new string[]{ "UIFadeCanvas" } );
            yield return ab_fade;

            //Fadeを出現させ常時残しておく
            GameObject obj_fade = GameObject.Instantiate( ab_fade.getObjectFromName("UIFadeCanvas") ) as GameObject;
            obj_fade.SetActive( false );
            DontDestroyOnLoad( obj_fade );
            // getInstance is read right after Instantiate, so it depends on the new object's Awake
            // having registered itself before this line.
            m_FadeManager = mbFadeManager.getInstance();

            //ParamManagerも同様に残しておく
            cAssetBundle ab = abm.loadDirectory( "PrefabAssets/Common/", new string[]{ "UIParamManager" } );
            yield return ab;
            GameObject obj = GameObject.Instantiate( ab.getObjectFromName("UIParamManager") ) as GameObject;
            obj.SetActive( true );
            DontDestroyOnLoad( obj );
            m_ParamManager = mbParamManager.getInstance();

            //データロード
            yield return m_ParamManager.LoadParam();

            //初期化完了
            m_isInit = true;
        }
    }
}
