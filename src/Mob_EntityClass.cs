/*
 * Runs a melee enemy as a small state machine. Start copies stats from a MobData asset, and a
 * NavMeshAgent is added to a child holder only after the maze generator raises its
 * nav-mesh-completed event. Each Update measures the distance to the player and disables the mob
 * beyond the activation radius; otherwise it picks IDLE, MOVING or ATTACKING, and Mob_State
 * carries out the matching routine. During an attack, animation events open and close a damage
 * sphere, and the first frame that overlaps an IHasHealth collider deals damage for that swing.
 * ChangeHealth starts a hit reaction that blocks further damage and attacks until it ends.
 */
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.AI;
using Debug = UnityEngine.Debug;




[RequireComponent(typeof(Outline))]
[RequireComponent(typeof(Animator))]
public class Mob_EntityClass : MonoBehaviour, IHasHealth
{
    [SerializeField] private MobData _thisMobsData;
    private SceneManager_Scr _sceneLoader;
    private MazeGenerator _generator;
    private EditorManager _debug_Settings;

    [Header("Outline Settings")]
    [SerializeField] private OutlineData _damageOutlineData;    // Assigned Outline Profile
    private Outline _outlineComponent;                         // Outline when Item is interacted with

    [Space]
    [Header("Anim Settings")]
    [SerializeField] private Animator _thisMobsAnimator;           // This mouldles animator Component
    [SerializeField] private int _numberOfHitAnims;                // The number of hit cimbos
    [Space]
    [SerializeField] private bool _changeModelOnDeath;
    [SerializeField] private GameObject _deadVersion;

    [Space]
    [Header("Attack Settings")]
    private float _attackRange;                 // Distance to player the mob will attempt to 
    private float _attackSphereRadius;          // Radius of the sphere a mob will hit
    private float _attackDamage;               
    [SerializeField] private LayerMask _playerLayer;
    [SerializeField] private GameObject _navMeshHolder;
    [SerializeField] private NavMeshAgent _mobNavAgent;

    private float _playerDistance;
    private float _mobStopDistance;             // Distance to player the mob will stop at while walking
    private bool _genNavMeshCompleted = false;
    private bool _playerHit = false;

    [Header("Debug")]
    [SerializeField] private bool _castingSphere;

    #region Variables
    public Animator ThisMobsAnimatior => _thisMobsAnimator;

    public float AttackRange => _attackRange;

    private void Start()
    {
        
        this._sceneLoader = SceneManager_Scr.Instance;
        this._debug_Settings = EditorManager.Instance;
        // Polls for the tagged MazeGenerator every frame until one is found, so a mob spawned
        // before the generator exists still subscribes to its event.
        StartCoroutine(SubscribeToNavMeshEvent());

        //Assign Stats
        this._maximumHealth = this._thisMobsData.MaximumHealth;
        this._currentHealth = this._thisMobsData.CurrentHealth;

        this._attackDamage = this._thisMobsData.AttackDamage;
        this._attackRange = this._thisMobsData.AttackRange;
        this._attackHeight = this._thisMobsData.AttackHeight;
        this._attackSphereRadius = this._thisMobsData.AttackSphereRadius;

        this._thisMobsState = MobState.IDLE;



        // How close the mob needs to get before stopping
        if (_attackRange > 0)
        {
            // The stop distance is one unit beyond the absolute attack range: a range of 2 or -2
            // gives 3, and a range of 0 gives 0.5. CheckIfAttack uses the same distance as its
            // attack threshold.
            _mobStopDistance = 1 + _attackRange;
        }
        else if (_attackRange < 0)
        {
            _mobStopDistance = 1 + (-1 * _attackRange);
        }
        else
        {
            _mobStopDistance = 0.5f;
        }


        // Until this coroutine adds the agent, _mobNavAgent holds only the serialized value, and
        // Update runs no state routine while it is unassigned.
        this.StartCoroutine(SetUpNavMeshAgent());

        if (this._outlineComponent == null)
        {
            this._outlineComponent = GetComponent<Outline>();
        }

        if (this._damageOutlineData == null)
        {
            this._damageOutlineData = Resources.Load<OutlineData>("OutlineData/Default_Interactable_Data");
        }
        // The same outline profile is what HitReaction flashes while the mob reacts to damage.
        this._damageOutlineData.SetOutlineValues(this._outlineComponent, this.gameObject);
    }
    #endregion

