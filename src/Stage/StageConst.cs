/*
 * Two enums: kinds of stage block, and kinds of part whose default value, None, is 0.
 */
using UnityEngine;

namespace Stage
{
    public enum BlockType
    {
        Wall,
        Ground,
    }
    
    public enum OParts
    {
        None,
        RING,
        CHALICE,
        Ingot
    }
}
