using UnityEngine;

/// <summary>
/// The player's health. A mob's damage sphere finds it through IHasHealth, and every change is
/// shown on the HUD's health bar.
/// </summary>
public class PlayerScr_HealthController : MonoBehaviour, IHasHealth
{
    [Header("Health Settings")]
    [SerializeField] private float _maximumHealth = 100;
    [SerializeField] private float _currentHealth = 100;

    /// <summary>
    /// increaseMaxHealth raises only the maximum. Damage that takes health to zero calls IsDead, and
    /// healing stops at the maximum.
    /// </summary>
    public void ChangeHealth(float amount, bool isDamage = true, bool increaseMaxHealth = false) //IHasHealth
    {
        if (increaseMaxHealth)
        {
            this._maximumHealth += amount;
        }
        else if (isDamage)
        {
            this._currentHealth -= amount;

            if (this._currentHealth <= 0)
            {
                this._currentHealth = 0;
                this.UpdateHealthUI();
                this.IsDead();
                return;
            }
        }
        else
        {
            this._currentHealth += amount;

            if (this._currentHealth > this._maximumHealth)
            {
                this._currentHealth = this._maximumHealth;
            }
        }

        this.UpdateHealthUI();
    }

    /// <summary>
    /// Health comes back in full and the player is returned to the overworld spawn.
    /// </summary>
    public void IsDead() //IHasHealth
    {
        this._currentHealth = this._maximumHealth;
        this.UpdateHealthUI();
        SceneManager_Scr.Instance.ReturnPlayerToOverworld();
    }

    public void GetPlayerHealthStats(out float maxHealth, out float currentHealth)
    {
        maxHealth = this._maximumHealth;
        currentHealth = this._currentHealth;
    }

    public void SetHealth(float currentHealth, float maxHealth)
    {
        this._maximumHealth = maxHealth;
        this._currentHealth = currentHealth;
        this.UpdateHealthUI();
    }

    private void UpdateHealthUI()
    {
        UI_Manager.Instance.SetHealth((int)this._currentHealth, (int)this._maximumHealth);
    }
}
