/*
 * A serializable pairing of an enemy prefab with a spawn count that can be edited in the
 * Inspector.
 */
using System;
using UnityEngine;

namespace Enemy
{

    [Serializable]
    public struct EnemySpawnEntry
    {
        public GameObject prefab;
        public int count;
    }

}
