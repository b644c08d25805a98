/*
 * Drives a full-screen fade by animating the alpha of one Image on a persistent canvas kept as a
 * single instance. Fade-in takes the image from transparent to opaque and leaves the canvas shown,
 * while fade-out goes from opaque to transparent and then hides it. isFadePlaying stays true while
 * either coroutine runs, so callers can wait on it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class mbFadeManager : MonoBehaviour {
    static mbFadeManager g_instance = null;
    public Image m_FadeImage = null;
    private float m_FadeAlpha = 0.0f;
    private bool m_isFadePlaying = false;

    public static mbFadeManager getInstance(){
        return g_instance;
    }

    public bool isFadePlaying { get { return m_isFadePlaying; } }

    private void Awake(){
        if( g_instance != null ){
            Destroy( this.gameObject );
            return;
        }
        
        if( g_instance == null ){
            g_instance = this;
        }
        
        DontDestroyOnLoad( this.gameObject );
    }

    public IEnumerator PlayFadeIn( float duration ){
        //CanvasのカメラとSortingLayerの設定を行う
        Camera cam = Camera.allCameras[0];
        foreach( Camera tmp in Camera.allCameras ){
            if( cam.depth < tmp.depth ){
                cam = tmp;
            }
        }
        this.gameObject.GetComponent<Canvas>().worldCamera = cam;
        this.gameObject.GetComponent<Canvas>().sortingLayerID = SortingLayer.NameToID( "Most" );

        m_FadeImage.color = new Color( m_FadeImage.color.r, m_FadeImage.color.g, m_FadeImage.color.b, 0.0f );

        this.gameObject.SetActive( true );
        m_isFadePlaying = true;
        float time = 0.0f;
        // The do-while waits at least one frame before changing alpha; with duration 0.5 and 0.2
        // seconds elapsed, alpha is 0.4.
        do{
            yield return null;

            time += Time.deltaTime;
            m_FadeAlpha = Mathf.Lerp( 0.0f, 1.0f, time / duration );

            m_FadeImage.color = new Color( m_FadeImage.color.r, m_FadeImage.color.g, m_FadeImage.color.b, m_FadeAlpha );
        }while( time < duration );

        // Alpha is set exactly to 1 at the end, so the image stays fully opaque after the loop.
        m_FadeAlpha = 1.0f;
        m_FadeImage.color = new Color( m_FadeImage.color.r, m_FadeImage.color.g, m_FadeImage.color.b, m_FadeAlpha );
        m_isFadePlaying = false;
    }

    public IEnumerator PlayFadeOut( float duration ){
        // Unlike fade-in, this uses the first camera in Camera.allCameras without comparing
        // depths.
        this.gameObject.GetComponent<Canvas>().worldCamera = Camera.allCameras[0];
        this.gameObject.GetComponent<Canvas>().sortingLayerID = SortingLayer.NameToID( "Most" );

        m_FadeImage.color = new Color( m_FadeImage.color.r, m_FadeImage.color.g, m_FadeImage.color.b, 1.0f );

        this.gameObject.SetActive( true );
        m_isFadePlaying = true;
        float time = 0.0f;
        do{
            yield return null;

            time += Time.deltaTime;
            m_FadeAlpha = Mathf.Lerp( 1.0f, 0.0f, time / duration );

            m_FadeImage.color = new Color( m_FadeImage.color.r, m_FadeImage.color.g, m_FadeImage.color.b, m_FadeAlpha );
        }while( time < duration );

        m_FadeAlpha = 0.0f;
        m_isFadePlaying = false;

        // Hiding the canvas ends the fade so it no longer covers the screen.
        this.gameObject.SetActive( false );
    }
}
