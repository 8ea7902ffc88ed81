/*
 * Chases the player with a NavMeshAgent on the same object. Each frame it walks toward the player
 * while the player is more than 2 units beyond the entity's attack range and movement is enabled;
 * otherwise it stops. PlayerInRange reports whether the player is within that distance, and
 * MovementEnabled lets other code freeze the chase.
 */
using UnityEngine;
using UnityEngine.AI;

public class Mob_MovementClass : MonoBehaviour
{
    private SceneManager_Scr _sceneLoader;
    [SerializeField] private Mob_EntityClass _entityClass;
    [SerializeField] private NavMeshAgent _mobNavAgent;
    [SerializeField] private float _playerDistance;
    private float _attackRange;

    private bool _canMove = true;

    public bool PlayerInRange { get; private set; }

    #region Variables


    void Start()
    {
        _sceneLoader = SceneManager_Scr.Instance;
        // Serialized references win; otherwise the components on this object are used. The attack
        // range is read once from Mob_EntityClass.
        _mobNavAgent = _mobNavAgent != null ? _mobNavAgent : this.gameObject.GetComponent<NavMeshAgent>();
        _entityClass = _entityClass != null ? _entityClass : this.gameObject.GetComponent<Mob_EntityClass>();
        this._attackRange = this._entityClass.AttackRange;
    }
    #endregion

    void Update()
    {
        _playerDistance = Vector3.Distance(this.transform.position, _sceneLoader.GetPlayerPosition());

        if (_playerDistance > 2 + this._attackRange && this._canMove)
        {
            this.PlayerInRange = false;
            _mobNavAgent.isStopped = false;
            _mobNavAgent.SetDestination(_sceneLoader.GetPlayerPosition());
            this._entityClass.ThisMobsAnimatior.SetBool("isMoving", true);
        }
        else
        {
            // Recomputed because this branch also runs when movement is disabled with the player
            // far away; a range of 1 and a distance of 5 give false.
            this.PlayerInRange = _playerDistance <= 2 + this._attackRange;
            _mobNavAgent.isStopped = true;
            this._entityClass.ThisMobsAnimatior.SetBool("isMoving", false);
        }
    }

    public void MovementEnabled(bool canMove)
    {
        if (canMove)
        {
            this._canMove = true;
        }
        else
        {
            this._canMove = false;
        }

        return;
    }
}
