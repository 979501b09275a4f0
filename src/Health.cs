/*
 * Tracks health and armor for one object and applies damage by passing current armor, health, the
 * damage and fortify toughness to DamageResolver.Apply, then storing the armor and health it
 * returns. Every change raises the per-instance OnHealthChanged and the static OnAnyHealthChanged
 * with a fresh HealthChangedArgs snapshot. Invincibility blocks both TakeDamage overloads but not
 * healing or repair. Runtime maxima are copied from the serialized base values in Start and again
 * whenever a max is raised or set.
 */
using System;
using ProtocolX14.Combat;
using UnityEngine;
using UnityEngine.Serialization;

public class Health : MonoBehaviour
{
    [FormerlySerializedAs("maxHealth")] [SerializeField]
    private float maxBaseHealth = 100.0f;
    [FormerlySerializedAs("maxArmor")] [SerializeField]
    private float maxBaseArmor = 100.0f;
    [SerializeField] private AudioSource _audioSource;

    /// <summary>
    /// Runtime maxima; they stay zero until Start copies the base values, so a Heal before Start is
    /// clamped to 0.
    /// </summary>
    private float _maxHealth;
    private float _maxArmor;
    /// <summary>
    /// Toughness handed to DamageResolver on every hit; zero means no fortify is active.
    /// </summary>
    private float _fortifyToughness;
    private float _currentHealth;
    private float _currentArmor;
    
    private bool isInvincible = false;

    public float CurrentArmor => _currentArmor;
    public float MaxBaseArmor => maxBaseArmor;
    public float MaxHealth => _maxHealth;
    public float CurrentHealth => _currentHealth;
    
    public event Action<HealthChangedArgs> OnHealthChanged;
    public event Action OnDeath;
    public event Action<Vector3> OnDamageTaken;

    public static event Action<Health, HealthChangedArgs> OnAnyHealthChanged;
    public static event Action<Health> OnAnyDamaged;
    public static event Action<Health> OnAnyDeath;

    private void Start()
    {
        _currentHealth = maxBaseHealth;
        _currentArmor = maxBaseArmor;

        _maxHealth = maxBaseHealth;
        _maxArmor = maxBaseArmor;
        
        RaiseHealthChanged();
    }

    /// <summary>
    /// The instance event and the static event receive the same args object.
    /// </summary>
    private void RaiseHealthChanged()
    {
        var args = new HealthChangedArgs(_maxHealth, _currentHealth, _maxArmor, _currentArmor);
        OnHealthChanged?.Invoke(args);
        OnAnyHealthChanged?.Invoke(this, args);
    }

    /// <summary>
    /// Makes the health invincible, should be called on the objects Awake
    /// </summary>
    public void SetInvincible()
    {
        isInvincible = true;
    }

    /// <summary>
    /// Makes the health object mortal
    /// </summary>
    public void RemoveInvincibility()
    {
        isInvincible = false;
    }

    /// <summary>
    /// Applies damage and notifies OnDamageTaken subscribers of the damage source position
    /// </summary>
    public void TakeDamage(float damage, Vector3 sourcePosition)
    {
        // An invincible object raises no OnDamageTaken, plays no sound and fires no events.
        if (isInvincible)
        {
            return;
        }

        // Fires before the damage is applied, so subscribers reading CurrentHealth still see the
        // pre-hit value.
        OnDamageTaken?.Invoke(sourcePosition);
        TakeDamage(damage);
    }

    /// <summary>
    /// Applies damage without a damage origin
    /// </summary>
    public void TakeDamage(float damage)
    {
        if (isInvincible)
        {
            return;
        }
        
        PlaySound();
        // Zero or negative damage still plays the sound and runs through the resolver, but it does
        // not raise OnAnyDamaged.
        if (damage > 0f) OnAnyDamaged?.Invoke(this);

        var result = DamageResolver.Apply(_currentArmor, _currentHealth, damage, _fortifyToughness);
        _currentArmor = result.Armor;
        _currentHealth = result.Health;

        RaiseHealthChanged();
        // Death events fire after RaiseHealthChanged, so listeners already have the final values;
        // the static event runs before the instance event.
        if (result.IsLethal)
        {
            OnAnyDeath?.Invoke(this);
            OnDeath?.Invoke();
        }
    }

    public void Heal(float heal)
    {
        // Clamped to the max: 90 + 25 with a max of 100 gives 100. A negative amount is not
        // clamped below zero.
        _currentHealth = Mathf.Min(_currentHealth + heal, _maxHealth);
        RaiseHealthChanged();
    }

    public void Repair(float repair)
    {
        _currentArmor = Mathf.Min(_currentArmor + repair, _maxArmor);
        RaiseHealthChanged();
    }

    public void FillHealthToMax()
    {
        _currentHealth = _maxHealth;
        RaiseHealthChanged();
    }

    public void FillArmorToMax()
    {
        _currentArmor = _maxArmor;
        RaiseHealthChanged();
    }
    /// <summary>
    /// Raises the max but leaves current health as it is, whereas SetMaxHealth also refills health
    /// to the new max.
    /// </summary>
    public void RaiseMaxHealth(float amount)
    {
        maxBaseHealth += amount;

        _maxHealth = maxBaseHealth;
        
        RaiseHealthChanged();
    }

    public void SetMaxHealth(float value)
    {
        maxBaseHealth = value;
        _maxHealth = maxBaseHealth;
        _currentHealth = _maxHealth;
        RaiseHealthChanged();
    }

    public void RaiseMaxArmor(float amount)
    {
        maxBaseArmor += amount;
        
        _maxArmor = maxBaseArmor;
        
        RaiseHealthChanged();
    }

    public void SetMaxArmor(float value)
    {
        maxBaseArmor = value;
        _maxArmor = maxBaseArmor;
        _currentArmor = _maxArmor;
        RaiseHealthChanged();
    }

    /// <summary>
    /// Replaces any earlier toughness instead of adding to it.
    /// </summary>
    public void AddFortify(float toughness)
    {
        _fortifyToughness = toughness;
        RaiseHealthChanged();
    }

    public void RemoveFortify()
    {
        _fortifyToughness = 0f;
        RaiseHealthChanged();
    }

    private void PlaySound()
    {
        if (_audioSource == null)
        {
            return;
        }
        
        _audioSource.Play();
    }
}

/// <summary>
/// Snapshot of both maxima and both current values, taken when the change was raised.
/// </summary>
public class HealthChangedArgs : EventArgs
{
    public float MaxHealth;
    public float CurrentHealth;

    public float CurrentArmor;
    public float MaxArmor;

    public HealthChangedArgs(float maxHealth, float currentHealth, float maxArmor, float currentArmor)
    {
        this.MaxHealth = maxHealth;
        this.CurrentHealth = currentHealth;
        
        this.CurrentArmor = currentArmor;
        this.MaxArmor = maxArmor;
    }
}
