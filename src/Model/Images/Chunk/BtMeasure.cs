using System;

namespace WeldaTix.Model.Images.Chunk;

/// <summary>
/// Structure representing a measure fo the sensor imager
/// </summary>
[Serializable]
struct BtMeasure
{        
    /// <summary>
    /// The name and unit strings describe the measure that ident identifies.
    /// </summary>
    public e_MeasureType ident;						/// Measure identifier
    public float value;								/// Measure value
    /// <summary>
    /// Check validity before using value, since overflow and waiting states exist.
    /// </summary>
    public e_BtMeasureValid valid;					/// Measure state
    public e_BtMeasureUse use;						/// Measure use state
    public string name;								/// Measure name
    public string unit;								/// Measure unit
}