    private IEnumerator SubscribeToNavMeshEvent()
    {
        while (_generator == null)
        {
            _generator = GameObject.FindGameObjectWithTag("MazeGenerator")?.GetComponent<MazeGenerator>();
            yield return null; // Wait until generator is found
        }

        if (_generator != null)
            _generator.OnMazeNavMeshSetupCompleted += MazeGenFinished_NavMeshSetUp;
    }


    private void MazeGenFinished_NavMeshSetUp()
    {
        // Only sets the flag; SetUpNavMeshAgent polls it through WaitUntil.
        _genNavMeshCompleted = true;
    }

    #region Nav Mesh
    IEnumerator SetUpNavMeshAgent()
    {
        // A missing holder is created as an empty child, and SetParent with worldPositionStays
        // false keeps its local position at the mob's origin.
        if (_navMeshHolder == null)
        {
            if (this._debug_Settings.Entity_Anim_DebugOn)
            {
                Debug.LogWarning("GameObject " + this.gameObject.name + " had no Nav Mesh Agent Holder,\nHolder empty has been created.");
            }

            // Create new holder if one doesn't exist
            this._navMeshHolder = new GameObject("Nav_Mesh_Holder");

            // Parent the holder to this object
            _navMeshHolder.transform.SetParent(this.transform, false);
        }

        // Waits for the flag set by MazeGenFinished_NavMeshSetUp before adding the agent.
        yield return new WaitUntil(() => _genNavMeshCompleted == true);

        // Add the NavMeshAgent component to this child object
        this._mobNavAgent = _navMeshHolder.AddComponent<NavMeshAgent>();
    }
    #endregion

    #region Health
    /// <summary>
    /// Damage applies only while _canTakeDamage is true and clears that flag at once, so repeat
    /// hits during the reaction are ignored until HitReaction resets it. Healing (isDamage false)
    /// ignores the flag and is capped at _maximumHealth: 8 + 5 with a maximum of 10 gives 10.
    /// </summary>
    public void ChangeHealth(float amount, bool isDamage = true, bool increaseMaxHealth = false) //IHasHealth
    {
        if (isDamage && _canTakeDamage)
        {
            _canTakeDamage = false;
            this._thisMobsState = MobState.TAKING_DAMAGE;

            this.StartCoroutine(HitReaction());

            this._currentHealth += -amount;

            // Health is clamped to 0 before IsDead destroys the mob: 3 health taking 5 damage
            // drops to -2, then to 0.
            if (this._currentHealth <= 0)
            {
                this._currentHealth = 0;
                this.IsDead();
            }
        }
        else if (!isDamage)
        {
            this._currentHealth += amount;

            if (this._currentHealth > this._maximumHealth)
            {
                this._currentHealth = this._maximumHealth;
            }
        }

        return;
    }


