/*
 * Gives each MonoBehaviour type T one static Instance: the first object to run Awake claims it,
 * later duplicates destroy their own GameObject, and subclasses can choose to survive scene loads.
 */
using UnityEngine;

namespace Abstractions
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T Instance { get; private set; }

        protected virtual bool PersistAcrossScenes => false;

        protected virtual void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this as T;

            if (PersistAcrossScenes)
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        protected virtual void OnDestroy()
        {
            // Only the current holder clears Instance, so destroying a rejected duplicate leaves
            // the live one registered.
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
