/// <summary>
/// Contract for objects whose health a caller can change by a float amount.
/// </summary>
public interface IHasHealth
{
    /// <summary>
    /// Callers passing only an amount get isDamage true and increaseMaxHealth false.
    /// </summary>
    void ChangeHealth(float amount, bool isDamage = true, bool increaseMaxHealth = false);
    void IsDead();
}
