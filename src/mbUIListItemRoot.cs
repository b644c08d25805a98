/*
 * Each frame, shows or hides m_ShowRoot depending on whether m_ListItemRect overlaps the visible
 * area, both measured as world-space edges. The area is the assigned scroll view rect. Without
 * one, the fixed enableTop and enableBottom values are used, and they also serve as the right and
 * left edges. forceEnable keeps the item shown, and the horizontal test only runs once
 * CheckHorizontal has been set true.
 */
using UnityEngine;

public class mbUIListItemRoot : MonoBehaviour {
	//リストアイテムを非表示にするか判断するオブジェクトのだが、１つしか設定できないので親子構造でObjectを置いていく感じ
	//ぶっちゃけ、全体のリストアイテムにわたって場所が多少違っても良い感じなので、その場合は、共通のオブジェクトを０で
	//抱えておけばいいんですけどね
	[SerializeField]
	private GameObject m_ShowRoot;
	[SerializeField]
	private RectTransform m_ListItemRect;
	[SerializeField]
	private float enableTop = 1.4f;		// この値は、Cameraの位置に依存しているので、場所を移した場合はスクリーンセーフにかき換え必須
	[SerializeField]
	private float enableBottom = -1.4f;	// この値は、Cameraの位置に依存しているので、場所を移した場合はスクリーンセーフにかき換え必須
    [SerializeField]
    private bool forceEnable ;
	//水平方向のチェック
	private bool checkHorizontal;
	//水平方向のチェック
	public bool CheckHorizontal{ set{ checkHorizontal = value;}}
	private RectTransform m_ScrollViewRect;
	public RectTransform ScrollRect{ set{ m_ScrollViewRect=value;}}

	public GameObject GetListItemObject(){
		return m_ShowRoot;
	}

	public RectTransform GetListItemRect(){
		return m_ListItemRect;
	}

	void Update(){
		if( this.forceEnable ){
			if( this.m_ShowRoot.activeSelf == false ){
				this.m_ShowRoot.SetActive( true );
			}
			return;
		}

		float viewTop = enableTop;
		float viewBottom = enableBottom;
		float viewRight = enableTop;
		float viewLeft = enableBottom;

		if( m_ScrollViewRect != null ){
			Transform tr = m_ScrollViewRect.transform;
			float scaleY =tr.lossyScale.y;
			float posY = tr.position.y;
			// World edge = world position + local rect edge · lossyScale: a scroll view at y = 0
			// with rect yMin -300, yMax 300 and scale 0.01 spans -3 to 3.
			viewTop = posY + m_ScrollViewRect.rect.yMax * scaleY;
			viewBottom = posY + m_ScrollViewRect.rect.yMin * scaleY;

			float scaleX =tr.lossyScale.x;
			float posX = tr.position.x;
			viewLeft = posX + m_ScrollViewRect.rect.xMin * scaleX;
			viewRight = posX + m_ScrollViewRect.rect.xMax * scaleX;
		}

		// Without an item rect the root keeps its current state.
		if( m_ListItemRect != null ){
			Transform tr = m_ListItemRect.transform;
			float posY = tr.position.y;
			float scaleY = tr.lossyScale.y;
			float itemTop = posY + m_ListItemRect.rect.yMax * scaleY;
			float itemBottom = posY + m_ListItemRect.rect.yMin * scaleY;
			// Touching edges count as visible: an item whose bottom is exactly 3 in that view is
			// still shown.
			bool visibleY = ( viewBottom <= itemTop && itemBottom <= viewTop );
			if( checkHorizontal){
				float posX = tr.position.x;
				float scaleX = tr.lossyScale.x;
				float itemLeft = posX + m_ListItemRect.rect.xMin * scaleX;
				float itemRight = posX + m_ListItemRect.rect.xMax * scaleX;
				bool visibleX = ( viewLeft <= itemRight && itemLeft <= viewRight);
				visibleY = visibleY && visibleX;
			}
			// SetActive is only called when visibility actually changes.
			if( this.m_ShowRoot.activeSelf && visibleY == false ){
				// 非表示にする
				this.m_ShowRoot.SetActive( false );
			}else if( this.m_ShowRoot.activeSelf == false && visibleY ){
				// 表示する
				this.m_ShowRoot.SetActive( true );				
			}
		}
	}
}