    /// <summary>
    /// Flashes the outline for 0.5 s, picks a hit animation and blocks attacks until the reaction
    /// ends. WaitForSecondsRealtime counts unscaled time, so pausing through Time.timeScale does
    /// not stretch it.
    /// </summary>
    IEnumerator HitReaction()
    {        
        _outlineComponent.enabled = true;

        // Random.Range with int arguments gives 0 to _numberOfHitAnims - 1, so 3 hit animations
        // give 0, 1 or 2 for the float parameter.
        if(_numberOfHitAnims > 0)
            _thisMobsAnimator.SetFloat("DamageState", Random.Range(0, _numberOfHitAnims)); //Select hit anim when multiple are made, make sure parameter name is correct here


        _thisMobsAnimator.SetTrigger("TakenDamage");
        _canAttack = false;
        yield return new WaitForSecondsRealtime(0.5f);

        _outlineComponent.enabled = false;

        // If the TakeDamage state is playing, recovery waits until 90% of its normalized time;
        // otherwise a further fixed 0.5 s is used before damage and attacks are allowed again.
        if(_thisMobsAnimator.GetCurrentAnimatorStateInfo(0).IsName("TakeDamage"))
        {
            yield return new WaitUntil(() => _thisMobsAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.9f);
            _canTakeDamage = true;

            _canAttack = true;
            this._thisMobsState = MobState.IDLE;
        }
        else
        {
            // No Anim with the Name 'TakeDamage'
            if (this._debug_Settings.Entity_Anim_DebugOn)
            {
                Debug.LogWarning("No Anim Called 'TakeDamage'\n" +
                    "Was this blend tree not set up in " + this.gameObject.name + "'s Animator?");
                // Maybe the name of the anim isn't correct
            }
            yield return new WaitForSecondsRealtime(0.5f);
            _canTakeDamage = true;
            _canAttack = true;
            this._thisMobsState = MobState.IDLE;
        }
    }


    /// <summary>
    /// Unsubscribes from the generator event before destruction, so the generator no longer calls
    /// back into this mob. StopAllCoroutines ends any running hit reaction or cooldown first.
    /// </summary>
    public void IsDead() //IHasHealth
    {
        if (_generator == null)
        {
            Debug.LogWarning("IsDead called before _generator was initialized.");
        }
        else
        {
            _generator.OnMazeNavMeshSetupCompleted -= MazeGenFinished_NavMeshSetUp;
        }

        StopAllCoroutines();

        if (_changeModelOnDeath)
        {
            // _deadVersion must be assigned when _changeModelOnDeath is set; it is spawned with
            // the mob's current position and rotation.
            Instantiate(_deadVersion, transform.position, transform.rotation);
        }

        Destroy(this.gameObject);
    }
    #endregion

    #region Update / Mob State

    private void Update()
    {
        // Distance is measured every frame, even while the mob is disabled, because
        // CheckIfMobEnabled needs it to wake the mob again.
        _playerDistance = Vector3.Distance(this.transform.position, this._sceneLoader.GetPlayerPosition());

        this.CheckIfMobEnabled();

        if (!this._entityIsEnabled || this._mobNavAgent == null) { return; }


        // The damage sphere is checked before the ATTACKING early return, so a swing opened by an
        // animation event can land while the mob is attacking.
        this.DamageSphereCast();


        // Attacking state disables the mob inputs until it hears back from its animator
        if (_thisMobsState == MobState.ATTACKING)
        {
            // While attacking, only the completion check runs and Mob_State is skipped, so the
            // Attacked trigger is set only on the frame the state first becomes ATTACKING.
            this.CheckAnimationCompletion();
            return;
        }
        
        // Detection runs first and attack second, so an attack that qualifies overrides MOVING on
        // the same frame. Neither runs during a hit reaction, which HitReaction ends.
        if (_thisMobsState != MobState.TAKING_DAMAGE)
        {
            this.CheckIfDetectPlayer();
            this.CheckIfAttack(this._playerDistance);
        }

        this.Mob_State();
    }

    #region Update Methods

    /// <summary>
    /// Beyond _activationRadius (16 by default) the mob is disabled and set to NONE every frame.
    /// Coming back within the radius re-enables it, and detection then chooses a new state.
    /// </summary>
    private void CheckIfMobEnabled()
    {
        // Disable the mob if it's not close to the player
        if (!this._entityIsEnabled && this._playerDistance <= this._activationRadius)
        {
            this._entityIsEnabled = true;
        }
        else if (this._playerDistance > this._activationRadius)
        {
            this._entityIsEnabled = false;
            this._thisMobsState = MobState.NONE;
        }

        return;
    }

