/*
 * In Awake, stores the object found with the Player tag (null if there is none) in the Player
 * variable of this object's behavior agent blackboard.
 */
using Unity.Behavior;
using UnityEngine;

public class InitializeBlackboard : MonoBehaviour
{
    void Awake()
    {
        BehaviorGraphAgent behaviorAgent;
        if (TryGetComponent(out behaviorAgent))
        {
            GameObject playerObject = GameObject.FindWithTag("Player");

            if (behaviorAgent.BlackboardReference != null)
            {
                behaviorAgent.BlackboardReference.SetVariableValue("Player", playerObject);
            }
        }
    }
}
