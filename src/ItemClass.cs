/*
 * Defines a scene item that is either set dressing or a pickup worth coins. Awake validates the
 * serialized ID, name and value and sets up the outline profile for interactable items. It then
 * applies either a random or a default texture variant from the texture array. On hover,
 * IsBeingHighlighted toggles the outline and crosshair. OnInteract acts only for interactable
 * PICKUP items: it credits the item value as coins, notifies the player, plays a sound and
 * destroys the item.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Serialization;


[System.Serializable]
[RequireComponent(typeof(Renderer))]
public class ItemClass : MonoBehaviour, IInteractable
{
    [Header("Base Item values:")] // When Overriting values Dont forget to call CheckRequredData!
    [SerializeField] private int _itemID = -1;
    [SerializeField] private string _itemName = "Unassigned";
    [SerializeField] private string _itemDescription = "";
    [SerializeField] private int _itemValue = -1;

    [Header("Texture Variation Options:")]
    [SerializeField] private bool _randomTwxtureOnSpawn;
    [SerializeField] private Texture[] _itemTextures;
    private bool _usesDefalutVarientTexture = true;
    [SerializeField] private int _defaultVeriant_ID;
    private Renderer _thisRenderer;

    [Header("Interaction Settings")]
    [SerializeField] private bool _isInteractableItem;
    [SerializeField] private OutlineData _outlineData;    // Assigned Outline Profile
    private Outline _outlineComponent;                         // Outline when Item is interacted with
    [SerializeField] private ItemInteractionType _itemType = ItemInteractionType.AESTHETIC;

    [Header("Item Spawn Options")]
    [SerializeField] private bool _randomRotation_OnSpawn;

    [Header("Manager Refrence")]
    [SerializeField] private UI_Manager _UIManager;

    #region Variables
    // Getter methods
    public int ItemID => _itemID;
    public string ItemName => _itemName;
    public string ItemDescription => _itemDescription;
    public int ItemValue => _itemValue;
    public bool RandomRotation_OnSpawn => _randomRotation_OnSpawn;
    #endregion

    void Awake()
    {
        // Validation runs first in Awake, and subclasses can override CheckRequredData to add
        // their own checks.
        this.CheckRequredData();

        this._UIManager = UI_Manager.Instance;

        // Non-interactable items never get their outline configured here; IsBeingHighlighted also
        // never enables it for them.
        if (this._isInteractableItem)
        {
            if (this._outlineComponent == null)
            {
                this._outlineComponent = GetComponent<Outline>();
            }
            if (this._outlineData == null)
            {
                this._outlineData = Resources.Load<OutlineData>("OutlineData/Default_Interactable_Data");
            }
            this._outlineData.SetOutlineValues(this._outlineComponent, gameObject);
        }

        this._thisRenderer = this.gameObject.GetComponent<Renderer>();

        // With no textures, neither the default nor a random variant is applied.
        if (this._itemTextures.Length < 1)
        {
            this._usesDefalutVarientTexture = false;
        }

        // A random variant takes priority over the default one: with three textures and the random
        // flag set, index 0, 1 or 2 is picked and _defaultVeriant_ID is ignored.
        if (this._randomTwxtureOnSpawn && this._itemTextures.Length > 0)
        {
            SetRandomTexture();
        }
        else if (this._usesDefalutVarientTexture)
        {
            SetTexture(_defaultVeriant_ID);
        }
    }


    public string GetItemName() { return this._itemName; }

    public int GetItemID() { return this._itemID; }

    /// <summary>
    /// Builds one message from the missing fields and logs it only when the counter was
    /// incremented. A missing ID with the name "Sword" yields "Item Sword: has not been assigned:
    /// 'ID' ". A missing value is only reported for PICKUP items, the only type that pays coins.
    /// When ID and name are both set, the prefix is still added, but it is logged only if the value
    /// check fails.
    /// </summary>
    protected virtual void CheckRequredData()
    {
        string debugMessage = "Item ";
        int debugCounter = 0;

        if (this._itemID < 0)
        {
            if (this._itemName == "Unassigned" || string.IsNullOrEmpty(this._itemName))
            {
                debugMessage += this.gameObject.name + ": has not been assigned: 'ID' 'Name'";
                debugCounter++;
            }
            else
            {
                debugMessage += this._itemName + ": has not been assigned: 'ID' ";
                debugCounter++;
            }
        }
        else
        if (this._itemName == "Unassigned" || string.IsNullOrEmpty(this._itemName))
        {
            debugMessage += this.gameObject.name + ": has not been assigned: 'Name' ";
            debugCounter++;
        }
        else
        {
            debugMessage += this._itemName + ": has not been assigned: ";
        }


        if (this._itemValue < 0 && _itemType == ItemInteractionType.PICKUP)
        {
            debugMessage += " 'Value'";
            debugCounter++;
        }

        if (debugCounter > 0)
        {
            Debug.LogError(debugMessage);
        }
    }

    public void SetRandomTexture()
    {
        // Random.Range with int arguments excludes the upper bound, so the index stays within 0 to
        // Length - 1.
        this._thisRenderer.material.mainTexture = _itemTextures[Random.Range(0, _itemTextures.Length)];
    }

    public void SetTexture(int _default_ID)
    {
        if (!this._usesDefalutVarientTexture || this._itemTextures.Length < 1)
        {
            Debug.LogError("Item has no varient texturs");
            return;
        }
        // An ID equal to or above the array length falls back to the first texture instead of
        // aborting; with 2 textures and an ID of 2, texture 0 is used.
        if (_default_ID >= this._itemTextures.Length)
        {
            Debug.LogError($"default_ID of {this._itemName} was higher than veriant array length.\nID given: {_default_ID}\nMax ID: {_itemTextures.Length}\nUsing texture '0'.");
            _default_ID = 0;
        }

        this._thisRenderer.material.mainTexture = this._itemTextures[_default_ID];


    }

    public void OnInteract()
    {
        // Only interactable PICKUP items react; any other type, or a non-interactable item,
        // ignores interaction entirely.
        if (this._itemType == ItemInteractionType.PICKUP && this._isInteractableItem)
        {
            this._UIManager.SetCrosshair();

            PlayerCoinManager.Instance.AddCoins(this._itemValue);
            // The coin amount and the notification both use _itemValue, so a value left at -1 is
            // subtracted and reported as -1.
            UI_Manager.Instance.NotifyPlayer(this._itemName, this._itemValue);
            AudioSource playerSFXObj = GameObject.FindGameObjectWithTag("PlayerSFXSource")?.GetComponent<AudioSource>();

            if (playerSFXObj != null)
            {
                AudioManager.Instance.Play_PlayerSound(playerSFXObj, SoundEffect.PickUpItem);
            }

            StopAllCoroutines();

            Destroy(this.gameObject);
        }
    }

    public void IsBeingHighlighted(bool hoveredOver)
    {
        // The Outline is re-fetched on every call, so a component added or removed elsewhere is
        // seen, and one is added on demand when an interactable item is hovered.
        this._outlineComponent = GetComponent<Outline>();

        if (hoveredOver && this._isInteractableItem)
        {
            if (this._outlineComponent == null)
            {
                this._outlineComponent = this.gameObject.AddComponent<Outline>();
            }
            this._outlineComponent.enabled = true;
            this._UIManager.SetCrosshair(this._itemType);
        }
        else
        {
            if (this._outlineComponent != null)
            {
                this._outlineComponent.enabled = false;
            }
            // The crosshair is reset on every non-highlight call, including hovers over
            // non-interactable items, so those never show an interaction crosshair.
            this._UIManager.SetCrosshair();
        }

    }
}
