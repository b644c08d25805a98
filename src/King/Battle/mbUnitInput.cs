/*
 * Runs one player battle unit each frame. The unit's HP and stats live in a cMyActorParams that is
 * created on first use. From them the unit picks a movement or action state and plays that state's
 * animation, often through a coroutine. Update checks in order: death, hit effects, priest heal
 * targeting, knockback, then dispatch on m_MoveState. The attack, heal, damage and death
 * coroutines write m_MoveState and poll it every frame, so they stop when another state replaces
 * theirs. SetUnitInfo must supply unit data before Update does anything. Damage and recovery
 * totals gathered here go to the home scene's battle data when the unit dies.
 */
using UnityEngine;
using TallaVio.MechanicsBuilder;
using King.Common;
using King.UI;
using King.Home;
using System.Collections;
using System.Collections.Generic;
using Anima2D;

namespace King.Battle
{
    //----------------------------------------------------------
    //      ユニットクラス
    //----------------------------------------------------------
    public class mbUnitInput : MonoBehaviour
    {
        /// <summary>
        /// Length in seconds of the alpha fade in DeadMotion; time / DEAD_INTERVAL runs from 0 to 1
        /// across it.
        /// </summary>
        private const float DEAD_INTERVAL = 0.1f;
        public const float LEFT_WALL = -426f;
        /// <summary>
        /// Upper bound of the x clamp in Move; the lower bound is m_LeftWall, not a constant.
        /// </summary>
        public const float RIGHT_WALL = 426f;

        /// <summary>
        /// SetRangeCollider rewrites its size.x and offset from Range in Start, so those inspector
        /// values do not survive into battle.
        /// </summary>
        [SerializeField]
        [Tooltip("攻撃範囲用コライダー")]
        public BoxCollider2D m_RangeCollider;

        /// <summary>
        /// SetIntervalCollider rewrites its size.x and offset from Interval in Start, in the same
        /// way as the range collider.
        /// </summary>
        [SerializeField]
        [Tooltip("射程用コライダー")]
        public BoxCollider2D m_IntervalCollider;

        /// <summary>
        /// Ally chosen by CheckHealWalk for this priest to heal. HealWalk walks toward it, and only
        /// a completed HealMotion clears it.
        /// </summary>
        private GameObject m_HealTarget;
        /// <summary>
        /// Smallest x the unit may reach in Move. Start sets it 20 units right of the enemy
        /// manager's front line, and reaching it forces Wait.
        /// </summary>
        private float m_LeftWall;
        /// <summary>
        /// HP seen on the previous Update. A drop below it triggers the hit effect. It is resynced
        /// to HP after every change, heals included.
        /// </summary>
        private int m_FrontHp = 0;
        /// <summary>
        /// Armor aura effect made in SetUnitInfo. Update moves it to the actor each frame, and
        /// DeadMotion destroys it.
        /// </summary>
        private GameObject m_Aura;
        /// <summary>
        /// Index of the next warrior combo motion, kept in the range 0 to AttackLV - 1 by the
        /// modulo in WaitUnit.
        /// </summary>
        private int m_AttackLoop;
        /// <summary>
        /// Unit data set by SetUnitInfo; while it is null, Update returns at once.
        /// </summary>
        private cUnitInfomation m_Info;
        private cMyActorParams m_Params;
        /// <summary>
        /// Allies currently within healing reach, kept free of duplicates and nulls by
        /// AddHealTarget and RemoveHealTarget. CheckHeal tests the heal target against this list.
        /// </summary>
        private List<GameObject> m_IntervalHeakTargetList = new List<GameObject>();
        /// <summary>
        /// Damage banked from AccDmg at each knockback and at death; TotalDamage adds the current
        /// AccDmg on top.
        /// </summary>
        private int m_TotalDamage;
        /// <summary>
        /// Sum of Int added for each heal cast in HealMotion.
        /// </summary>
        private int m_TotalRecavary;

        //initialize
        public bool m_IsStartWait = true;
        /// <summary>
        /// Current behaviour state. Writing the field directly, as most code here does, leaves the
        /// animation alone; the moveState setter also calls SetMotion.
        /// </summary>
        private eMoveState m_MoveState;

        /// <summary>
        /// Scene managers found once in Start with FindObjectOfType, then reused by Update and the
        /// coroutines.
        /// </summary>
        private mbUIBattle_EnemyMan m_EmemyMan;
        private mbUIBattle_EffectMan m_EffMan;
        private mbUIBattle_UnitMan m_UnitMan;
        private mbUIBattle_ShotMan m_ShotMan;

        /// <summary>
        /// Set by ResultMotion. Afterwards Update still handles death but skips everything else.
        /// </summary>
        private bool m_IsResult;        //リザルト演出中TRUE

        /// <summary>
        /// Set inside DeadMotion before its first yield, so the body runs at most once even if the
        /// coroutine is started again.
        /// </summary>
        private bool m_isDeadMotion;    // 死亡モーション中

        /// <summary>
        /// Builds the parameter object from this GameObject on first access and reuses it after
        /// that. Code that reads m_Params directly relies on this getter having run first.
        /// </summary>
        private cMyActorParams Params
        {
            get
            {
                if (m_Params == null)
                {
                    m_Params = new cMyActorParams(gameObject);
                }

                return m_Params;
            }
        }

        /*************************************************
         * 武器倍率取得(スキル倍率のスケール用)
         * 
         *************************************************/
        private float ScaleWeapon
        {
            get
            {
                // Stays 1 when the parameter manager or the weapon form data is missing, so
                // weapon-scaled effects keep their base size.
                float result = 1f;

                mbParamManager manager = mbGameManager.getInstance().ParamManager;
                if(manager != null)
                {
                    cEquipData data = manager.GetEquipData(m_Info.m_Weapon);
                    cWeaponFormData form = manager.GetWeaponFormData(data);
                    if(form != null)
                    {
                        result = form._scale;
                    }
                }

                return result;
            }
        }

        /*************************************************
         * 鎧倍率取得(スキル倍率のスケール用)
         * 
         *************************************************/
        private float ScaleArmor
        {
            get
            {
                // Same fallback to 1 as ScaleWeapon; Update applies the result to the aura's scale
                // every frame.
                float result = 1f;

                mbParamManager manager = mbGameManager.getInstance().ParamManager;
                if (manager != null)
                {
                    cEquipData data = manager.GetEquipData(m_Info.m_Armor);
                    cArmorFormData form = manager.GetArmorFormData(data);
                    if(form != null)
                    {
                        result = form._scale;
                    }
                }

                return result;
            }
        }

