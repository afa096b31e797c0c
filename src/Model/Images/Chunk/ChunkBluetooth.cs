/*
 * Decodes a block of raw bytes into up to three Bluetooth device records, each with up to three
 * measures, and keeps only the devices that are in use and connected. ChunkBluetooth reads three
 * fixed 148-byte device records. Each BluetoothDeviceMeasure reads its header fields from fixed
 * offsets. It then builds one BtMeasureDataBase per measure slot, choosing the slot's layout from
 * the device label, and reads the measure fields through them. Measure slots marked as not used
 * are dropped. Strings are read as zero-terminated UTF-8 from fixed-width fields.
 */
using OxyPlot.Series;
using WeldaTix.Model;
using System;
using System.Collections.Generic;
using System.Text;


namespace WeldaTix.Model.Images.Chunk
{
    /// <summary>
    /// Maps a measure field name to its byte offset within the measure area of a device record. The
    /// offset is the field's position inside one measure plus the point where that measure begins.
    /// </summary>
    [Serializable]
    class BtMeasureDataBase
    {
        int size;
        int offsetStart;
        public int Size { get { return size; } }

        Dictionary<string, int> dictionnaireOffsetBtMeasure = new Dictionary<string, int>();


        /// <summary>
        /// Only the exact string "Align" selects the 27-byte layout. Any other value selects the
        /// 29-byte layout, whose fields all sit one byte later. The offset argument is where this
        /// measure starts inside the measure area.
        /// </summary>
        public BtMeasureDataBase(string Align, int offset)
        {
            if (Align == "Align")
            {
                InitDictionnaireOffsetBtMeasureAlign();
                size = 27;
            }
            else
            {
                InitDictionnaireOffsetBtMeasureNoAlign();
                size= 29;
            }
            offsetStart = offset;
        }

        /// <summary>
        /// Same field order as the aligned layout, with every field shifted by one byte and two
        /// more bytes of length in total.
        /// </summary>
        private void InitDictionnaireOffsetBtMeasureNoAlign()
        {
            dictionnaireOffsetBtMeasure.Add("ident", 3);
            dictionnaireOffsetBtMeasure.Add("value", 7);
            dictionnaireOffsetBtMeasure.Add("valid", 11);
            dictionnaireOffsetBtMeasure.Add("use", 15);
            dictionnaireOffsetBtMeasure.Add("name", 19);
            dictionnaireOffsetBtMeasure.Add("unit", 25);
        }

        private void InitDictionnaireOffsetBtMeasureAlign()
        {
            dictionnaireOffsetBtMeasure.Add("ident", 2);
            dictionnaireOffsetBtMeasure.Add("value", 6);
            dictionnaireOffsetBtMeasure.Add("valid", 10);
            dictionnaireOffsetBtMeasure.Add("use", 14);
            dictionnaireOffsetBtMeasure.Add("name", 18);
            dictionnaireOffsetBtMeasure.Add("unit", 24);
        }

        /// <summary>
        /// Throws KeyNotFoundException for any key outside the six added by the init methods. For
        /// example, "value" in an aligned layout starting at 29 gives 6 + 29 = 35.
        /// </summary>
        public int GetOffset(string key)
        {
            return dictionnaireOffsetBtMeasure[key]+offsetStart; 
        }

    }

    /// <summary>
    /// One device record: a device-use word, an identity block and three measure slots, followed by
    /// two read periods. These properties forward to the identDevice fields.
    /// </summary>
    [Serializable]
    class BluetoothDeviceMeasure
    {
        BtIdentDevice identDevice;
        List<BtMeasure> listMeasure;

        public BtIdentDevice IdentDevice
        {
            get { return identDevice; }
            set { identDevice = value; }
        }

        public e_BtDeviceUse DeviceUse
        {
            get { return identDevice.deviceUse; }
            set { identDevice.deviceUse = value; }
        }
        public int Status
        {
            get { return identDevice.status; }
            set { identDevice.status = value; }
        }
		public string Address
		{
			get { return identDevice.address; }
			set { identDevice.address = value; }
		}
		public string Name
		{
			get { return identDevice.name; }
			set { identDevice.name = value; }
		}
        public int ConnectState
        {
            get { return identDevice.connectState; }
            set { identDevice.connectState = value; }
        }

        public UInt16 MinReadPeriod
        {
            get { return identDevice.minReadPeriod; }
            set { identDevice.minReadPeriod = value; }
        }

        public UInt16 ReadPeriod
        {
            get { return identDevice.readPeriod; }
            set { identDevice.readPeriod = value; }
        }

        public List<BtMeasure> ListMeasure
        {
            get { return listMeasure; }
            set { listMeasure = value; }
        }

        Dictionary<string, int> dictionnaireOffsetBtDevice = new Dictionary<string, int>();
        Dictionary<string, int> dictionnaireOffsetBtIdentDevice= new Dictionary<string, int>();
        Dictionary<string, int> dictionnaireOffsetBtMeasureAlign = new Dictionary<string, int>();
        Dictionary<string, int> dictionnaireOffsetBtMeasureNoAlign = new Dictionary<string, int>();
        Dictionary<string, int> dictionnaireOffsetBtMeasure2= new Dictionary<string, int>();


