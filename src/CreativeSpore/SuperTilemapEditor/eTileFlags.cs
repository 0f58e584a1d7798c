/*
 * Combinable tile flags, one bit each; None (zero) means no flag set.
 */
using System;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{    
    [Flags]
    public enum eTileFlags
    {
        None    = 0x00,
        Updated = 0x01,
        Rot90   = 0x02,
        FlipV   = 0x04,
        FlipH   = 0x08,
    }
}