        /*************************************************
         * キャラクター段階数(1~3)取得
         * 
         *************************************************/
        private int AttackLV
        {
            get
            {
                // Stays 1 without unit data for this job and level. The value is the modulus of
                // the warrior combo and picks the meteor and heal tiers; values other than 2 or 3
                // use tier 1 there.
                int result = 1;

                mbParamManager manager = mbGameManager.getInstance().ParamManager;
                if (manager != null)
                {
                    cUnitData data = manager.GetUnitData(m_Info.m_Job, m_Info.m_Level);
                    if(data != null)
                    {
                        result = data._atkLevel;
                    }
                }

                return result;
            }
        }
        
        /// <summary>
        /// This and the stat properties that follow read straight through Params.
        /// </summary>
        public int MaxHP
        {
            get
            {
                return Params.MaxHP;
            }
        }

        public int Atk
        {
            get
            {
                return Params.Atk;
            }
        }

        public int Int
        {
            get
            {
                return Params.Int;
            }
        }

        public int Spd
        {
            get
            {
                return Params.Spd;
            }
        }

        public int Agl
        {
            get
            {
                return Params.Agl;
            }
        }

        public int Range
        {
            get
            {
                return Params.Range;
            }
        }

        public int Interval
        {
            get
            {
                return Params.Interval;
            }
        }

        public int DownRate
        {
            get
            {
                return Params.DownRate;
            }
        }

        public int HP
        {
            get
            {
                return Params.HP;
            }
        }

        public int AccDmg
        {
            get
            {
                return Params.AccDmg;
            }
        }

        /// <summary>
        /// Banked damage plus whatever AccDmg holds now. It reads m_Params, so Params must already
        /// have been created.
        /// </summary>
        public int TotalDamage
        {
            get
            {
                return m_TotalDamage + m_Params.AccDmg;
            }
        }

        public int TotalRecavary
        {
            get
            {
                return m_TotalRecavary;
            }
        }

        /// <summary>
        /// The setter stores the state and restarts its animation through SetMotion; the getter
        /// only reads the field.
        /// </summary>
        public eMoveState moveState
        {
            get
            {
                return m_MoveState;
            }
            set
            {
                m_MoveState = value;
                SetMotion();
            }
        }

        /// <summary>
        /// Resets the battle counters and flags, finds the managers, fixes the left wall from the
        /// enemy front line and sizes both colliders.
        /// </summary>
        void Start()
        {
            m_TotalDamage = 0;
            m_TotalRecavary = 0;
            m_isDeadMotion = false;

            m_IsResult = false;

            // Update stays idle past the death check until outside code clears this public flag;
            // Start always sets it back to true.
            m_IsStartWait = true;

            m_EffMan = FindObjectOfType(typeof(mbUIBattle_EffectMan)) as mbUIBattle_EffectMan;
            m_UnitMan = FindObjectOfType(typeof(mbUIBattle_UnitMan)) as mbUIBattle_UnitMan;
            m_ShotMan = FindObjectOfType(typeof(mbUIBattle_ShotMan)) as mbUIBattle_ShotMan;

            m_AttackLoop = 0;

            // The enemy manager's FrontLine fixes m_LeftWall just below. For example, a FrontLine
            // of -300 puts the wall at -280.
            m_EmemyMan = FindObjectOfType(typeof(mbUIBattle_EnemyMan)) as mbUIBattle_EnemyMan;
            //バトル開始時は防衛ラインよりちょっと右で立っている
            m_LeftWall = m_EmemyMan.FrontLine + 20f;

            // SetUnitInfo may already have chosen a state; only an unset None is replaced by Wait.
            if (m_MoveState == eMoveState.None)
                m_MoveState = eMoveState.Wait;

            //攻撃範囲用カスタムプロパティ
            SetRangeCollider();
            SetIntervalCollider();
        }

        /*************************************************
         * バトルリザルト演出実行
         * 
         *************************************************/
        public void ResultMotion()
        {
            // The state is written without SetMotion so the Win motion keeps playing. m_IsResult
            // then stops Update from driving movement or attacks.
            PlayMotion("Win");
            m_MoveState = eMoveState.Wait;
            m_IsResult = true;
        }

