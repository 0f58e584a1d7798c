/*
 * Autotiling mode flags; distinct bits, so modes combine with bitwise OR.
 */
using System;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    [Flags]
    public enum eAutotilingMode
    {
        Self = 0x01,
        Other = 0x02,
        Group = 0x04
    }
}
