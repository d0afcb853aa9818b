/*
 * Achievement ids: race ones start at 100 and resource ones at 200.
 */
using System;

namespace DB.Progress.Achivements
{
    public enum AchivementId
    {
        race_winner = 100,
        race_burnout = 101,

        resource_sixth_sense =200
    }
}
