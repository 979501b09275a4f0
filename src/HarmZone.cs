/*
 * Trigger volume that damages objects with a Health on the selected layers, both on entry and
 * while they stay inside. Each object is tracked by instance ID, so it takes damage at most once
 * per damageInterval seconds. Leaving the volume clears its record.
 */
using System.Collections.Generic;
using UnityEngine;

public class HarmZone : MonoBehaviour
{
    [SerializeField] private float damage = 10f;
    [SerializeField] private float damageInterval = 1f;
    [SerializeField] private LayerMask affectedLayers;

    private readonly Dictionary<int, float> _lastDamageTime = new Dictionary<int, float>();

    private void OnTriggerEnter(Collider other)
    {
        TryDamage(other.gameObject);
    }

    private void OnTriggerStay(Collider other)
    {
        TryDamage(other.gameObject);
    }

    private void OnTriggerExit(Collider other)
    {
        _lastDamageTime.Remove(other.gameObject.GetInstanceID());
    }

    private void TryDamage(GameObject other)
    {
        // Layer mask test: an object on layer 3 needs bit 1 << 3 = 8 set in affectedLayers.
        if ((affectedLayers.value & (1 << other.layer)) == 0)
            return;

        if (!other.TryGetComponent<Health>(out Health health))
            return;

        int id = other.GetInstanceID();
        float now = Time.time;
        // With an interval of 1, a first hit at 0 s is followed by skips at 0.4 s and 0.9 s and
        // another hit at 1.0 s.
        if (_lastDamageTime.TryGetValue(id, out float last) && now - last < damageInterval)
            return;

        _lastDamageTime[id] = now;
        health.TakeDamage(damage);
    }
}
