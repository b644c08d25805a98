/*
 * Shows one party member as a job icon and level, and hides itself when that member slot is null.
 */
using UnityEngine;
using UnityEngine.UI;
using King.Common;

namespace King.Home
{
    public class mbUIHomeWorldUnit : MonoBehaviour
    {
        public Sprite[] m_JobIconList = new Sprite[(int)eUnitJob.Max];  //!< ジョブのアイコンイメージリスト

        public Image m_IconImage;                       //!< ユニットアイコンイメージ
        public Text m_LvText;                           //!< レベルテキスト

        private cUnit m_Unit;                           //!< ユニット

        private void Start()
        {
        }
        private void Update()
        {
        }

        /// <summary>
        /// ユニットが設定されたときの表示処理
        /// </summary>
        /// <param name="unit">ユニット</param>
        public void SetUnit(cUnit unit)
        {
            m_Unit = unit;
            if (m_Unit == null)
            {
                this.gameObject.SetActive(false);
                return;
            }
            this.gameObject.SetActive(true);

            // The icon is picked by the job's enum value from a list sized to eUnitJob.Max.
            m_IconImage.sprite = m_JobIconList[(int)unit.Job];

            m_LvText.text = m_Unit.Level.ToString();
            // Dead units show their level in red.
            m_LvText.color = m_Unit.isDead ? Color.red : Color.white;
        }
    }
}
