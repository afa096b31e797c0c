using System;

namespace WeldaTix.Model.Images.Chunk;

[Serializable]
enum e_BtDeviceUse
{
    BT_DEV_DELETED,		///< Never use
    BT_DEV_USED,		///< Used in binding
    BT_DEV_UNUSED,		///< Unused
    /// <summary>
    /// Last member counts the values above, so it must stay last.
    /// </summary>
    NB_BT_DEV_VALUES,   ///< Number of values
    Bt_Not_Used = BT_DEV_UNUSED
}
