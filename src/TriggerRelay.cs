/*
 * Forwards this object's trigger enter, stay and exit callbacks to UnityEvents assigned in the
 * inspector, passing the other collider unchanged so listeners elsewhere can react to this
 * collider's contacts.
 */
using UnityEngine;
using UnityEngine.Events;

public class TriggerRelay : MonoBehaviour
{
    public UnityEvent<Collider> onTriggerEnter;
    public UnityEvent<Collider> onTriggerStay;
    public UnityEvent<Collider> onTriggerExit;

    private void OnTriggerEnter(Collider other)
    {
        onTriggerEnter.Invoke(other);
    }

    private void OnTriggerStay(Collider other)
    {
        onTriggerStay.Invoke(other);
    }

    private void OnTriggerExit(Collider other)
    {
        onTriggerExit.Invoke(other);
    }
}
