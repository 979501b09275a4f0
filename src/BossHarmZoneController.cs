/*
 * Switches a boss damage zone on or off by enabling or disabling the SphereCollider on the
 * assigned sphere object together with the spinning effect object; Start leaves the zone switched
 * off.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class BossHarmZoneController : MonoBehaviour
{
    [SerializeField] private GameObject _sphere;
    [SerializeField] private GameObject _vfxRing;
    [FormerlySerializedAs("_vfySpinning")] [SerializeField] private GameObject _vfxSpinning;
    [SerializeField] private GameObject _vfxGround;
    
    private SphereCollider _collider;

    private void Start()
    {
        _collider = _sphere.GetComponent<SphereCollider>();
        DeactivateDamageZone();
    }
    
    public void ActivateDamageZone()
    {
        // The collider is looked up again on each call, so activation works even when it runs
        // before Start has cached it.
        _collider = _sphere.GetComponent<SphereCollider>();
        _vfxSpinning.SetActive(true);
        _collider.enabled = true;
    }
    
    public void DeactivateDamageZone()
    {
        _collider = _sphere.GetComponent<SphereCollider>();
        _collider.enabled = false;
        _vfxSpinning.SetActive(false);
    }

    private void Update()
    {
        
    }
}
