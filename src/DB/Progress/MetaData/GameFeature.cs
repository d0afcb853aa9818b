/*
 * Game feature ids 1 to 5; _length is 85, above every named id.
 */
using System;

namespace DB.Progress.MetaData
{
    public enum GameFeature
    {
        freeChest=1,
        boosterSelectWindow=2,
        race_expert_mode = 3,
        stylingPartition = 4,
        race_rollon_mode = 5,
        _length = 85
    }
}