        /// <summary>
        /// Filled once per instance by InitDictionnaireOffsetBtMeasureDatabase with the keys
        /// "Measure0" to "Measure2", which InitMeasure looks up by slot number.
        /// </summary>
        Dictionary<string, BtMeasureDataBase> dictionnaryDevice = new Dictionary<string, BtMeasureDataBase>();
		/// <summary>
		/// Offsets below are relative to offsetStart, the start of this device's record in data.
		/// The dictionaries must be filled before any field is read.
		/// </summary>
		public BluetoothDeviceMeasure(Byte[] data, int NbMeasure, int offsetStart, string Device)
		{
			int decalageMeasure;
			int offsetStartDevice;
			int i = 0;

			InitDictionnaireOffsetBtDevice();
			InitDictionnaireOffsetBtIdentDevice();
			InitDictionnaireOffsetBtMeasureDatabase(Device);
			
			ListMeasure = new List<BtMeasure>();

			DeviceUse = (e_BtDeviceUse)LectureFichier.ValeurChamp(data, offsetStart + dictionnaireOffsetBtDevice["deviceUse"], 4, true);
			offsetStartDevice = dictionnaireOffsetBtDevice["device"];
			// Identity fields sit inside the block that starts 4 bytes into the record. For
			// example, address is at offsetStart + 4 + 4 and name at offsetStart + 4 + 22.
			Status = LectureFichier.ValeurChamp(data, offsetStart + offsetStartDevice + dictionnaireOffsetBtIdentDevice["status"], 4, true);
			Address = ValeurChampString(data, offsetStart + offsetStartDevice + dictionnaireOffsetBtIdentDevice["address"], 18);
            Name = ValeurChampString(data, offsetStart + offsetStartDevice + dictionnaireOffsetBtIdentDevice["name"], 30);
            ConnectState = (UInt16)LectureFichier.ValeurChamp(data, offsetStart + offsetStartDevice + dictionnaireOffsetBtIdentDevice["connectState"], 1,true);

			// The measure area begins at byte 57, right after the 4-byte device use and the
			// 53-byte identity block.
			decalageMeasure = dictionnaireOffsetBtDevice["measure"];

			// All three slots are always decoded, so ListMeasure ends up with between zero and
			// three entries, in slot order.
			for (i = 0; i < 3; i++)
			{
				BtMeasure Measure = new BtMeasure();

				InitMeasure(data, out Measure, offsetStart + decalageMeasure, "Measure"+i);

                if (Measure.use != e_BtMeasureUse.Bt_Measure_Not_Used) // remove not used measure
				ListMeasure.Add(Measure);
			}

			// The read periods come after the measure area, at 144 and 146. A record is therefore
			// 148 bytes, the stride ChunkBluetooth uses.
			MinReadPeriod = (UInt16)LectureFichier.ValeurChamp(data, offsetStart + dictionnaireOffsetBtDevice["minReadPeriod"], 2,true);
			ReadPeriod = (UInt16)LectureFichier.ValeurChamp(data, offsetStart + dictionnaireOffsetBtDevice["readPeriod"], 2,true);

		}

        private void InitDictionnaireOffsetBtDevice()
        {
            dictionnaireOffsetBtDevice.Add("deviceUse", 0);
            dictionnaireOffsetBtDevice.Add("device", 4);
            dictionnaireOffsetBtDevice.Add("measure", (4 + 52 + 1));
            dictionnaireOffsetBtDevice.Add("minReadPeriod", 144);
            dictionnaireOffsetBtDevice.Add("readPeriod", 146);

        }

        private void InitDictionnaireOffsetBtIdentDevice()
        {
            dictionnaireOffsetBtIdentDevice.Add("status", 0);
            dictionnaireOffsetBtIdentDevice.Add("address", 4);
            dictionnaireOffsetBtIdentDevice.Add("name", 22);
            // Status takes 4 bytes, address 18 and name 30, so connectState is the single byte at
            // 52 of the identity block.
            dictionnaireOffsetBtIdentDevice.Add("connectState", 4 + 30 + 18); // 52
        }

