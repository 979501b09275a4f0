/*
 * Pairs a list of enemy spawn entries with a health threshold that the Inspector limits to 0–1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Enemy
{

    [Serializable]
    public struct BossPhase
    {
        public List<EnemySpawnEntry> enemies;

        [Range(0f, 1f)]
        public float healthThreshold;
    }

}
