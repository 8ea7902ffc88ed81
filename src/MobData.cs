/*
 * Keeps a mob type's health and attack numbers in an asset, set in the inspector and readable only
 * through get-only properties.
 */
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Stats a mob copies in its Start.
/// </summary>
public class MobData : ScriptableObject
{
    [Header("Health")]
    [SerializeField] private float _maximumHealth = 2;
    [SerializeField] private float _currentHealth = 2;

    [Header("Attack")]
    [SerializeField] private float _attackDamage = 10;
    [SerializeField] private float _attackRange = 1.5f;
    [SerializeField] private float _attackHeight = 2;
    /// <summary>
    /// FormerlySerializedAs lets Unity load values saved under the old field name into this one, so
    /// existing assets keep their radius.
    /// </summary>
    [SerializeField, FormerlySerializedAs("_attackSphereCircumfrence")] private float _attackSphereRadius = 1.5f;

    public float MaximumHealth => _maximumHealth;
    public float CurrentHealth => _currentHealth;
    public float AttackDamage => _attackDamage;
    public float AttackRange => _attackRange;
    public float AttackHeight => _attackHeight;
    public float AttackSphereRadius => _attackSphereRadius;
}