        /// <summary>
        /// The three layouts differ in padding and alignment yet give the same absolute positions.
        /// Slot idents land at 57+60-57, that is 60, 88 and 116 from the record start. For example,
        /// for the default layout Measure2 starts at 29+27=56, so its ident is at 57+56+3 = 116.
        /// For "Device2" Measure2 starts at 3+54=57, so its ident is at 57+57+2 = 116.
        /// </summary>
        private void InitDictionnaireOffsetBtMeasureDatabase(string key)
        {
            switch (key)
            {
                case "Device1":
                    dictionnaryDevice.Add("Measure0", new BtMeasureDataBase ("Align",1));
                    dictionnaryDevice.Add("Measure1", new BtMeasureDataBase("Align", 2+ dictionnaryDevice["Measure0"].Size ));
                    dictionnaryDevice.Add("Measure2", new BtMeasureDataBase("NoAlign", 2+ dictionnaryDevice["Measure0"].Size + dictionnaryDevice["Measure1"].Size ));
                    break;
                case "Device2":
                    dictionnaryDevice.Add("Measure0", new BtMeasureDataBase("Align", 1));
                    dictionnaryDevice.Add("Measure1", new BtMeasureDataBase("Align", 2 + dictionnaryDevice["Measure0"].Size ));
                    dictionnaryDevice.Add("Measure2", new BtMeasureDataBase("Align", 3+ dictionnaryDevice["Measure0"].Size + dictionnaryDevice["Measure1"].Size ));
                    break;
                default:
                    dictionnaryDevice.Add("Measure0", new BtMeasureDataBase("NoAlign", 0));
                    dictionnaryDevice.Add("Measure1", new BtMeasureDataBase("Align", dictionnaryDevice["Measure0"].Size));
                    dictionnaryDevice.Add("Measure2", new BtMeasureDataBase("NoAlign", dictionnaryDevice["Measure0"].Size+ dictionnaryDevice["Measure1"].Size));
                    break;
            }
        }


        /// <summary>
        /// Reads one slot. ident, valid and use are 4-byte words, value is a 4-byte float, name is
        /// at most 6 bytes and unit at most 5.
        /// </summary>
        private void InitMeasure(Byte[] data, out BtMeasure Measure, int offsetStart, string key)
        {
            Measure.ident = (e_MeasureType)LectureFichier.ValeurChamp(data, offsetStart + dictionnaryDevice[key].GetOffset("ident"),4, true);
            // BitConverter.ToSingle reads the float in the machine's byte order.
            Measure.value = BitConverter.ToSingle(data, offsetStart + dictionnaryDevice[key].GetOffset("value"));
            Measure.name = ValeurChampString(data, offsetStart + dictionnaryDevice[key].GetOffset("name"), 6);
            Measure.valid = (e_BtMeasureValid)LectureFichier.ValeurChamp(data, offsetStart + dictionnaryDevice[key].GetOffset("valid"), 4, true);
            Measure.use = (e_BtMeasureUse)LectureFichier.ValeurChamp(data, offsetStart + dictionnaryDevice[key].GetOffset("use"), 4, true);
            Measure.unit = ValeurChampString(data, offsetStart + dictionnaryDevice[key].GetOffset("unit"), 5);
        }

        /// <summary>
        /// Copies at most size bytes starting at offset and stops at the first zero byte. The
        /// length excludes that zero, so a field that starts with zero gives an empty string, and a
        /// field with no zero uses all size bytes.
        /// </summary>
        public static unsafe string ValeurChampString(byte[] data, int offset, int size)
        {
            sbyte[] tabdata = new sbyte[size];
            int dataSize;

            for (dataSize = 0; dataSize < size; dataSize++)
            {
                tabdata[dataSize] = (sbyte)data[offset + dataSize];
                if (data[offset + dataSize] == 0)
                {
                    break;
                }
            }

            Encoding enc = Encoding.UTF8;

            String stringValue;
            fixed ( sbyte* psbyte = tabdata)
            {
                // The copied bytes are decoded as UTF-8, so one character may span several bytes
                // of the field.
                stringValue = new string(psbyte , 0, dataSize, enc);
            }

            return stringValue;
        }

    }


    /// <summary>
    /// Holds the decoded devices that are in use and connected. There are between zero and three,
    /// kept in record order.
    /// </summary>
    [Serializable]
    class ChunkBluetooth
    {
        private List<BluetoothDeviceMeasure> listBTDevice;

        public List<BluetoothDeviceMeasure> ListBTDevice
        {
            get { return listBTDevice; }
            set { listBTDevice = value; }
        }

        public ChunkBluetooth(byte[] data, int Offsetstart, int NbDevice, int NbDeViceByMeasure)
        {
            ListBTDevice = new List<BluetoothDeviceMeasure>();

            // "Device0" matches no case in InitDictionnaireOffsetBtMeasureDatabase, so the first
            // record uses the default measure layout.
            BluetoothDeviceMeasure device1 = new BluetoothDeviceMeasure(data, NbDeViceByMeasure, Offsetstart, "Device0");
            // A device is kept only if its use is not Bt_Not_Used and its connect state equals
            // exactly 1.
            if((device1.DeviceUse != e_BtDeviceUse.Bt_Not_Used) && (device1.ConnectState == 1)) ListBTDevice.Add(device1);

            // Records follow each other every 148 bytes, so the three records span Offsetstart to
            // Offsetstart + 444.
            BluetoothDeviceMeasure device2 = new BluetoothDeviceMeasure(data, NbDeViceByMeasure, Offsetstart + 148, "Device1");
            if ((device2.DeviceUse != e_BtDeviceUse.Bt_Not_Used) && (device2.ConnectState == 1)) ListBTDevice.Add(device2);

            BluetoothDeviceMeasure device3 = new BluetoothDeviceMeasure(data, NbDeViceByMeasure, Offsetstart + 296, "Device2");
            if ((device3.DeviceUse != e_BtDeviceUse.Bt_Not_Used) && (device3.ConnectState == 1)) ListBTDevice.Add(device3);
            
        }

    }
}
