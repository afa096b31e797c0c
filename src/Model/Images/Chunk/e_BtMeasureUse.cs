using System;

namespace WeldaTix.Model.Images.Chunk;

/// <summary>
/// Measure state
/// </summary>
[Serializable]
enum e_BtMeasureUse
{
    BT_MEAS_UNKNOWN,		///< Unknown
    /// <summary>
    /// The comments split the states by whether the measure is compensable.
    /// </summary>
    BT_MEAS_UNUSED,		///< Unused (if it is compensable in binding)
    BT_MEAS_USED,			///< In use (if it is compensable in binding and that it is compensated)
    BT_MEAS_INFLUENCE,		///< Influence the measure (if it is not compensable in binding)
    /// <summary>
    /// Last member counts the values above, so it must stay last.
    /// </summary>
    NB_BT_MEAS_USE_VALUES,
    Bt_Measure_Not_Used = BT_MEAS_UNKNOWN	///< Empty slot
}
