/*
 * Drives a goblin's animations with a small state machine that Update runs each frame. The Start
 * coroutine waits for an object tagged Player, then enters Idle. Idle counts completed loops of
 * the idle clip, and after a random 5 to 14 loops it switches to AlternateIdle. AlternateIdle
 * fires its trigger once and returns to Idle when that clip nears its end. Whenever the player is
 * within _playerNoticeDistance, either idle state hands over to NoticePlayer. NoticePlayer runs
 * one coroutine that plays the reaction, waits until the player leaves, and then restores Idle.
 */
using System.Collections;
using UnityEngine;

public class XPGoblin_Controller : MonoBehaviour
{
    /// <summary>
    /// NONE is the enum's zero value, and CheckState logs it as an error.
    /// </summary>
    private enum Goblin_State { NONE, Idle, AlternateIdle, NoticePlayer }
    [SerializeField] private Animator _goblin_animController;

    [Space]
    [Header("Goblin State Debug")]
    [SerializeField] private Goblin_State _thisGoblins_State;


    [Space]
    [Header("Debug  Detection Range")]
    [SerializeField] private bool _debugDetectionRange_On = false;
    [SerializeField] private float _playerNoticeDistance = 5f;

    private bool _playerFound;
    /// <summary>
    /// Captured once in Start. Distance checks and the debug ray use this spawn position even if
    /// the goblin later moves.
    /// </summary>
    private Vector3 _thisGoblin_pos;
    private GameObject _playerObj;

    // Alternate Idle
    [SerializeField] private int idleLoopCount;
    [SerializeField] private int idleLoopTarget;
    private float previousIdleAnimNormalizedTime;
    private bool _alternateIdleTriggered = false;

    // Coroutine management
    private Coroutine _currentCoroutine;
    private bool _noticePlayerCurrentlyRunning = false;

    private IEnumerator Start()
    {
        _thisGoblin_pos = this.transform.position;

        if (this._goblin_animController == null)
        {
            Debug.LogError("Animator not assigned to Goblin Controller.");
            // With no Animator, _playerFound stays false, so Update never runs the state machine.
            yield break;
        }

        // Polls once per frame until something tagged Player exists.
        while (_playerObj == null)
        {
            _playerObj = GameObject.FindGameObjectWithTag("Player");
            yield return null;
        }

        _playerFound = true;
        SetNewIdleLoopTarget();
        _thisGoblins_State = Goblin_State.Idle;
    }

    void Update()
    {
        if (!_playerFound) return;

        CheckState();

        if (_debugDetectionRange_On)
        {
            Debug.DrawRay(_thisGoblin_pos, (_playerObj.transform.position - _thisGoblin_pos).normalized * _playerNoticeDistance, Color.red);
        }
    }

    private void CheckState()
    {
        switch (_thisGoblins_State)
        {
            case Goblin_State.Idle:
                // The idle states stop any leftover coroutine every frame. The NoticePlayer branch
                // does not, so its own coroutine keeps running.
                StopCurrentCoroutine();
                Idle();
                break;

            case Goblin_State.AlternateIdle:
                StopCurrentCoroutine();
                AlternateIdle();
                break;

            case Goblin_State.NoticePlayer:
                NoticePlayer();
                break;

            case Goblin_State.NONE:
                Debug.LogError("Goblin has no current state.");
                break;

            default:
                Debug.LogError($"Unexpected Goblin state: {_thisGoblins_State}");
                break;
        }
    }