    private void CheckAnimationCompletion()
    {
        AnimatorStateInfo stateInfo = this._thisMobsAnimator.GetCurrentAnimatorStateInfo(0);
        float normalizedTime = stateInfo.normalizedTime;
        bool isInAttackAnimation = stateInfo.IsName("AttackAnimation");

        // Returns to IDLE once the AttackAnimation state reaches 98% of its normalized time, and
        // only then starts the cooldown. If the animator is not in that state, the mob goes to
        // IDLE without a cooldown.
        if (isInAttackAnimation && normalizedTime >= 0.98f)
        {
            this.StartAttackCooldown();
            this._thisMobsState = MobState.IDLE;
        }
        else if (!isInAttackAnimation)
        {
            this._thisMobsState = MobState.IDLE;
        }
    }

    /// <summary>
    /// Within _playerDetectionRadius (8 by default) the mob chases, otherwise it idles. This
    /// overwrites the current state, and Update skips it only during TAKING_DAMAGE.
    /// </summary>
    private void CheckIfDetectPlayer()
    {
        // Move Based On Distance
        if (_playerDistance <= _playerDetectionRadius)
        {
            this._thisMobsState = MobState.MOVING;
        }
        else
        {
            this._thisMobsState = MobState.IDLE;
        }
    }

    private void CheckIfAttack(float distanceToPlayer)
    {
        // All three must hold: within the stop distance, not in a hit reaction (_canAttack) and
        // past the cooldown.
        if (distanceToPlayer <= this._mobStopDistance && this._canAttack && this._cooldownOver)
        {
            this._thisMobsState = MobState.ATTACKING;
        }
        return;
    }
    #endregion

    #region Attack Logic
    /// <summary>
    /// Animation events bracket the active part of a swing: this opens the window, and
    /// StopDamageSphere closes it and clears the hit flag for the next swing.
    /// </summary>
    public void CastDamageSphere()              // Callved from events
    {
        this._castingSphere = true;
    }

    public void StopDamageSphere()              // Called from events
    {
        this._castingSphere = false;
        this._playerHit = false;
    }

    /// <summary>
    /// Once any IHasHealth collider is hit, _playerHit stops further casts until the window closes,
    /// so each swing damages on one frame at most.
    /// </summary>
    private void DamageSphereCast()             // Called from Update
    {
        if (!this._castingSphere)
        {
            this._playerHit = false;
            return;
        }

        if (this._playerHit) { return; }


        // Calculate attack position
        Vector3 attackPosition = this.transform.position + this.transform.forward * this._attackRange + this.transform.up * this._attackHeight;
        // The sphere is centred _attackRange ahead of and _attackHeight above the pivot; a range
        // of 1.5 and a height of 1 put it 1.5 units forward and 1 unit up.
        Collider[] hitColliders = Physics.OverlapSphere(attackPosition, this._attackSphereRadius, this._playerLayer);

        // Loop through all detected objects
        foreach (Collider collider in hitColliders)
        {
            if(collider.TryGetComponent<IHasHealth>(out IHasHealth healthComponent)) // Check if the object has health
            {
                healthComponent.ChangeHealth(this._attackDamage, true, false);
                this._playerHit = true;
            }
        }
    }

