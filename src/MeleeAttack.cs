/*
 * Deals a fixed amount of damage to objects that have a Health and are on the masked layers when
 * they enter a trigger forwarded by a separate TriggerRelay.
 */
using UnityEngine;

public class MeleeAttack : MonoBehaviour
{
    [SerializeField] private LayerMask mask;
    [SerializeField] private float damage;
    [SerializeField] private TriggerRelay triggerRelay;
    
    void Start()
    {
        triggerRelay.onTriggerEnter.AddListener(OnTriggerEnter);
    }

    private void OnDestroy()
    {
        // Removes every listener on the relay's event, including any that other components added.
        triggerRelay.onTriggerEnter.RemoveAllListeners();
    }

    void OnTriggerEnter(Collider other)
    {
        if ((1 << other.gameObject.layer & mask) != 0 && other.TryGetComponent<Health>(out Health health))
        {
            health.TakeDamage(damage);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
