/*
 * Base controller for a battle unit. SetData loads the unit's parameters and instantiates its
 * visual prefab as a child. Initialize then wires up the animator, attack marker and renderer and
 * starts the attack interval. Callers drive the state field, pause flag and interval timer. The
 * action methods are empty virtual hooks, while OnAttack forwards the animation hook to
 * BattleManager.
 */
using UnityEngine;

namespace LORBEVIA
{
    public class UnitController : MonoBehaviour
    {
        [SerializeField]
        protected SortOrderSetter orderSetter;

        public enum UnitState
        {
            OnAppearance,
            WaitInterval,
            WaitAction,
            OnAction,
            Dead,
            Win
        }

        /// <summary>
        /// Starts in WaitInterval, and Initialize resets it there on every SetData.
        /// </summary>
        protected UnitState currentState = UnitState.WaitInterval;
        protected UnitAnimator unitAnimator;
        protected bool isEnemy;
        protected float intervalTimer;

        protected CharacterUnit unitParam;
        protected BattleManager manager;
        protected BattleEvent battle;
        protected GameObject unitObject;
        protected bool isPause;
        protected TargetMarker attackMarker;
        protected SpriteRenderer unitRenderer;
        

        public bool IsEnemy
        {
            get { return isEnemy; }
        }

        public CharacterUnit UnitParam
        {
            get { return unitParam; }
        }

        public BattleManager Manager
        {
            set { manager = value; }
        }

        public GameObject UnitObject
        {
            get { return unitObject; }
        }

        public UnitAnimator Animator
        {
            get { return unitAnimator; }
        }

        public SpriteRenderer UnitRenderer
        {
            get { return unitRenderer; }
        }

        public float IntervalTimer
        {
            get { return intervalTimer; }
            set { intervalTimer = value; }
        }

        public TargetMarker AttackMarker
        {
            get { return attackMarker; }
            set { attackMarker = value; }
        }

        public UnitState CurrentState
        {
            get { return currentState; }
            set { currentState = value; }
        }

        public BattleEvent Battle
        {
            get { return battle; }
            set { battle = value; }
        }

        /// <summary>
        /// The Manager property must be set before this call, since Initialize reads
        /// manager.BattleUtility. The CharacterUnit component is fetched once and then reused.
        /// </summary>
        public void SetData(CharacterUnitCondition data, bool isEnemy)
        {
            if (unitParam == null)
            {
                unitParam = GetComponent<CharacterUnit>();
            }

            unitParam.SetUnitData(data);
            this.isEnemy = isEnemy;

            // The object is created before Initialize because Initialize looks up the animator and
            // marker inside it.
            CreateUnitObject();
            Initialize();
        }

        public virtual void Appearance()
        {
        }

        public virtual void DeadAnim()
        {
        }

        public virtual void Attack()
        {
        }

        //攻撃アニメションのフック
        public virtual void OnAttack()
        {
            // With no manager assigned, the hook does nothing.
            if (manager != null)
            {
                manager.OnAttack(battle);
            }
        }

        public virtual void Pause()
        {
            isPause = true;

            // Unity's bool conversion skips units whose animator is missing or destroyed.
            if (unitAnimator)
                unitAnimator.Pause();
        }

        public virtual void Resume()
        {
            isPause = false;

            if (unitAnimator)
                unitAnimator.Resume();
        }

        public virtual void Initialize()
        {
            unitObject.transform.localPosition = Vector3.zero;
            
            // Searches only active objects in the unit object and its children, and uses the first
            // match.
            unitAnimator = unitObject.GetComponentInChildren<UnitAnimator>(false);
            unitAnimator.battleUtility = manager.BattleUtility;
            unitAnimator.ResetUnit();

            // The marker is optional: without a child named "AttackMarker", the field keeps its
            // previous value.
            Transform tf = Utility.FindDeepChild(unitObject.transform, "AttackMarker", false);
            if (tf != null)
            {
                attackMarker = tf.GetComponent<TargetMarker>();
            }
            
            unitRenderer = unitAnimator.gameObject.GetComponent<SpriteRenderer>();

            // The first attack waits the interval plus the delay, e.g. 2.0 + 0.5 = 2.5 for an
            // enemy; player units add 0.
            intervalTimer = unitParam.AttackInterval + unitParam.AttackDelay;
            currentState = UnitState.WaitInterval;
        }

        private void CreateUnitObject()
        {
            GameObject obj = this.unitParam.UnitCondition.UnitPrefab;

            // Falls back to loading from Resources by the enemy asset's prefab path.
            if (obj == null)
            {
                string path = UnitParam.UnitCondition.UnitPrefabPath;
                obj = (GameObject)Resources.Load(path);
            }
            
            // Any previous unit object is destroyed, so a repeated SetData leaves only one.
            if (unitObject != null)
            {
                Destroy(unitObject);
            }

            unitObject = Instantiate<GameObject>(obj, transform, false);
        }
    }
}