        /*************************************************
         * 共通更新処理
         * 
         *************************************************/
        void Update()
        {
            //バトル時
            if (m_Info == null)
                return;
            // Runs even during results or the start wait. Setting Dead before starting DeadMotion
            // keeps this branch from starting it again on later frames.
            if (HP <= 0)
            {
                if (m_MoveState != eMoveState.Dead)
                {
                    m_MoveState = eMoveState.Dead;
                    PlayMotion("Dead");
                    StartCoroutine(DeadMotion());
                }
                return;
            }

            if (m_IsResult)
            {
                return;
            }

            if (m_IsStartWait)
                return;


            // The aura follows the transform at GetChild(0).GetChild(0).GetChild(1) of the actor,
            // so it depends on that child order. It is raised 0.6 in local y and rescaled by
            // ScaleArmor each frame.
            if (m_Aura != null)
            {
                //オーラをぺしゃっとくっつけます
                var srcPos = Params.Actor.gameObject.transform.GetChild(0).GetChild(0).GetChild(1).position;
                m_Aura.transform.position = m_EffMan.CalculationEffPos(new Vector2(srcPos.x, srcPos.y));
                m_Aura.transform.localPosition = new Vector3(m_Aura.transform.localPosition.x,
                                                             m_Aura.transform.localPosition.y + 0.6f,
                                                             0f);

                //スケールを反映させます
                m_Aura.transform.localScale = Vector3.one * ScaleArmor;
            }

            //ヒットエフェクト
            if (m_FrontHp != HP)
            {
                // Only a drop in HP plays the hit effect and sound. The Damage2 flinch starts only
                // while waiting or walking, so it never interrupts attacks, heals or knockback.
                if (m_FrontHp > HP)
                {
                    //攻撃ヒットを表示
                    GameObject hitEff = m_EffMan.CreateEff(eEffKind.Hit, true);
                    Vector3 srcEffPos = Params.Actor.gameObject.transform.position;
                    hitEff.transform.position = m_EffMan.CalculationEffPos(new Vector2(srcEffPos.x, srcEffPos.y));
                    hitEff.transform.localPosition = new Vector3(hitEff.transform.localPosition.x, hitEff.transform.localPosition.y, 0);
                    TallaVio.AUSM.cSe.PlayOneShot(TallaVio.AUSM.eSeId.PUB_btl_hit);

                    if (m_MoveState == eMoveState.Wait
                        || m_MoveState == eMoveState.Walk
                        || m_MoveState == eMoveState.HealWalk)
                        StartCoroutine(DamageMotion2());
                }

                m_FrontHp = HP;
            }

            //回復距離処理
            if (CheckHealWalk(out m_HealTarget))
            {
                // CheckHealWalk has already written its pick into m_HealTarget through the out
                // parameter. Within reach the heal starts at once; otherwise the priest switches
                // to HealWalk, playing Run only when it comes from Wait.
                if (CheckHeal())
                {
                    m_MoveState = eMoveState.Heal;
                    StartCoroutine(HealMotion());
                }
                else
                {
                    if (m_MoveState == eMoveState.Wait)
                        PlayMotion("Run");
                    m_MoveState = eMoveState.HealWalk;
                }
            }

            //ノックバック判定
            if (Params.checkKnockBack())
            {
                // AccDmg is banked before KnockBack is called. The negative argument to Move adds
                // DownRate to x and pushes the unit right: x = -100 with DownRate 30 becomes -70,
                // capped at RIGHT_WALL.
                m_TotalDamage += m_Params.AccDmg;
                Params.KnockBack();
                Move(-m_Params.DownRate);
                StartCoroutine(DamageMotion());

                m_MoveState = eMoveState.KnockBack;
            }

            // Attack and heal states do nothing here because their coroutines drive them. Any
            // state not listed, such as None, falls back to Wait.
            switch (m_MoveState)
            {
                case eMoveState.Walk:
                    MoveUnit();
                    break;
                case eMoveState.KnockBack:
                    KnockBackUnit();
                    break;
                case eMoveState.Wait:
                    WaitUnit();
                    break;
                case eMoveState.HealWalk:
                    HealWalk();
                    break;
                case eMoveState.PhysicalAtk:
                case eMoveState.MagicalAtk1:
                case eMoveState.MagicalAtk2:
                case eMoveState.Heal:
                    break;
                default:
                    m_MoveState = eMoveState.Wait;
                    break;
            }

            // The parameter object's wait timer advances only on frames that reach this point; the
            // early returns above skip it.
            Params.updateWaitTime();
        }

        public string GetUnitName()
        {
            return m_Info.m_Name;
        }

        /*************************************************
         * ユニット設定
         *
         *************************************************/
        public void SetUnitInfo(cUnitInfomation info, eMoveState state = eMoveState.Wait)
        {
            // The state goes into the field, and SetMotion below plays its animation once Params
            // has been initialized from the info.
            m_Info = info;
            //バトルモードの時のみ状態変更を許可
            m_MoveState = state;
            Params.initialize(m_Info);
            // Starting m_FrontHp at the unit's HP keeps the first Update from treating the initial
            // value as a hit.
            m_FrontHp = m_Info.m_HP;
            SetMotion();

            //オーラ設定
            mbUIBattle_EffectMan man = FindObjectOfType(typeof(mbUIBattle_EffectMan)) as mbUIBattle_EffectMan;
            mbParamManager param = mbGameManager.getInstance().ParamManager;

            // No aura is made when the effect manager, the parameter manager or the armor form
            // data is missing.
            if (man != null && param != null)
            {
                cEquipData armor = param.GetEquipData(info.m_Armor);
                cArmorFormData data = param.GetArmorFormData(armor);
                if(data != null)
                {
                    // Aura colours not matched below keep the blue barrier.
                    eEffKind kind = eEffKind.BarrierBlue;
                    switch (data._aura)
                    {
                        case eAura.Blue:
                            kind = eEffKind.BarrierBlue;
                            break;
                        case eAura.Yellow:
                            kind = eEffKind.BarrierYellow;
                            break;
                        case eAura.Green:
                            kind = eEffKind.BarrierGreen;
                            break;
                        case eAura.Red:
                            kind = eEffKind.BarrierRed;
                            break;
                    }

                    m_Aura = man.CreateEff(kind, false);
                    var pos = Params.Actor.gameObject.transform.position;
                    m_Aura.transform.position = man.CalculationEffPos(new Vector2(pos.x, pos.y));
                    m_Aura.transform.localPosition = new Vector3(m_Aura.transform.localPosition.x,
                                                                 m_Aura.transform.localPosition.y,
                                                                 0f);
                }
            }
        }

        /*************************************************
         * ターゲット情報追加
         * 
         *************************************************/
        public void addTarget(GameObject obj)
        {
            // Forwards to Params; this class keeps no copy of the target lists.
            Params.addTarget(obj);
        }

        /*************************************************
         * ターゲット情報削除
         * 
         *************************************************/
        public void removeTarget(GameObject obj)
        {
            Params.removeTarget(obj);
        }

        /*************************************************
         * 射程用情報追加
         * 
         *************************************************/
        public void addIntervalTarget(GameObject obj)
        {
            // Forwards to Params, like addTarget.
            Params.addIntervalTarget(obj);
        }

        /*************************************************
         * 射程用情報削除
         * 
         *************************************************/
        public void removeIntervalTarget(GameObject obj)
        {
            Params.removeIntervalTarget(obj);
        }

        /*************************************************
         * 移動処理
         *
         * テキトーな画面端まで移動するだけ
         *
         *************************************************/
        private void Move(float x)
        {
            // A positive x moves the unit left. The result is clamped between m_LeftWall and
            // RIGHT_WALL, and landing exactly on m_LeftWall stops the unit in Wait. Example: wall
            // -280, x = -278 and a step of 5 give -283, which is clamped to -280, so Idle plays.
            Vector3 pos = transform.localPosition;
            pos.x = Mathf.Min(RIGHT_WALL, Mathf.Max(m_LeftWall, pos.x - x));

            if (pos.x == m_LeftWall)
            {
                m_MoveState = eMoveState.Wait;
                PlayMotion("Idle");
            }

            transform.localPosition = pos;
        }

