/*
 * Serializable inspector data for WaveArea: an encounter holds waves, and each wave holds spawn
 * entries that give a prefab and a count.
 */
using System;
using System.Collections.Generic;
using ProtocolX14.Combat;

namespace Enemy
{
    [Serializable]
    public class EnemyWave
    {
         public List<EnemySpawnEntry> enemies = new ();
    }

    [Serializable]
    public class EnemyEncounter
    {
        public List<EnemyWave> waves = new ();
    }
}