    private void Idle()
    {
        if (CheckPlayerDistance())
        {
            Debug.Log("Player detected! Transitioning to NoticePlayer state.");
            _thisGoblins_State = Goblin_State.NoticePlayer;
            return;
        }

        AnimatorStateInfo stateInfo = _goblin_animController.GetCurrentAnimatorStateInfo(0);

        if (stateInfo.IsName("GoblinIdle_Anim"))
        {
            // The modulo keeps only the fraction of the current loop: a normalizedTime of 3.2
            // gives 0.2.
            float currentNormalizedTime = stateInfo.normalizedTime % 1.0f;

            // A drop in the fraction, such as 0.97 on one frame and 0.02 on the next, means one
            // loop finished.
            if (currentNormalizedTime < previousIdleAnimNormalizedTime)
            {
                idleLoopCount++;

                // With a target of 7, the seventh detected wrap switches to AlternateIdle and
                // picks a new target.
                if (idleLoopCount >= idleLoopTarget)
                {
                    idleLoopCount = 0;
                    SetNewIdleLoopTarget();
                    _thisGoblins_State = Goblin_State.AlternateIdle;
                    previousIdleAnimNormalizedTime = 0f;
                    return;
                }
            }

            previousIdleAnimNormalizedTime = currentNormalizedTime;
        }
    }

    private void AlternateIdle()
    {
        if (CheckPlayerDistance())
        {
            _alternateIdleTriggered = false;
            _thisGoblins_State = Goblin_State.NoticePlayer;
            return;
        }

        // The trigger is only set once per alternate idle; this flag is cleared when the state
        // leaves AlternateIdle.
        if (!_alternateIdleTriggered)
        {
            _goblin_animController.SetTrigger("alternateIdle");
            _alternateIdleTriggered = true;
        }

        AnimatorStateInfo stateInfo = _goblin_animController.GetCurrentAnimatorStateInfo(0);
        // The 0.95 threshold returns to Idle just before the alternate clip ends.
        if (stateInfo.IsName("tTie_AnimustTie_Anim") && stateInfo.normalizedTime >= 0.95f)
        {
            Debug.Log("Alternate idle animation completed. Returning to Idle state.");
            _alternateIdleTriggered = false; // Reset for future uses
            _thisGoblins_State = Goblin_State.Idle;
            previousIdleAnimNormalizedTime = 0f; // Reset the normalized time for the Idle state
        }
    }

    private void NoticePlayer()
    {
        if (_noticePlayerCurrentlyRunning)
        {
            // The flag is set after StartCoroutine and cleared only at the coroutine's end, so
            // per-frame calls start only one coroutine.
            return; // Ensure only one instance of NoticePlayerCoroutine is running
        }

        StopCurrentCoroutine();
        _currentCoroutine = StartCoroutine(NoticePlayerCoroutine());
        _noticePlayerCurrentlyRunning = true;
    }

    private bool CheckPlayerDistance()
    {
        if (_playerObj == null) return false;

        return Vector3.Distance(_thisGoblin_pos, _playerObj.transform.position) < _playerNoticeDistance;
    }

    private IEnumerator NoticePlayerCoroutine()
    {
        _goblin_animController.SetTrigger("playerInRange");
        // This is read on the same frame as SetTrigger. If the Animator is not yet in
        // PlayerEnterRange_Anim, the first loop is skipped and only the distance loop waits.
        AnimatorStateInfo stateInfo = _goblin_animController.GetCurrentAnimatorStateInfo(0);

        while (stateInfo.IsName("PlayerEnterRange_Anim") && stateInfo.normalizedTime < 0.98f)
        {
            stateInfo = _goblin_animController.GetCurrentAnimatorStateInfo(0);
            yield return null;
        }

        // Holds the goblin in NoticePlayer for as long as the player stays within range.
        while (CheckPlayerDistance())
        {
            yield return null;
        }

        // After a 0.5 second pause the goblin returns to Idle, and the cleared flag lets a later
        // detection start the coroutine again.
        yield return new WaitForSeconds(0.5f);
        _thisGoblins_State = Goblin_State.Idle;
        _noticePlayerCurrentlyRunning = false;
    }

    // Stops the currently running coroutine if any.
    private void StopCurrentCoroutine()
    {
        if (_currentCoroutine != null)
        {
            StopCoroutine(_currentCoroutine);
            _currentCoroutine = null;
        }
    }

    //-----------------------------------------------------------------
    private void SetNewIdleLoopTarget()
    {
        // The int overload excludes 15, so targets range from 5 to 14 loops.
        idleLoopTarget = Random.Range(5, 15);
        Debug.Log("New IdleLoops target set to: " + idleLoopTarget);
    }
}