        /*************************************************
         * 移動状態
         *
         *************************************************/
        private void MoveUnit()
        {
            // Speed is a percentage of mbUIBattle_UnitMan.WIDTH per 100. Spd 50 gives a velocity
            // of WIDTH * 0.005, and each call moves one sixtieth of it scaled by Time.timeScale,
            // so a timeScale of 0 halts walking.
            float rate = (float)Spd / 100f;
            float velocity = mbUIBattle_UnitMan.WIDTH * rate / 100f;
            Move(((velocity / 60f) * Time.timeScale));

            // Restores the default facing used while walking left, undoing any turn made in
            // HealWalk.
            SetHealWalkDirection(0f, -16f);

            // Stops walking and idles once checkMove reports that no further movement is wanted.
            if (Params.checkMove() == false)
            {
                m_MoveState = eMoveState.Wait;
                PlayMotion("Idle");
            }
        }

        /*************************************************
         * 待機状態
         *
         *************************************************/
        private void WaitUnit()
        {
            // Each job starts its attack coroutine when its check passes. StartCoroutine runs the
            // coroutine up to its first yield at once, so the attack parameters and state are
            // already set when this call goes on.
            switch (m_Info.m_Job)
            {
                case eUnitJob.Warrior:
                    if (Params.checkAtkPhysical())
                    {
                        // The combo step picks motion 1, 2 or 3, then m_AttackLoop advances modulo
                        // AttackLV. AttackLV 1 always repeats motion 1, 2 alternates motions 1 and
                        // 2, and 3 cycles 1, 2, 3.
                        switch (m_AttackLoop)
                        {
                            case 1:
                                StartCoroutine(PhysicalAtkMotion02());
                                break;
                            case 2:
                                StartCoroutine(PhysicalAtkMotion03());
                                break;
                            default:
                                StartCoroutine(PhysicalAtkMotion01());
                                break;
                        }
                        m_AttackLoop = ++m_AttackLoop % AttackLV;
                        Debug.Log("m_AttackLoop = " + m_AttackLoop.ToString());
                    }
                    break;
                case eUnitJob.Magician:
                    if (Params.checkAtkMagic())
                    {
                        StartCoroutine(MagicalAtk1Motion());
                    }
                    break;
                case eUnitJob.Priest:
                    if (Params.checkAtkMagic())
                    {
                        StartCoroutine(MagicalAtk2Motion());
                    }
                    break;
                default:
                    break;
            }

            // Starts walking only while there is room left of the unit; at m_LeftWall it stays
            // waiting.
            if (Params.checkMove())
            {
                if (transform.localPosition.x > m_LeftWall)
                {
                    m_MoveState = eMoveState.Walk;
                    PlayMotion("Run");
                }
            }
        }

        /*************************************************
         * ノックバック状態
         *
         *************************************************/
        private void KnockBackUnit()
        {
            // Stays in KnockBack until Params reports the knockback is over, then returns to Wait
            // without changing the animation here.
            if (Params.isKnockBacking() == false)
            {
                m_MoveState = eMoveState.Wait;
            }
        }

        /*************************************************
         * 攻撃範囲・射程用コライダーのサイズを変える
         *
         * 単位はパラメータの認識(36)
         * pixel = 24パラメータ * 1m / 1パラメータのピクセル数
         *************************************************/
        void SetRangeCollider()
        {
            if (m_RangeCollider == null)
            {
                return;
            }


            // The width is Range percent of WIDTH per 100, plus half this object's own collider
            // width. Range 200 and an own size.x of 40 give WIDTH * 0.02 + 20. The negative
            // half-width offset makes the box reach that far left from the unit's origin.
            var self = transform.GetComponent<BoxCollider2D>();
            float selfSize = self.size.x * 0.5f;

            float rate = (float)Range / 100f;
            //24 * 24pxうんぬん
            float width = mbUIBattle_UnitMan.WIDTH * rate / 100f;

            width = width + selfSize;

            var size = m_RangeCollider.size;
            size.x = width;
            m_RangeCollider.size = size;

            var colider = GetComponent<BoxCollider2D>();

            m_RangeCollider.offset = new Vector2(-(width * 0.5f), 0);

        }


        /// <summary>
        /// Same sizing as SetRangeCollider, driven by Interval instead of Range.
        /// </summary>
        void SetIntervalCollider()
        {
            if (m_IntervalCollider == null)
            {
                return;
            }


            var self = transform.GetComponent<BoxCollider2D>();
            float selfSize = self.size.x * 0.5f;

            float rate = (float)Interval / 100f;
            //24 * 24pxうんぬん
            float width = mbUIBattle_UnitMan.WIDTH * rate / 100f;

            width = width + selfSize;

            var size = m_IntervalCollider.size;
            size.x = width;
            m_IntervalCollider.size = size;

            var colider = GetComponent<BoxCollider2D>();

            m_IntervalCollider.offset = new Vector2(-(width * 0.5f), 0);
        }

        void SetCollider(float dis, BoxCollider2D coll)
        {
            if (coll == null)
            {
                return;
            }

            float rate = dis / 100f;
            //24 * 24pxうんぬん
            float width = mbUIBattle_UnitMan.WIDTH * rate / 100f;

            var size = m_RangeCollider.size;
            size.x = width;
            m_RangeCollider.size = size;

            var self = transform.GetComponent<RectTransform>();
            var colider = GetComponent<BoxCollider2D>();

            coll.offset = new Vector2(-((self.sizeDelta.x * 0.5f) + (width * 0.5f)), coll.offset.y);
        }

        /*************************************************
         * 状態に応じてモーションを自動設定
         *
         *************************************************/
        private void SetMotion()
        {
            // Does nothing without an Animator among the children, inactive ones included.
            // MagicalAtk1, MagicalAtk2 and unlisted states play Idle. The chosen state restarts
            // from time 0 on layer 0.
            Animator animator = GetComponentInChildren<Animator>(true);

            if (animator == null)
                return;

            
            string stateName = "Idle";
           
            switch (m_MoveState)
            {
                case eMoveState.Dead:
                    stateName = "Dead";
                    break;
                case eMoveState.Wait:
                    stateName = "Idle";
                    break;
                case eMoveState.Walk:
                    stateName = "Run";
                    break;
                case eMoveState.PhysicalAtk:
                    stateName = "Attack";
                    break;
                case eMoveState.MagicalAtk1:
                    break;
                case eMoveState.MagicalAtk2:
                    break;
            }

            animator.enabled = true;
            animator.Play(stateName, 0, 0f);
            
        }

        /*************************************************
         * モーションを指定して再生
         *
         *************************************************/
        private void PlayMotion(string stateName)
        {
            // Re-enables the animator, which DeadMotion disables, and restarts the named state
            // from its beginning even if it is already playing.
            Animator animator = GetComponentInChildren<Animator>(true);
            if (animator == null)
            {
                return;
            }

            animator.enabled = true;
            animator.Play(stateName, 0, 0f);
        }


