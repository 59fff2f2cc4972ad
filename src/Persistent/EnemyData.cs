/*
 * Serializable stat blocks; EnemyEntity and CatEntity each keep one and change its hp, xp and
 * level in place.
 */
using System;

namespace Persistent
{
    [Serializable]
    public struct Stats
    {
        public int level;
        public int xp;
        public int hp;
        public int maxhp;
        public int pdmg;
    }

    [Serializable]
    public struct EnemyData
    {
        public Stats stats;
    }

    [Serializable]
    public struct CatData
    {
        public Stats stats;
    }
}
