using System;

namespace WeldaTix.Model.Images.Chunk;

/// <summary>
/// Measure validity
/// </summary>
[Serializable]
enum e_BtMeasureValid
{
    BT_MEAS_VAL_WAIT,      ///< Waiting
    BT_MEAS_VAL_OK,        ///< OK
    BT_MEAS_VAL_OL,        ///< Overflow
    /// <summary>
    /// Last member counts the values above, so it must stay last.
    /// </summary>
    NB_BT_MEAS_VAL_VALUES
}