        /*************************************************
         * 死亡
         * 
         *************************************************/
        private IEnumerator DeadMotion()
        {
            // Skips everything if an earlier run already set the flag below.
            if (m_isDeadMotion)
                yield break;

            // Marks this unit dead in the unit manager's shared info by matching m_ID, so the
            // game-over check that follows counts it.
            foreach (cUnitInfomation info in m_UnitMan.m_UnitInfo)
            {
                if (info.m_ID == m_Info.m_ID)
                {
                    info.m_HP = 0;
                    break;
                }
            }

            // It is game over when no entry in the shared list has HP above 0; only then is the
            // bomb button removed.
            bool isGameOver = true;
            for (int i = 0; i < m_UnitMan.m_UnitInfo.Length; i++)
            {
                if (m_UnitMan.m_UnitInfo[i].m_HP > 0)
                {
                    isGameOver = false;
                    break;
                }
            }

            if (isGameOver)
            {
                m_UnitMan.RemoveBombBtn();
            }

            //オーラは残さない
            if (m_Aura != null)
                Destroy(m_Aura);

            // Set before the first yield, so a second DeadMotion started later returns at once.
            m_isDeadMotion = true;


            Animator anim = GetComponentInChildren<Animator>(true);

            //モーションが始まるまで最低一フレーム待機
            yield return null;
            // After the one-frame wait the hit sound plays. The loop then holds until the Dead
            // motion is 90% through, and disabling the animator freezes that pose.
            TallaVio.AUSM.cSe.PlayOneShot(TallaVio.AUSM.eSeId.PUB_btl_hit);
            //90%再生みたいな
            while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.9f)
            {
                yield return null;
            }

            // Fades the alpha of every SpriteMeshInstance from 1 toward 0 over DEAD_INTERVAL
            // seconds of frame time: with 0.05 seconds elapsed, alpha is Lerp(1, 0, 0.5) = 0.5.
            anim.enabled = false;
            float time = 0f;
            SpriteMeshInstance[] spriteMesh = gameObject.GetComponentsInChildren<SpriteMeshInstance>();
            while (time <= DEAD_INTERVAL)
            {
                foreach (var sprite in spriteMesh){
                    Color col = sprite.color;
                    col.a = Mathf.Lerp(1f, 0, time / DEAD_INTERVAL);
                    sprite.color = col;
                }
                time += Time.deltaTime;
                yield return null;
            }


            TallaVio.AUSM.cSe.PlayOneShot(TallaVio.AUSM.eSeId.PUB_btl_death);

            // The Lose effect is shifted 0.5 right in local x from the actor's converted position.
            GameObject deathEff = m_EffMan.CreateEff(eEffKind.Lose, true);
            deathEff.transform.position = m_EffMan.CalculationEffPos(Params.Actor.gameObject.transform.position);
            deathEff.transform.localPosition = new Vector3(deathEff.transform.localPosition.x + 0.5f,
                                                           deathEff.transform.localPosition.y,
                                                           0f);

            // The AccDmg at death is banked before the totals are reported. Without BattleData,
            // nothing is reported, but the unit is still destroyed.
            m_TotalDamage += m_Params.AccDmg;

            if (mbSceneControllerHome.BattleData != null)
            {
                mbSceneControllerHome.BattleData.AddTotalDamage(m_TotalDamage);
                mbSceneControllerHome.BattleData.AddTotalRecovery(m_TotalRecavary);
            }
            
            //キャラクター削除
            Destroy(gameObject);
        }

        /*************************************************
         * 物理攻撃01
         * 
         *************************************************/
        private IEnumerator PhysicalAtkMotion01()
        {
            Debug.Log("PhysicalAtkMotion01 start " + Time.frameCount.ToString());

            // Params.PhysicalAtk and the Attack effect happen at once when WaitUnit starts this
            // coroutine, and the effect is scaled by ScaleWeapon.
            Params.PhysicalAtk();
            GameObject eff = m_EffMan.CreateEff(eEffKind.Attack, true);
            var effPos = Params.Actor.gameObject.transform.position;
            eff.transform.position = m_EffMan.CalculationEffPos(new Vector2(effPos.x, effPos.y));
            eff.transform.localScale = Vector3.one * ScaleWeapon;

            m_MoveState = eMoveState.PhysicalAtk;
            PlayMotion("Attack");

            // One frame passes so the animator has switched to the Attack state before its
            // normalizedTime is read.
            yield return null;

            Animator anim = GetComponentInChildren<Animator>(true);

            while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.3f)
            {
                // Until 30% of the motion, any state change, such as knockback, death or a switch
                // to Walk, cancels the attack and removes its effect before a shot exists.
                if (m_MoveState != eMoveState.PhysicalAtk)
                {
                    m_EffMan.DestroyEff(eff);
                    yield break;
                }
                yield return null;
            }

            // The slash sound plays at 30% even if the check below then cancels the attack.
            TallaVio.AUSM.cSe.PlayOneShot(TallaVio.AUSM.eSeId.PUB_btl_slash_rank1);

            if(m_MoveState == eMoveState.KnockBack
                || m_MoveState == eMoveState.Dead)
            {
                m_EffMan.DestroyEff(eff);
                yield break;
            }

            //ダメージ耐久処理
            {
                // The shot is parented to the effect with worldPositionStays false, so its
                // position is taken relative to the effect.
                GameObject shot = m_ShotMan.createShot(eShotKind.PhysicalShot, Params, false);
                shot.transform.SetParent(eff.transform, false);
            }

