using System;

namespace WeldaTix.Model.Images.Chunk
{
    [Serializable]
    enum e_MeasureType
    {
        /// <summary>
        /// Members take implicit values from zero, so inserting one shifts every later value.
        /// </summary>
        MEASURE_CODE_VOLTAGE,			///< Voltage
        MEASURE_CODE_CURRENT,			///< Current
        MEASURE_CODE_FREQUENCY,			///< Frequency
        MEASURE_CODE_IMPEDANCE,			///< Impedance
        MEASURE_CODE_CAPACITANCE,		///< Capacitance
        MEASURE_CODE_TEMPERATURE,		///< Device temperature
        MEASURE_CODE_ABSOLUTE_HUMIDITY,	///< Absolute humidity
        MEASURE_CODE_SPECIFIC_HUMIDITY,	///< Specific humidity
        MEASURE_CODE_RELATIVE_HUMIDITY,	///< Relative humidity
        MEASURE_CODE_DISTANCE,			///< Distance
        MEASURE_CODE_ACTIVE_POWER,		///< Active power
        MEASURE_CODE_REACTIVE_POWER,	///< Reactive power
        MEASURE_CODE_APPARENT_POWER,	///< Apparent power
        MEASURE_CODE_RIPPLE,			///< Ripple
        MEASURE_CODE_CF,				///< CF
        MEASURE_CODE_TRANSMITTANCE,		///< Transmittance
        /// <summary>
        /// Unlike the other enums here, this one has no count member at the end.
        /// </summary>
        MEASURE_CODE_TEMPERATURE_ATM	///< Atmospheric temperature
    }
}
