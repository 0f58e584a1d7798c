/*
 * Parameter value kinds; None is zero, the enum's default value.
 */
using System;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    public enum eParameterType
    {
        None,
        Bool,
        Int,
        Float,
        Object
    }
}
