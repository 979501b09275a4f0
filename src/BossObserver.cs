/*
 * Start and Update are empty, so this component has no runtime effect.
 */
using UnityEngine;

public class BossObserver : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
