/*
 * Combines a Bluetooth device's identification and one of its measurements in one object. Each
 * flat property reads or writes a field of identDevice or measure directly, so setting Name or
 * Value changes that member's field. The constructor takes the identification from the given
 * BluetoothDeviceMeasure and the measurement from its own argument.
 */
using WeldaTix.Model.Images.Chunk;
using System;

namespace WeldaTix.Model.Images.Bluetooth
{
    [Serializable]
    internal class BtDeviceMeausure
    {
        private BtIdentDevice identDevice;
        private BtMeasure measure;

        public BtIdentDevice IdentDevice { get => identDevice; set => identDevice = value; }
        public e_BtDeviceUse DeviceUse { get => identDevice.deviceUse; set => identDevice.deviceUse = value; }
        public int Status { get => identDevice.status; set => identDevice.status = value; }
        public string Address { get => identDevice.address; set => identDevice.address = value; }
        public string Name { get => identDevice.name; set => identDevice.name = value; }
        public int ConnectState { get => identDevice.connectState; set => identDevice.connectState = value; }
        public ushort MinReadPeriod { get => identDevice.minReadPeriod; set => identDevice.minReadPeriod = value; }
        public ushort ReadPeriod { get => identDevice.readPeriod; set => identDevice.readPeriod = value; }
        public BtMeasure Measure { get => measure; set => measure = value; }
        /// <summary>
        /// Measurement properties forward to measure; NameMeasure reads the measurement's name
        /// field, which is separate from the device's Name.
        /// </summary>
        public e_MeasureType Ident { get => measure.ident; set => measure.ident = value; }
        public float Value { get => measure.value; set => measure.value = value; }
        public e_BtMeasureValid Valid { get => measure.valid; set => measure.valid = value; }
        public e_BtMeasureUse Use { get => measure.use; set => measure.use = value; }
        public string NameMeasure { get => measure.name; set => measure.name = value; }
        public string Unit { get => measure.unit; set => measure.unit = value; }

        /// <summary>
        /// Only IdentDevice is taken from the device argument; its other members are not read here.
        /// </summary>
        public BtDeviceMeausure(BluetoothDeviceMeasure device, BtMeasure lMeasure)
        {
            IdentDevice = device.IdentDevice;
            Measure = lMeasure;
        }
    }
}