            while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                // After the shot only knockback ends the coroutine early; otherwise it returns to
                // Wait when the motion finishes.
                if (m_MoveState == eMoveState.KnockBack)
                {
                    yield break;
                }
                yield return null;
            }

            m_MoveState = eMoveState.Wait;
            Debug.Log("PhysicalAtkMotion01 end " + Time.frameCount.ToString());
        }

        /*************************************************
         * 物理攻撃02
         * 
         *************************************************/
        private IEnumerator PhysicalAtkMotion02()
        {
            // Same sequence as PhysicalAtkMotion01, using the Attack02 effect, the Attack2 motion
            // and the rank 2 slash sound.
            Debug.Log("PhysicalAtkMotion02 start " + Time.frameCount.ToString());
            Params.PhysicalAtk();
            GameObject eff = m_EffMan.CreateEff(eEffKind.Attack02, true);
            var effPos = Params.Actor.gameObject.transform.position;
            eff.transform.position = m_EffMan.CalculationEffPos(new Vector2(effPos.x, effPos.y));
            eff.transform.localScale = Vector3.one * ScaleWeapon;

            m_MoveState = eMoveState.PhysicalAtk;
            PlayMotion("Attack2");

            yield return null;

            Animator anim = GetComponentInChildren<Animator>(true);

            while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.3f)
            {
                if (m_MoveState != eMoveState.PhysicalAtk)
                {
                    m_EffMan.DestroyEff(eff);
                    yield break;
                }
                yield return null;
            }

            TallaVio.AUSM.cSe.PlayOneShot(TallaVio.AUSM.eSeId.PUB_btl_slash_rank2);

            if (m_MoveState == eMoveState.KnockBack
                || m_MoveState == eMoveState.Dead)
            {
                m_EffMan.DestroyEff(eff);
                yield break;
            }

            //ダメージ耐久処理
            {
                GameObject shot = m_ShotMan.createShot(eShotKind.PhysicalShot, Params, false);
                shot.transform.SetParent(eff.transform, false);
            }

            while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                if (m_MoveState == eMoveState.KnockBack)
                {
                    yield break;
                }
                yield return null;
            }

            m_MoveState = eMoveState.Wait;
            Debug.Log("PhysicalAtkMotion02 end " + Time.frameCount.ToString());
        }

        /*************************************************
         * 物理攻撃03
         * 
         *************************************************/
        private IEnumerator PhysicalAtkMotion03()
        {
            // Same sequence as PhysicalAtkMotion01, using the Attack03 effect, the Attack3 motion
            // and the rank 3 slash sound.
            Debug.Log("PhysicalAtkMotion03 start " + Time.frameCount.ToString());
            Params.PhysicalAtk();
            GameObject eff = m_EffMan.CreateEff(eEffKind.Attack03, true);
            var effPos = Params.Actor.gameObject.transform.position;
            eff.transform.position = m_EffMan.CalculationEffPos(new Vector2(effPos.x, effPos.y));
            eff.transform.localScale = Vector3.one * ScaleWeapon;

            m_MoveState = eMoveState.PhysicalAtk;
            PlayMotion("Attack3");

            yield return null;

            Animator anim = GetComponentInChildren<Animator>(true);

            while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.3f)
            {
                if (m_MoveState != eMoveState.PhysicalAtk)
                {
                    m_EffMan.DestroyEff(eff);
                    yield break;
                }
                yield return null;
            }

            TallaVio.AUSM.cSe.PlayOneShot(TallaVio.AUSM.eSeId.PUB_btl_slash_rank3);

            if (m_MoveState == eMoveState.KnockBack
                || m_MoveState == eMoveState.Dead)
            {
                m_EffMan.DestroyEff(eff);
                yield break;
            }

            //ダメージ耐久処理
            {
                GameObject shot = m_ShotMan.createShot(eShotKind.PhysicalShot, Params, false);
                shot.transform.SetParent(eff.transform, false);
            }
            while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                if (m_MoveState == eMoveState.KnockBack)
                {
                    yield break;
                }
                yield return null;
            }

            m_MoveState = eMoveState.Wait;
            Debug.Log("PhysicalAtkMotion03 end " + Time.frameCount.ToString());
        }

        /*************************************************
         * 魔法攻撃01
         * 
         *************************************************/
        private IEnumerator MagicalAtk1Motion()
        {
            // The attack parameters are spent at the start. The effects and the shot appear only
            // once the motion reaches 50%, and a state change before then cancels the cast without
            // any shot.
            Params.MagicAtk1();
            m_MoveState = eMoveState.MagicalAtk1;
            PlayMotion("Attack");

            yield return null;


            Animator anim = GetComponentInChildren<Animator>(true);

            while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.5f)
            {
                if (m_MoveState != eMoveState.MagicalAtk1)
                {
                    yield break;
                }
                yield return null;
            }

            // Casting effect near the caster, shifted 0.75 left and 0.8 up in local space and
            // scaled by ScaleWeapon.
            GameObject eff = m_EffMan.CreateEff(eEffKind.Call, true);
            var effPos = Params.Actor.gameObject.transform.position;

            eff.transform.position = m_EffMan.CalculationEffPos(new Vector2(effPos.x, effPos.y));
            eff.transform.localPosition = new Vector3(eff.transform.localPosition.x - 0.75f,
                                                      eff.transform.localPosition.y + 0.8f,
                                                      0f);
            eff.transform.localScale = Vector3.one * ScaleWeapon;

            //隕石効果
            eEffKind kind_meteor = eEffKind.Meteor;
            eShotKind skind_meteor = eShotKind.Magic1Shot_s;
            // AttackLV picks the meteor effect, the shot size and the sound. Level 1, and any
            // value other than 2 or 3, keeps the small meteor.
            switch (AttackLV)
            {
                case 1:
                default:
                    TallaVio.AUSM.cSe.PlayOneShot(TallaVio.AUSM.eSeId.PUB_btl_meteo_rank1);
                    break;
                case 2:
                    kind_meteor = eEffKind.Meteor02;
                    skind_meteor = eShotKind.Magic1Shot_m;
                    TallaVio.AUSM.cSe.PlayOneShot(TallaVio.AUSM.eSeId.PUB_btl_meteo_rank2);
                    break;
                case 3:
                    kind_meteor = eEffKind.Meteor03;
                    skind_meteor = eShotKind.Magic1Shot_l;
                    TallaVio.AUSM.cSe.PlayOneShot(TallaVio.AUSM.eSeId.PUB_btl_meteo_rank3);
                    break;
            }

            GameObject eff2 = m_EffMan.CreateEff(kind_meteor, true);
            //エフェクトが実際の位置にあるキャラよりさらに右(敵パーティの奥)に着弾する
            Vector3 finishPos = m_Params.GetNearTargetPos(Params.Actor.gameObject.transform.position);
            // For example, a nearest target at x 100 puts the impact at x 315 before
            // CalculationEffPos converts it.
            finishPos.x += 215;
            eff2.transform.position = m_EffMan.CalculationEffPos(new Vector2(finishPos.x, finishPos.y));
            TallaVio.AUSM.cSe.PlayOneShot(TallaVio.AUSM.eSeId.PUB_btl_meteo_hit);

            //ダメージ処理生成
            {
                // The shot rides on the meteor effect; SetParent keeps its world position here,
                // and PlayMeteor runs the two together.
                GameObject shot = m_ShotMan.createShot(skind_meteor, Params, false);
                shot.transform.SetParent(eff2.transform);
                m_EffMan.PlayMeteor(eff2, shot);
            }

            while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.98f)
            {
                // A state change before 98% of the motion ends the coroutine without setting Wait
                // or playing Idle.
                if (m_MoveState != eMoveState.MagicalAtk1)
                {
                    yield break;
                }
                yield return null;
            }

            m_MoveState = eMoveState.Wait;
            PlayMotion("Idle");
        }

        /*************************************************
         * 魔法攻撃02
         * 
         *************************************************/
        private IEnumerator MagicalAtk2Motion()
        {
            // Same timing as MagicalAtk1Motion: parameters at the start, beam and shot at 50%, and
            // a return to Wait at 98% unless the state has changed.
            Params.MagicAtk2();
            m_MoveState = eMoveState.MagicalAtk2;
            PlayMotion("Attack");

            yield return null;

            Animator anim = GetComponentInChildren<Animator>(true);

            while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.5f)
            {
                if (m_MoveState != eMoveState.MagicalAtk2)
                {
                    yield break;
                }
                yield return null;
            }

            // The beam starts at the caster and carries the Magic2 shot, parented with
            // worldPositionStays false before PlayBeam runs them.
            GameObject eff = m_EffMan.CreateEff(eEffKind.Beam, false);
            var effPos = Params.Actor.gameObject.transform.position;
            eff.transform.position = m_EffMan.CalculationEffPos(new Vector2(effPos.x, effPos.y));

            GameObject eff2 = m_EffMan.CreateEff(eEffKind.Call, true);
            eff2.transform.position = m_EffMan.CalculationEffPos(new Vector2(effPos.x, effPos.y));
            eff2.transform.localPosition = new Vector3(eff2.transform.localPosition.x - 0.65f, eff2.transform.localPosition.y + 0.4f, 0f);
            eff2.transform.localScale = Vector3.one * ScaleWeapon;

            TallaVio.AUSM.cSe.PlayOneShot(TallaVio.AUSM.eSeId.PUB_btl_beam);

            //ダメージ処理
            GameObject shot = m_ShotMan.createShot(eShotKind.Magic2Shot, Params, false);
            shot.transform.SetParent(eff.transform, false);
            m_EffMan.PlayBeam(eff, shot);

            while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.98f)
            {
                if (m_MoveState != eMoveState.MagicalAtk2)
                {
                    yield break;
                }
                yield return null;
            }

            m_MoveState = eMoveState.Wait;
            PlayMotion("Idle");
        }

        /*************************************************
         * 回復開始
         * 
         *************************************************/
        private IEnumerator HealMotion()
        {
            // Idle plays while the heal timer runs; the Heal motion starts only once the heal is
            // actually spent.
            PlayMotion("Idle");

            // Stays in Heal until the heal cooldown allows it, and gives up once anything else,
            // such as a knockback, has replaced Heal. The target is then re-checked, since it may
            // have died while waiting.
            while (Params.checkHeal() == false)
            {
                yield return null;
                if (m_MoveState != eMoveState.Heal)
                {
                    yield break;
                }
            }



            // Gives up if the chosen ally was destroyed or died during the wait.
            if (m_HealTarget == null || m_HealTarget.GetComponent<mbUnitInput>().HP <= 0)
            {
                m_MoveState = eMoveState.Wait;
                PlayMotion("Idle");
                yield break;
            }

            // Params.HealTarget is taken from the ally's cMbActor before Heal runs.
            // m_TotalRecavary grows by Int for each heal, whatever HP the target actually regains.
            Params.HealTarget = m_HealTarget.GetComponent<cMbActor>();
            Params.Heal();
            m_TotalRecavary += m_Params.Int;
            PlayMotion("Heal");

            yield return null;


            Animator anim = GetComponentInChildren<Animator>(true);

            // The effects and the shot wait until 50% of the Heal motion; a state change before
            // then cancels them.
            while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.5f)
            {
                if (m_MoveState != eMoveState.Heal)
                {
                    yield break;
                }
                yield return null;
            }

            // The target may die or be destroyed mid-motion; Unity's null check catches the latter.
            if (Params.HealTarget == null || Params.HealTarget.GetComponent<mbUnitInput>().HP <= 0)
            {
                m_MoveState = eMoveState.Wait;
                PlayMotion("Idle");
                yield break;
            }

            GameObject eff = m_EffMan.CreateEff(eEffKind.Call, true);
            var pos = Params.Actor.gameObject.transform.position;
            eff.transform.position = m_EffMan.CalculationEffPos(new Vector2(pos.x, pos.y));

            //座標調整する
            if (transform.localRotation == Quaternion.identity)
            {
                //画面左向きは取っても遠くから飛ばす
                eff.transform.localPosition = new Vector3(eff.transform.localPosition.x - 0.55f,
                                                          eff.transform.localPosition.y + 1f,
                                                          0f);
            }
            else
            {
                //右向きはちょい後ろから飛ばす
                eff.transform.localPosition = new Vector3(eff.transform.localPosition.x + 0.15f,
                                                          eff.transform.localPosition.y + 1f,
                                                          0f);
            }

            eff.transform.localScale = Vector3.one * ScaleWeapon;

            // AttackLV picks the heal effect and sound tier; values other than 2 or 3 use tier 1.
            eEffKind kind_heal = eEffKind.Heal;
            switch (AttackLV)
            {
                case 1:
                default:
                    kind_heal = eEffKind.Heal;
                    TallaVio.AUSM.cSe.PlayOneShot(TallaVio.AUSM.eSeId.PUB_btl_heal_rank1);
                    break;
                case 2:
                    kind_heal = eEffKind.Heal02;
                    TallaVio.AUSM.cSe.PlayOneShot(TallaVio.AUSM.eSeId.PUB_btl_heal_rank2);
                    break;
                case 3:
                    kind_heal = eEffKind.Heal03;
                    TallaVio.AUSM.cSe.PlayOneShot(TallaVio.AUSM.eSeId.PUB_btl_heal_rank3);
                    break;
            }

            //回復エフェクトをつくってできるならaddchildしたいけど…
            GameObject eff2 = m_EffMan.CreateEff(kind_heal, true);
            // The heal effect sits on the target, 0.5 below it in local y, while the heal shot is
            // parented to the caster's effect.
            pos = Params.HealTarget.transform.position;
            eff2.transform.position = m_EffMan.CalculationEffPos(new Vector2(pos.x, pos.y));
            eff2.transform.localPosition = new Vector3(eff2.transform.localPosition.x,
                                                       eff2.transform.localPosition.y - 0.5f,
                                                       0f);

            //ダメージ処理
            GameObject hit = m_ShotMan.createShot(eShotKind.HealShot, Params, false);
            hit.transform.SetParent(eff.transform, false);


            while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                if (m_MoveState != eMoveState.Heal)
                {
                    yield break;
                }
                yield return null;
            }

            // Only a completed heal clears m_HealTarget, which lets CheckHealWalk pick a fresh
            // ally on the next frame.
            m_HealTarget = null;
            m_MoveState = eMoveState.Wait;
            PlayMotion("Idle");
        }

        /// <summary>
        /// Only priests in Wait, Walk or HealWalk search; otherwise the result is false and target
        /// stays the current m_HealTarget. The threshold starts at half HP and drops to the current
        /// target's HP fraction when that target is alive and lower. A sibling then replaces it
        /// only with a strictly lower fraction: with the target at 0.4, an ally at 0.3 takes over,
        /// but one at 0.45 does not.
        /// </summary>
        private bool CheckHealWalk(out GameObject target)
        {
            target = m_HealTarget;
            if (m_Info.m_Job != eUnitJob.Priest)
            {
                return false;
            }

            switch(m_MoveState)
            {
                case eMoveState.Wait:
                case eMoveState.Walk:
                case eMoveState.HealWalk:
                    break;
                default :
                    return false;
            }

            float ratio = 0.5f;
            mbUnitInput unit = null;
            if(m_HealTarget != null)
            {
                unit = m_HealTarget.GetComponent<mbUnitInput>();
                if (unit != null && unit.HP > 0)
                {
                    float current = (float)unit.HP / (float)unit.MaxHP;
                    if (current < ratio)
                    {
                        ratio = current;
                    }
                }
            }
            
            // Looks at every active mbUnitInput under this unit's parent; this unit is among them,
            // hence the self skip.
            mbUnitInput[] inputs = transform.parent.GetComponentsInChildren<mbUnitInput>();
            foreach (var input in inputs)
            {
                if (input == this)
                {
                    continue;
                }

                //死亡状態は回復対象ではない
                if (input.HP <= 0)
                {
                    continue;
                }

                float current = (float)input.HP / (float)input.MaxHP;
                if (current < ratio)
                {
                    ratio = current;
                    target = input.gameObject;
                }
            }

            

            // True whenever a target is set. That can be the previous m_HealTarget kept from the
            // start of the call, and HealMotion re-checks its HP.
            return (target != null);
        }
        
        /// <summary>
        /// True when the heal target is among the allies in reach. With no target it is false,
        /// since AddHealTarget never stores null.
        /// </summary>
        public bool CheckHeal()
        {
            return m_IntervalHeakTargetList.Contains(m_HealTarget);
        }

        /// <summary>
        /// Walks the priest along x toward m_HealTarget at the same speed as MoveUnit, facing the
        /// direction of travel, and switches to Heal as soon as the target is in reach.
        /// </summary>
        private void HealWalk()
        {
            //回復対象がいなくなっていた時は解除する
            if(m_HealTarget == null)
            {
                m_MoveState = eMoveState.Wait;
                SetHealWalkDirection(0f, -16f);
                return;
            }

            float rate = (float)Spd / 100f;
            float velocity = mbUIBattle_UnitMan.WIDTH * rate / 100f;

            // With the target to the right, the unit turns 180 degrees and passes a negative step
            // so Move increases x. An equal x means no step this frame.
            if (transform.localPosition.x < m_HealTarget.transform.localPosition.x)
            {
                SetHealWalkDirection(180f, 0f);
                Move(-((velocity / 60f) * Time.timeScale));
            }
            else if (transform.localPosition.x > m_HealTarget.transform.localPosition.x)
            {
                SetHealWalkDirection(0f, -16f);
                Move((velocity / 60f) * Time.timeScale);
            }

            if (CheckHeal())
            {
                m_MoveState = eMoveState.Heal;
                StartCoroutine(HealMotion());
            }
        }

        /// <summary>
        /// Sets the facing by Y rotation and moves the first child's local z to posZ; callers pair
        /// 180 with 0 and 0 with -16. HealMotion reads the identity rotation as facing left.
        /// </summary>
        private void SetHealWalkDirection(float eulerY, float posZ)
        {
            transform.localRotation = Quaternion.Euler(0f, eulerY, 0f);
            var pos = transform.GetChild(0).localPosition;
            pos.z = posZ;
            transform.GetChild(0).localPosition = pos;
        }

        /// <summary>
        /// Plays the knockback damage motion and waits for it plus 0.5 seconds without changing
        /// m_MoveState; KnockBackUnit ends that state separately.
        /// </summary>
        private IEnumerator DamageMotion()
        {
            //攻撃側も使うモーションだから名前が違うの
            string mot = m_Info.m_Job == eUnitJob.Warrior ? "damage" : "Damage";

            PlayMotion(mot);

            yield return null;

            Animator anim = GetComponentInChildren<Animator>(true);

            while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                yield return null;
            }

            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// Hit flinch used while waiting or walking. At 30% it restores Run if the unit is still
        /// moving, and otherwise leaves the current animation alone.
        /// </summary>
        private IEnumerator DamageMotion2()
        {
            PlayMotion("Damage2");

            yield return null;

            Animator anim = GetComponentInChildren<Animator>(true);

            while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.3f)
            {
                yield return null;
            }

            if (m_MoveState == eMoveState.Walk
                || m_MoveState == eMoveState.HealWalk)
            {
                PlayMotion("Run");
            }
        }

        /// <summary>
        /// Ignores null and non-priests, and adds each ally only once.
        /// </summary>
        public void AddHealTarget(GameObject obj)
        {
            if (obj == null) return;
            if (m_Info.m_Job != eUnitJob.Priest) return;

            if (m_IntervalHeakTargetList.Contains(obj) == false)
            {
                m_IntervalHeakTargetList.Add(obj);
            }
        }

        /// <summary>
        /// Removing an object that is not in the list leaves the list unchanged.
        /// </summary>
        public void RemoveHealTarget(GameObject obj)
        {
            if (obj == null) return;
            m_IntervalHeakTargetList.Remove(obj);
        }
    }
}