    /// <summary>
    /// Draws the same sphere DamageSphereCast uses when the mob is selected in the editor; before
    /// Start runs, range and radius are still 0.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position + transform.forward * this._attackRange + transform.up * this._attackHeight, this._attackSphereRadius);
    }

    /// <summary>
    /// Lets other code block or allow damage directly; HitReaction also sets _canTakeDamage back to
    /// true when it ends.
    /// </summary>
    public void DisableTakeDamage()
    {
        this._canTakeDamage = false;
    }

    public void EnableTakeDamage()
    {
        this._canTakeDamage = true;
    }
    #endregion

    /// <summary>
    /// TAKING_DAMAGE and ATTACKING both halt the agent and the walk animation; NONE does nothing.
    /// </summary>
    private void Mob_State()
    {
        switch (_thisMobsState)
        {
            case MobState.IDLE: IdleMob(); break;
            case MobState.MOVING: MoveMob(); break;
            case MobState.TAKING_DAMAGE: this._mobNavAgent.isStopped = true; this._thisMobsAnimator.SetBool("isMoving", false); break;
            case MobState.ATTACKING: this._mobNavAgent.isStopped = true; this._thisMobsAnimator.SetBool("isMoving", false); MobAttack(); break;
            default: return;
        }
    }


    #region Routines
    private void IdleMob()
    {
        // Halts the agent and re-runs detection itself, so a player stepping into range switches
        // the state to MOVING for the next frame.
        _mobNavAgent.isStopped = true;
        // Clears pending triggers so a queued hit or attack is not consumed later by the animator.
        _thisMobsAnimator.ResetTrigger("TakenDamage");
        _thisMobsAnimator.ResetTrigger("Attacked");

        // Stop walking animation
        this._thisMobsAnimator.SetBool("isMoving", false);
        this.CheckIfDetectPlayer();
    }

    private void MobAttack()                                            // Trigger attack animation
    {
        this._thisMobsAnimator.SetTrigger("Attacked");
    }
    #region Cooldown
    private void StartAttackCooldown()
    {
        // With an _attackCooldown of 0 or less the mob may attack again at once.
        this._cooldownOver = this._attackCooldown <= 0;
        if (this._attackCooldown > 0)
        {
            StartCoroutine(AttackCooldown());
        }
    }

    /// <summary>
    /// Uses a Stopwatch, which counts real elapsed time rather than scaled game time, checked once
    /// per frame; a 0.2 s cooldown ends on the first frame after more than 0.2 s have passed.
    /// </summary>
    private IEnumerator AttackCooldown()
    {
        Stopwatch cooldown = Stopwatch.StartNew();
        cooldown.Start();

        while (cooldown.Elapsed.TotalSeconds <= this._attackCooldown)
        {
            this._cooldownOver = false;
            yield return null;
        }

        cooldown.Stop();
        cooldown.Reset();
        this._cooldownOver = true;
    }
    #endregion
    private void MoveMob()
    {
        // Outside the stop distance the agent is re-targeted at the player's current position
        // every frame; inside it the mob halts and waits for CheckIfAttack.
        if (_playerDistance > _mobStopDistance)
        {
            _mobNavAgent.isStopped = false;
            _mobNavAgent.SetDestination(_sceneLoader.GetPlayerPosition());
            // Play walking animation
            this._thisMobsAnimator.SetBool("isMoving", true);
        }
        else
        {
            _mobNavAgent.isStopped = true;
            // Stop walking animation
            this._thisMobsAnimator.SetBool("isMoving", false);
        }
    }

    #endregion
    #endregion

    #region Variables
    [Space]
    [Header("Health Settings")]
    private float _maximumHealth = 1;
    [SerializeField] private float _currentHealth = 1;
    [Space]
    [Header("Health Debug")]
    [SerializeField] private bool _canTakeDamage = true;
    private float _attackHeight = 1;
    [SerializeField] private float _attackCooldown = 0.2f;
    private bool _cooldownOver = true;
    private bool _canAttack = true;

    [Header("Navigation Settings")]
    [SerializeField] private float _activationRadius = 16; // Distance at which mob becomes awake / enabled
    [SerializeField] private float _playerDetectionRadius = 8; // Distance at which the mob sees the player
    [SerializeField] MobState _thisMobsState = MobState.NONE;    // State Mob is currently in
    [SerializeField] private bool _entityIsEnabled = true; // Enables / Disables FSM
    #endregion

    /// <summary>
    /// NONE is both the initial state and the state of a disabled mob; Mob_State ignores it.
    /// </summary>
    private enum MobState
    {
        IDLE,
        MOVING,
        ATTACKING,
        TAKING_DAMAGE,
        NONE
    }
}
