using UnityEngine;

/// <summary>
/// First-person controls: W, A, S and D walk where the player faces, Left Shift sprints while
/// stamina lasts, the mouse turns the player and tilts the camera rig, F uses the interactable in
/// view and the left mouse button hits what has health in front.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class FirstPersonPlayerMovement : MonoBehaviour
{
    [Header("Movement Settings")]
    [SerializeField] private float _walkSpeed = 4f;
    [SerializeField] private float _sprintSpeed = 7f;

    [Header("Stamina Settings")]
    [SerializeField] private float _maxStamina = 100f;
    [SerializeField] private float _currentStamina = 100f;
    [SerializeField] private float _staminaDrainPerSecond = 20f;
    [SerializeField] private float _staminaRegenPerSecond = 10f;

    [Header("Look Settings")]
    [SerializeField] private Transform _cameraRig;
    [SerializeField] private float _mouseSensitivity = 1f;
    [SerializeField] private float _maxLookAngle = 80f;
    private float _cameraPitch;

    [Header("Interaction Settings")]
    [SerializeField] private float _interactReach = 3f;
    private IInteractable _highlightedInteractable;

    [Header("Attack Settings")]
    [SerializeField] private float _attackDamage = 1f;
    [SerializeField] private float _attackReach = 1.5f;
    [SerializeField] private float _attackRadius = 1f;
    [SerializeField] private float _cameraShakeDuration = 0.2f;

    private CharacterController _characterController;
    private CameraActions _cameraActions;

    private void Awake()
    {
        _characterController = GetComponent<CharacterController>();
        _cameraActions = GetComponent<CameraActions>();
        _cameraRig = _cameraRig != null ? _cameraRig : transform.Find("CameraRig");
    }

    void Update()
    {
        Look();
        Move();
        CheckForInteractable();

        if (Input.GetKeyDown(KeyCode.F) && _highlightedInteractable != null)
        {
            _highlightedInteractable.OnInteract();
        }
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            Attack();
        }
    }

    #region Movement
    /// <summary>
    /// The yaw is read back from the transform each frame, so a rotation set from outside holds.
    /// </summary>
    private void Look()
    {
        float mouseX = Input.GetAxis("Mouse X") * _mouseSensitivity;
        float mouseY = Input.GetAxis("Mouse Y") * _mouseSensitivity;

        if (mouseX != 0)
        {
            transform.rotation = Quaternion.Euler(0f, transform.rotation.eulerAngles.y + mouseX, 0f);
        }
        if (mouseY != 0)
        {
            _cameraPitch = Mathf.Clamp(_cameraPitch - mouseY, -_maxLookAngle, _maxLookAngle);
            _cameraRig.localRotation = Quaternion.Euler(_cameraPitch, 0f, 0f);
        }
    }

    private void Move()
    {
        Vector3 direction = Vector3.zero;
        if (Input.GetKey(KeyCode.W)) { direction += transform.forward; }
        if (Input.GetKey(KeyCode.S)) { direction -= transform.forward; }
        if (Input.GetKey(KeyCode.D)) { direction += transform.right; }
        if (Input.GetKey(KeyCode.A)) { direction -= transform.right; }

        bool isMoving = direction.magnitude > 0;
        bool wantsToSprint = isMoving && Input.GetKey(KeyCode.LeftShift);
        bool isSprinting = wantsToSprint && _currentStamina > 0;

        // Stamina drains while sprinting and refills once Left Shift is let go or the player stops.
        float previousStamina = _currentStamina;
        if (isSprinting)
        {
            _currentStamina = Mathf.Clamp(_currentStamina - _staminaDrainPerSecond * Time.deltaTime, 0f, _maxStamina);
        }
        else if (!wantsToSprint && _currentStamina < _maxStamina)
        {
            _currentStamina = Mathf.Clamp(_currentStamina + _staminaRegenPerSecond * Time.deltaTime, 0f, _maxStamina);
        }
        if (_currentStamina != previousStamina)
        {
            UI_Manager.Instance.SetStamina(_currentStamina, (int)_maxStamina);
        }

        if (isMoving)
        {
            float speed = isSprinting ? _sprintSpeed : _walkSpeed;
            _characterController.Move(direction.normalized * speed * Time.deltaTime);
        }
    }
    #endregion

    #region Interaction
    /// <summary>
    /// Highlights the interactable the camera rig looks at and unhighlights the one it left. One
    /// destroyed by its own interaction is dropped without another call.
    /// </summary>
    private void CheckForInteractable()
    {
        IInteractable lookedAt = null;
        if (Physics.Raycast(_cameraRig.position, _cameraRig.forward, out RaycastHit hit, _interactReach))
        {
            lookedAt = hit.collider.GetComponent<IInteractable>();
        }

        if (_highlightedInteractable != null && (_highlightedInteractable as MonoBehaviour) == null)
        {
            _highlightedInteractable = null;
        }

        if (lookedAt == _highlightedInteractable) { return; }

        _highlightedInteractable?.IsBeingHighlighted(false);
        _highlightedInteractable = lookedAt;
        _highlightedInteractable?.IsBeingHighlighted(true);
    }
    #endregion

    #region Attack
    /// <summary>
    /// Hits the first thing with health in reach in front, never the player's own.
    /// </summary>
    private void Attack()
    {
        Collider[] hitColliders = Physics.OverlapSphere(transform.position + transform.forward * _attackReach, _attackRadius);

        foreach (Collider hitCollider in hitColliders)
        {
            if (hitCollider.gameObject == gameObject) { continue; }

            if (hitCollider.TryGetComponent<IHasHealth>(out IHasHealth healthComponent))
            {
                healthComponent.ChangeHealth(_attackDamage);

                AudioSource playerSFXSource = GameObject.FindGameObjectWithTag("PlayerSFXSource").GetComponent<AudioSource>();
                AudioManager.Instance.Play_PlayerSound(playerSFXSource, SoundEffect.PlayerAttackLanded);
                _cameraActions.ShakeCamera(_cameraShakeDuration);
                return;
            }
        }
    }
    #endregion

    #region Stamina
    /// <summary>
    /// Like ChangeHealth's isDamage, isReduction true lowers the maximum and false raises it.
    /// </summary>
    public void ChangeMaxStamina(float amount, bool isReduction)
    {
        _maxStamina += isReduction ? -amount : amount;
        UI_Manager.Instance.SetStamina(_currentStamina, (int)_maxStamina);
    }

    public void GetPlayerStaminaStats(out float maxStamina, out float currentStamina)
    {
        maxStamina = _maxStamina;
        currentStamina = _currentStamina;
    }

    public void SetStamina(float currentStamina, int maxStamina)
    {
        _maxStamina = maxStamina;
        _currentStamina = currentStamina;
        UI_Manager.Instance.SetStamina(_currentStamina, maxStamina);
    }
    #endregion
}
