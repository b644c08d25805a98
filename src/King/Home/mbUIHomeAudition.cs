/*
 * Drives a home-screen panel for browsing a list of candidate units and hiring them. SetUp stores
 * the unit array, resets the cursor and hire count, and fills both info panels with the first
 * unit. The caller then runs ExecAudition as a coroutine, which checks each frame the button flags
 * that the OnPress callbacks raise. A hire is confirmed through the shared dialog and then
 * recorded and saved. Browsing animates a second info panel, m_Info2, as a sliding overlay over
 * the main one. Flags are cleared after each handled action, so one press is acted on once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using King.Common;
using TallaVio.AUSM;

namespace King.Home
{
    public class mbUIHomeAudition : MonoBehaviour
    {
        /// <summary>
        /// Default length of m_ThumbSpriteList; the sprite shown for a unit is picked by
        /// unit.GetThumbSpriteNum(), so that value must stay below the array's length.
        /// </summary>
        private const int THUMB_SPRITE_MAX = 6;

        public Text m_MoneyTxt;
        public Text m_UnitCountTxt;

        public Image m_ThumbImg;
        public Sprite[] m_ThumbSpriteList = new Sprite[THUMB_SPRITE_MAX];
        public GameObject m_NewObj;
        public Text m_LvTxt;
        public Text m_NameTxt;
        public Text m_JobTxt;
        public Text m_AtkTxt;
        public Text m_INTTxt;
        public Text m_HPTxt;
        public Text m_EmployTxt;
        public Text m_WeaponNameTxt;
        public Text m_ArmorNameTxt;
        public Text m_HobbyTxt;
        public Text m_SkillTxt;
        public Text m_UnitNumTxt;
        public GameObject m_AdoptionObj;
        // 雇用ボタン
        public Button m_AdoptionBtn;

        public GameObject m_LeftBtnObj;

        /// <summary>
        /// Overlay panel that holds either the outgoing or the incoming unit during a slide; it is
        /// kept inactive between transitions.
        /// </summary>
        public GameObject m_Info2;
        public Image m_ThumbImg2;
        public Text m_LvTxt2;
        public Text m_NameTxt2;
        public Text m_JobTxt2;
        public Text m_AtkTxt2;
        public Text m_INTTxt2;
        public Text m_HPTxt2;
        public Text m_EmployTxt2;
        public Text m_WeaponNameTxt2;
        public Text m_ArmorNameTxt2;
        public Text m_HobbyTxt2;
        public Text m_SkillTxt2;
        public Text m_UnitNumTxt2;
        public GameObject m_AdoptionObj2;
        /// <summary>
        /// Indexed by m_CurrentIndex throughout ExecAudition, so it must be non-empty before the
        /// loop runs.
        /// </summary>
        private Common.cUnit[] m_UnitList;

        /// <summary>
        /// Cursor into m_UnitList; left and right presses wrap it at both ends.
        /// </summary>
        private int m_CurrentIndex;
        /// <summary>
        /// Cap on hires for this session, passed to SetUp; m_EmployCount counts hires made so far
        /// against it.
        /// </summary>
        private int m_RemainCount;
        private int m_EmployCount;
        /// <summary>
        /// Raised by the OnPress callbacks and read and cleared by ExecAudition.
        /// </summary>
        private bool m_isPressAdoptionBtn;
        private bool m_isPressTopBtn;
        private bool m_isPressLeftBtn;
        private bool m_isPressRightBtn;

        public Common.cUnit[] UnitList
        {
            get { return m_UnitList; }
            set { m_UnitList = value; }
        }

        public bool isPressAdoptionBtn
        {
            get { return m_isPressAdoptionBtn; }
            set { m_isPressAdoptionBtn = value; }
        }

        public bool isPressTopBtn
        {
            get { return m_isPressTopBtn; }
            set { m_isPressTopBtn = value; }
        }

        public bool isPressLeftBtn
        {
            get { return m_isPressLeftBtn; }
            set { m_isPressLeftBtn = value; }
        }

        public bool isPressRightBtn
        {
            get { return m_isPressRightBtn; }
            set { m_isPressRightBtn = value; }
        }

        /// <summary>
        /// Clears every pending press so that a flag handled in one loop pass is not acted on again
        /// in the next frame.
        /// </summary>
        public void ResetButton()
        {
            m_isPressAdoptionBtn = false;
            m_isPressTopBtn = false;
            m_isPressLeftBtn = false;
            m_isPressRightBtn = false;

        }

        void Awake()
        {
            ResetButton();
        }

        void OnEnable()
        {

            // Restarts the left button's current animator state from its midpoint (normalized time
            // 0.5) each time the panel is enabled; an Animator must exist under m_LeftBtnObj, or
            // anim is null and the call throws.
            var anim = m_LeftBtnObj.GetComponentInChildren<Animator> ();
            anim.Play (anim.GetCurrentAnimatorStateInfo (0).shortNameHash, -1, 0.5f);

        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// The button callbacks only raise flags; the matching work runs in ExecAudition on its
        /// next pass.
        /// </summary>
        public void OnPressAdoption()
        {
            m_isPressAdoptionBtn = true;
        }

        public void OnPressTop()
        {
            m_isPressTopBtn = true;
        }

        public void OnPressLeft()
        {
            m_isPressLeftBtn = true;
        }

        public void OnPressRight()
        {
            m_isPressRightBtn = true;
        }

        public void UpdateMoneyText(int money)
        {
            m_MoneyTxt.text = money.ToString();
        }

        public void UpdateUnitCountText(int count, int max)
        {
            mbParamManager pm = mbGameManager.getInstance().ParamManager;
            // Below the cap the normal fraction text is used, at or above it the red variant: 9 of
            // 10 uses CommonFraction, 10 of 10 uses CommonFractionRed.
            string key = count < max ? "CommonFraction" : "CommonFractionRed";
            m_UnitCountTxt.text = string.Format(pm.GetLocalizeText(key), count, max);
        }

        /// <summary>
        /// Fills the main panel from m_UnitList[index]; the shown number is index + 1, so index 0
        /// reads "1". The new marker is hidden, and an already employed unit shows the stamp object
        /// and gets a disabled hire button.
        /// </summary>
        private void SetUnitInfo(int index)
        {
            Common.cUnit unit = m_UnitList[index];
            Common.cEquip weapon = unit.Weapon;
            Common.cEquip armor = unit.Armor;

            m_ThumbImg.sprite = m_ThumbSpriteList[unit.GetThumbSpriteNum()];
            m_LvTxt.text = "Lv" + unit.Level;
            m_NameTxt.text = unit.Name;
            m_JobTxt.text = unit.JobName;
            m_AtkTxt.text = unit.FixdATK.ToString();
            m_INTTxt.text = unit.FixdINT.ToString();
            m_HPTxt.text = unit.FixdHP.ToString();
            m_EmployTxt.text = unit.EmployCost() + "G";
            m_WeaponNameTxt.text = GetEquiptext(unit.Weapon);
            m_ArmorNameTxt.text = GetEquiptext(unit.Armor);
            m_HobbyTxt.text = GetHobbySkillText(unit.HobbyState);
            m_SkillTxt.text = GetHobbySkillText(unit.SkillState);
            m_UnitNumTxt.text = (index + 1).ToString();
            m_NewObj.SetActive(false);
            m_AdoptionObj.SetActive(unit.isEmploy);
            m_AdoptionBtn.interactable = !unit.isEmploy;

        }

        /// <summary>
        /// Fills the same fields on the overlay panel and then deactivates it; callers reactivate
        /// m_Info2 when they need it for a slide.
        /// </summary>
        private void SetUnitInfo2(int index)
        {
            Common.cUnit unit = m_UnitList[index];
            Common.cEquip weapon = unit.Weapon;
            Common.cEquip armor = unit.Armor;

            m_ThumbImg2.sprite = m_ThumbSpriteList[unit.GetThumbSpriteNum()];
            m_LvTxt2.text = "Lv" + unit.Level;
            m_NameTxt2.text = unit.Name;
            m_JobTxt2.text = unit.JobName;
            m_AtkTxt2.text = unit.FixdATK.ToString();
            m_INTTxt2.text = unit.FixdINT.ToString();
            m_HPTxt2.text = unit.FixdHP.ToString();
            m_EmployTxt2.text = unit.EmployCost() + "G";
            m_WeaponNameTxt2.text = GetEquiptext(unit.Weapon);
            m_ArmorNameTxt2.text = GetEquiptext(unit.Armor);
            m_HobbyTxt2.text = GetHobbySkillText(unit.HobbyState);
            m_SkillTxt2.text = GetHobbySkillText(unit.SkillState);
            m_UnitNumTxt2.text = (index + 1).ToString();
            m_Info2.SetActive(false);
            m_AdoptionObj2.SetActive(unit.isEmploy);
        }

        /// <summary>
        /// Must run before ExecAudition. It sets the session state and shows unit 0 on both panels,
        /// so the overlay already matches the main panel.
        /// </summary>
        public void SetUp(King.Common.cUnit[] unit_list, int remain_count)
        {
            mbParamManager pm = mbGameManager.getInstance().ParamManager;
            m_UnitList = unit_list;
            m_CurrentIndex = 0;
            m_RemainCount = remain_count;
            m_EmployCount = 0;

            ResetButton();
            SetUnitInfo(m_CurrentIndex);
            SetUnitInfo2(m_CurrentIndex);
            UpdateMoneyText(pm.Player.Money);
            UpdateUnitCountText(pm.Player.GetUnitList(false).Count, cPlayer.UNIT_LIST_MAX);
        }

        /// <summary>
        /// Handles at most one action per loop pass, checked in the order hire, right, left, top;
        /// Escape is treated as the top button. Leaving the loop plays this object's closing
        /// direction and waits for it to finish.
        /// </summary>
        public IEnumerator ExecAudition(mbUICommonConfirmDlg common_dlg)
        {
            mbParamManager pm = mbGameManager.getInstance().ParamManager;

            UpdateMoneyText(pm.Player.Money);
            UpdateUnitCountText(pm.Player.GetUnitList(false).Count, cPlayer.UNIT_LIST_MAX);

            while (true)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    m_isPressTopBtn = true;
                }

                if (isPressAdoptionBtn)
                {
                    Common.cUnit unit = m_UnitList[m_CurrentIndex];

                    // Once m_EmployCount reaches m_RemainCount, only the HomeAuditionConfirmText2
                    // notice is shown; with a cap of 2, the third hire attempt gets the notice.
                    if (m_EmployCount < m_RemainCount)
                    {
                        // The cost must be strictly below the player's money: a cost of 500
                        // against 500 money takes the warning branch.
                        if (unit.EmployCost() < pm.Player.Money)
                        {
                            string mes = string.Format(pm.GetLocalizeText("HomeAuditionConfirmText"), unit.Name, unit.EmployCost());
                            // Waits for the dialog to close; isSelectYes is read only after that.
                            yield return common_dlg.Exec(true, mes);

                            if (common_dlg.isSelectYes)
                            {
                                cSe.PlayOneShot(eSeId.PUB_home_money);

                                // The unit is handed to the player's EmployUnit, then the hire
                                // count is raised for the session cap.
                                pm.Player.EmployUnit(unit, true, true);
                                m_EmployCount++;

                                // The button and stamp follow unit.isEmploy after EmployUnit, so
                                // the same unit cannot be confirmed again from this panel.
                                m_AdoptionBtn.interactable = !unit.isEmploy;

                                m_AdoptionObj.SetActive(unit.isEmploy);
                                // The stamp animator is enabled only for this playback and is
                                // disabled again once it reaches its end.
                                Animator anim = m_AdoptionObj.GetComponent<Animator>();
                                anim.enabled = true;

                                UpdateMoneyText(pm.Player.Money);
                                UpdateUnitCountText(pm.Player.GetUnitList(false).Count, cPlayer.UNIT_LIST_MAX);

                                // record
                                pm.Record.SetRecord(Common.eRecord.TotalEmployUnitLvMax, unit.Level);
                                // The running hire count is increased by reading the stored value
                                // and adding one. Save runs after both records are written, so
                                // they are stored together with the hire.
                                pm.Record.SetRecord(Common.eRecord.TotalEmployUnitCount
                                    , pm.Record.GetRecord(Common.eRecord.TotalEmployUnitCount) + 1);
                                // save
                                pm.SaveData.Save();

                                // Waits until the stamp state reaches normalized time 1. The stamp
                                // sound plays once, on the first frame past 0.6, and isSe keeps it
                                // from repeating.
                                bool isSe = false;
                                while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
                                {
                                    if (!isSe)
                                    {
                                        if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.6f)
                                        {
                                            cSe.PlayOneShot(eSeId.PUB_home_stamp);
                                            isSe = true;
                                        }
                                    }
                                    yield return null;
                                }
                                anim.enabled = false;
                            }
                        }
                        else
                        {
                            string mes = string.Format(pm.GetLocalizeText("HomeAuditionConfirmWarningText"), unit.Name, unit.EmployCost());
                            yield return common_dlg.Exec(false, mes);
                        }
                    }
                    else
                    {
                        string mes = string.Format(pm.GetLocalizeText("HomeAuditionConfirmText2"));
                        yield return common_dlg.Exec(false, mes);
                    }

                    // Clears the flags for every outcome, including a declined dialog or either
                    // warning.
                    ResetButton();
                }
                else if (isPressRightBtn)
                {
                    // Advances the cursor and wraps past the end: with 5 units, index 4 becomes 0.
                    m_CurrentIndex++;

                    if (m_CurrentIndex > m_UnitList.Length - 1)
                    {
                        m_CurrentIndex = 0;
                    }

                    // The overlay still holds the old unit and copies the main panel's stamp
                    // state. The main panel is switched to the new unit underneath before the
                    // overlay slides away.
                    m_Info2.SetActive(true);
                    m_AdoptionObj2.SetActive(m_AdoptionObj.activeSelf);
                    SetUnitInfo(m_CurrentIndex);
                    Common.mbUICommonDirection dir = m_Info2.GetComponent<Common.mbUICommonDirection>();
                    dir.setDirectionParam(Common.mbUICommonDirection.eDirectionType.スライド, Common.mbUICommonDirection.eDirectionType.スライド, -1);
                    dir.startDirection(false, true, true);
                    yield return null;

                    while (dir.isRunDirection())
                    {
                        yield return null;
                    }

                    // After the slide the overlay is refilled with the current unit, which also
                    // deactivates it again.
                    SetUnitInfo2(m_CurrentIndex);
                    ResetButton();
                }
                else if (isPressLeftBtn)
                {
                    // Moves the cursor back and wraps below zero: with 5 units, index 0 becomes 4.
                    m_CurrentIndex--;

                    if (m_CurrentIndex < 0)
                    {
                        m_CurrentIndex = m_UnitList.Length - 1;
                    }

                    // Here the overlay gets the new unit and slides in over the main panel, which
                    // still shows the old one. Once the slide finishes, the main panel is updated
                    // and the overlay is hidden.
                    SetUnitInfo2(m_CurrentIndex);
                    m_Info2.SetActive(true);
                    Common.mbUICommonDirection dir = m_Info2.GetComponent<Common.mbUICommonDirection>();
                    dir.startDirection(true, false, true);
                    yield return null;

                    while (dir.isRunDirection())
                    {
                        yield return null;
                    }

                    SetUnitInfo(m_CurrentIndex);
                    m_Info2.SetActive(false);
                    ResetButton();
                }
                else if (isPressTopBtn)
                {
                    // The top button, or Escape, ends the browsing loop.
                    break;
                }

                // One loop pass per frame, so button flags set by UI events are seen on the next
                // pass.
                yield return null;
            }

            // Plays this panel's closing direction and waits for it. The flags are cleared
            // afterwards so that a later run starts with no pending press.
            Common.mbUICommonDirection script = gameObject.GetComponent<Common.mbUICommonDirection>();
            script.startDirection(false, true, true);

            while (script.isRunDirection())
            {
                yield return null;
            }

            ResetButton();
        }

        // 装備のテキスト設定
        string GetEquiptext(Common.cEquip equip)
        {
            // With no equipment, the label for id 0 (key WeaponName_00000) is returned. Weapons
            // show ATK for warriors and INT for magicians and priests, with
            // HomeAuditionParamFormat. Armor shows HP with HomeAuditionParamFormat2.
            mbParamManager pm = mbGameManager.getInstance().ParamManager;

            if (equip == null)
            {
                return pm.GetLocalizeText(string.Format("WeaponName_{0:D5}", 0));
            }

            string format = string.Empty;
            string param_num = string.Empty;

            if (equip.EquipType == Common.eEquipType.Weapon)
            {
                switch (equip.Job)
                {
                    case Common.eUnitJob.Warrior:
                        param_num = GetParamNumText(equip.ATK);
                        break;
                    case Common.eUnitJob.Magician:
                    case Common.eUnitJob.Priest:
                        param_num = GetParamNumText(equip.INT);
                        break;
                    default:
                        param_num = string.Empty;
                        break;
                }
                format = pm.GetLocalizeText("HomeAuditionParamFormat");
            }
            else if (equip.EquipType == Common.eEquipType.Armor)
            {
                param_num = GetParamNumText(equip.HP);
                format = pm.GetLocalizeText("HomeAuditionParamFormat2");
            }
            else
            {
                // 他はありえないのでそのまま返す
                return equip.Name;
            }

            // An empty number means the plain name: this happens for other jobs and for stats
            // outside 1 to 99, where GetParamNumText returns empty.
            if (param_num == string.Empty)
            {
                return equip.Name;
            }

            return string.Format(format, equip.Name, param_num);
        }

        // スキルのテキスト設定
        string GetHobbySkillText(Common.cHobbySkill hobby_skill)
        {
            // Only one bonus is shown, the first that applies in the order ATK, INT, HP, speed,
            // then a negative agility value. The name key pads the ID to three digits: ID 7
            // becomes Profile_007.
            mbParamManager pm = mbGameManager.getInstance().ParamManager;
            string param_string = string.Empty;
            if (hobby_skill._atk > 0)
            {
                param_string = "腕+" + GetParamNumText(hobby_skill._atk);
            }
            else if (hobby_skill._int > 0)
            {
                param_string = "知+" + GetParamNumText(hobby_skill._int);
            }
            else if (hobby_skill._hp > 0)
            {
                param_string = "体+" + GetParamNumText(hobby_skill._hp);

            }
            else if (hobby_skill._spd > 0)
            {
                param_string = "走力UP";
            }
            else if (hobby_skill._agl < 0)
            {
                param_string = "攻速UP";
            }

            string format = pm.GetLocalizeText("HomeAuditionParamFormat3");
            string name = pm.GetLocalizeText(string.Format("Profile_{0:000}", hobby_skill.ID));
            // With no applicable bonus, the localized name is returned without the format.
            if (param_string == string.Empty)
            {
                return name;
            }

            return string.Format(format, name, param_string);
        }

        // 数値の文字列を返す
        string GetParamNumText(int value)
        {
            // Left-pads the number for column alignment: 5 becomes "   5" and 42 becomes "  42".
            // Zero, negatives and values of 100 or more give an empty string.
            string ans = string.Empty;
            if (value > 0)
            {
                string add_string = string.Empty;
                if (value < 10)
                {
                    add_string = "   " + value;
                }
                else if (value < 100)
                {
                    add_string = "  " + value;
                }
				ans = add_string;
            }
            return ans;
        }
    }
}
