using System;

namespace WeldaTix.Model.Images.Chunk;

/// <summary>
/// Structure representing a device of the sensor imager
/// </summary>
[Serializable]
struct BtIdentDevice
{
    /// <summary>
    /// Check both deviceUse and connectState before trusting status.
    /// </summary>
    public e_BtDeviceUse deviceUse;					/// Device state (used/unused ...)
    /// <summary>
    /// Read connection state from its own field rather than only from these bits.
    /// </summary>
    public int status;								/// Real Time status.
                                                    /// It is a bitfield containing information about the device status, eventual error and connection state for the histogram chunk.
                                                    /// Be careful user must analyse the connect state and the real use
    public string address;							/// Device address
    public string name;								/// Device company ...
    public int connectState;						/// Device connection state (connected or not ...)
    /// <summary>
    /// Minimum read period, presumably a lower bound for readPeriod.
    /// </summary>
    public UInt16 minReadPeriod;					/// Device minimum read period
    public UInt16 readPeriod;						/// Device read period
}
