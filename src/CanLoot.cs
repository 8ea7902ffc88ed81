/*
 * Turns a container into a one-time loot source. Awake applies an OutlineData profile to the
 * required Outline, and Start fixes the item ID, replacing it with a random common-grade ID when
 * the random flag is set. The player's hover calls IsBeingHighlighted, which sets the flag that
 * OnInteract checks. OnInteract then plays a pickup sound, spawns the item's prefab and destroys
 * the container.
 */
using UnityEngine;

[RequireComponent(typeof(Outline))]
public class CanLoot : MonoBehaviour, IInteractable
{
    [Header("Outline Settings")]
    [SerializeField] private OutlineData _outlineData;
    private Outline _outlineComponent;
    private bool _currentlyInteractable;

    [Header("Loot Spawn Settings")]
    [SerializeField] private int _lootItemID = 6;
    [SerializeField] private bool _isRandomItem;
    [SerializeField] private bool _randomSpawnRotation = true;
    private Quaternion _spawnRotation;

    private UI_Manager _UIManager;


    void Awake()
    {
        if (this._outlineComponent == null)
        {
            this._outlineComponent = GetComponent<Outline>();
        }

        if (this._outlineData == null)
        {
            // Falls back to the default interactable profile loaded from a Resources folder when
            // none is assigned in the Inspector.
            this._outlineData = Resources.Load<OutlineData>("OutlineData/Default_Interactable_Data");
        }
        this._outlineData.SetOutlineValues(this._outlineComponent, this.gameObject);
    }


    void Start()
    {
        this._UIManager = UI_Manager.Instance;

        if (this._isRandomItem)
        {
            this._lootItemID = ItemDatabaseManager.Instance.
                GetRandomLootID(LootGrade.common);
        }

        return;
    }

    public void IsBeingHighlighted(bool hoveredOver)
    {
        if (hoveredOver)
        {
            // Re-adds an Outline if the required one has been removed, so enabling it below never
            // touches a destroyed component.
            if (!this._outlineComponent)
            {
                this._outlineComponent = this.gameObject.AddComponent<Outline>();
            }

            this._outlineComponent.enabled = true;
            this._currentlyInteractable = true;
            this._UIManager.SetCrosshair(ItemInteractionType.OPEN);

        }
        else
        {
            if (this._outlineComponent)
            {
                this._outlineComponent.enabled = false;
                this._currentlyInteractable = false;
                this._UIManager.SetCrosshair();
            }
        }

    }

    public void OnInteract()
    {
        // Ignored unless a hover has highlighted the object, so an interact call without a prior
        // highlight does nothing.
        if (!this._currentlyInteractable) {return;}
        this._UIManager.SetCrosshair();

        if (this._randomSpawnRotation)
        {
            // Random.rotation is a uniformly random orientation, so the spawned item can land
            // tilted on any axis.
            this._spawnRotation = Random.rotation;
        }
        else
        {
            this._spawnRotation = this.transform.rotation;
        }

        // FindGameObjectWithTag returns null when no object has the tag, and then no sound plays.
        AudioSource playerSFXObj = GameObject.FindGameObjectWithTag("PlayerSFXSource")?.GetComponent<AudioSource>();

        if (playerSFXObj != null)
        {
            AudioManager.Instance.Play_PlayerSound(playerSFXObj, SoundEffect.PickUpItem);
        }

        // Spawns two-thirds of a unit above the container's pivot: (Vector3.up / 3) * 2 = (0,
        // 0.667, 0).
        Instantiate(
            ItemDatabaseManager.Instance.GetPrefab_ByID(this._lootItemID),
            this.transform.position + (Vector3.up / 3) * 2,
            this._spawnRotation);
        Destroy(this.gameObject);
    }
}
