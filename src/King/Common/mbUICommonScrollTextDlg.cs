/*
 * Runs a scrolling text dialog as a coroutine. Exec sets the message, shows the object, plays its
 * mbUICommonDirection open effect, and waits for OnPressClose or the Escape key. It then plays the
 * close effect and hides the object once that has ended.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace King.Common
{
public class mbUICommonScrollTextDlg : MonoBehaviour {
	public Text m_Message = null;
	public ScrollRect m_ScrollRect = null;
	private bool m_isPressCloseBtn;


	// Use this for initialization
	void Awake () {
        m_isPressCloseBtn = false;
    }

    void OnEnable()
    {
    }

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

    }
	//閉じるボタンが押されたか
	public void OnPressClose(){
		m_isPressCloseBtn = true;
    }

	//文章の更新
	void SetText(string str){
		m_Message.text = str;
    }

	/// <summary>
	/// コルーチン実行
	/// </summary>
	/// <returns>The exec.</returns>
	/// <param name="str">String.</param>
	public IEnumerator Exec(string str){
		SetText (str);

		this.gameObject.SetActive (true);
		mbUICommonDirection dir = gameObject.GetComponent<mbUICommonDirection>();
		dir.startDirection (true);
		
		yield return null;
		
		TallaVio.AUSM.cSe.PlayOneShot(TallaVio.AUSM.eSeId.PUB_ui_window);
		
		//スクロール位置を先頭に戻す
		m_ScrollRect.verticalNormalizedPosition = 1f;

		while (true) {
			if (Input.GetKeyDown (KeyCode.Escape)) {
				// Escape is ignored while the open effect is still running.
				if(!dir.isRunDirection()){
					m_isPressCloseBtn = true;
				}
			}
			if(m_isPressCloseBtn){
				break;
			}
			yield return null;
        }
		// Cleared so the next Exec waits for a new close press.
		m_isPressCloseBtn = false;

		// true makes the direction deactivate the object itself when the close effect ends.
		dir.startDirection (false, true);
		yield return null;
		
		TallaVio.AUSM.cSe.PlayOneShot(TallaVio.AUSM.eSeId.PUB_ui_close);

		while (dir.isRunDirection()) {
			yield return null;
		}
		// Also covers a direction that did not run, such as one with a zero duration, which never
		// deactivates the object.
		this.gameObject.SetActive (false);
	}
}
}
