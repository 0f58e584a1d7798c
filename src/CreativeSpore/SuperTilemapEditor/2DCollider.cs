using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    #region Collider Definition

    /// <summary>
    /// 2D Collider type for each tile
    /// </summary>
    public enum e2DColliderType
    {
        /// <summary>
        /// Edge colliders give outlines only, while polygon colliders enclose a filled area.
        /// </summary>
        EdgeCollider2D,
        PolygonCollider2D
    }

    /// <summary>
    /// Collier type: 2D, 3D or none
    /// </summary>
    public enum eColliderType
    {
        /// <summary>
        /// None is the first member, so it is the default value for an unset field.
        /// </summary>
        None,
        _2D,
        _3D
    }

    /// <summary>
    /// When using 3D colliders, this option is used to set the collider type for each tile
    /// </summary>
    public enum eTileCollider { None, Full, Polygon }

    #endregion
}
