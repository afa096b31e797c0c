/*
 * Wraps one Bluetooth measurement record for display in a WPF table and lets the user apply its
 * reading to the image's physical parameters. Each instance belongs to a TabBluetoothViewModel. It
 * scans that tab's list so that only one reading per quantity is applied at a time, with all
 * humidity types counting as one quantity. Switching a reading on stores the parameter's earlier
 * value in the tab's SaveGrandeursPhysique, writes the reading into the image's current parameters
 * and notifies the report view model. Switching it off copies the stored value back. Icon URIs are
 * picked once, in the constructor, from two static tables.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WeldaTix.Model.Images.Bluetooth;
using WeldaTix.Model.Images.Chunk;
using System.Windows.Media.Imaging;


namespace WeldaTix.ViewModel.Releve.BluetoothViewModel
{
    /// <summary>
    /// Most properties read and write straight through to the wrapped BtDeviceMeausure and raise
    /// PropertyChanged. The only state this class holds itself is the owning tab and the two icon
    /// URIs.
    /// </summary>
    class BtDeviceViewMeausure : MdiChildViewModel
    {
        #region VARIABLES-ATTRIBUTS

        /// <summary>
        /// Owning tab, which gives access to the sibling readings, the saved parameter values and
        /// the image view model that DoChangeInfluence writes into.
        /// </summary>
        private TabBluetoothViewModel tabBlueDevice;
        private BtDeviceMeausure deviceMeasure;

        /// <summary>
        /// Keys are matched as substrings of the device name rather than as whole names, so any
        /// name containing F407 or F607 gets the same icon.
        /// </summary>
        private static Dictionary<string, string> dictionnaryDeviceIcone = new Dictionary<string, string>()
            {
                { "MTX329", "pack://application:,,,/CamReport;component/Ressources/Icones/asycIV.png" },
                { "F407", "pack://application:,,,/CamReport;component/Ressources/Icones/F607.png" },
                { "F607", "pack://application:,,,/CamReport;component/Ressources/Icones/F607.png" },
            };
        /// <summary>
        /// Measure types missing from this table, such as MEASURE_CODE_TRANSMITTANCE, get the
        /// unknown-measure icon from the constructor's fallback.
        /// </summary>
        private static Dictionary<e_MeasureType, string> dictionnaryMeasureIcone = new Dictionary<e_MeasureType, string>()
        {
            { e_MeasureType.MEASURE_CODE_VOLTAGE, "pack://application:,,,/CamReport;component/Ressources/Icones/measVolt.jpg" },
            { e_MeasureType.MEASURE_CODE_CURRENT, "pack://application:,,,/CamReport;component/Ressources/Icones/measAmpere.jpg" },
            { e_MeasureType.MEASURE_CODE_FREQUENCY, "pack://application:,,,/CamReport;component/Ressources/Icones/measFrequency.jpg" },
            { e_MeasureType.MEASURE_CODE_IMPEDANCE, "pack://application:,,,/CamReport;component/Ressources/Icones/measOhm.jpg" },
            { e_MeasureType.MEASURE_CODE_CAPACITANCE, "pack://application:,,,/CamReport;component/Ressources/Icones/measUnknown.jpg" },
            { e_MeasureType.MEASURE_CODE_TEMPERATURE, "pack://application:,,,/CamReport;component/Ressources/Icones/measTemperature.jpg" },
            { e_MeasureType.MEASURE_CODE_ABSOLUTE_HUMIDITY, "pack://application:,,,/CamReport;component/Ressources/Icones/nuage.png" },
            { e_MeasureType.MEASURE_CODE_SPECIFIC_HUMIDITY, "pack://application:,,,/CamReport;component/Ressources/Icones/nuage.png" },
            { e_MeasureType.MEASURE_CODE_RELATIVE_HUMIDITY, "pack://application:,,,/CamReport;component/Ressources/Icones/nuage.png" },
            { e_MeasureType.MEASURE_CODE_DISTANCE, "pack://application:,,,/CamReport;component/Ressources/Icones/metre4.png" },
            { e_MeasureType.MEASURE_CODE_ACTIVE_POWER, "pack://application:,,,/CamReport;component/Ressources/Icones/measPuissance.jpg" },
            { e_MeasureType.MEASURE_CODE_REACTIVE_POWER, "pack://application:,,,/CamReport;component/Ressources/Icones/measPuissance.jpg" },
            { e_MeasureType.MEASURE_CODE_APPARENT_POWER, "pack://application:,,,/CamReport;component/Ressources/Icones/measPuissance.jpg" },
            { e_MeasureType.MEASURE_CODE_RIPPLE, "pack://application:,,,/CamReport;component/Ressources/Icones/measUnknown.jpg" },
            { e_MeasureType.MEASURE_CODE_CF, "pack://application:,,,/CamReport;component/Ressources/Icones/measUnknown.jpg" },


        };

        //propriété à afficher dans le tableau
        protected ObservableCollection<ligneTableau> listeProprieteAAfficher = new ObservableCollection<ligneTableau>();
        public ObservableCollection<ligneTableau> ListeProprieteAAfficher
        {
            get
            {
                return listeProprieteAAfficher;
            }
        }


        public BtDeviceMeausure DeviceMeasure { get => deviceMeasure; set => deviceMeasure = value; }
        public e_BtDeviceUse DeviceUse { get => DeviceMeasure.IdentDevice.deviceUse; set { DeviceMeasure.DeviceUse = value; OnPropertyChanged("DeviceUse"); } }
        public int Status { get => DeviceMeasure.Status; set { DeviceMeasure.Status = value; OnPropertyChanged("Status"); } }
        public string Address { get => DeviceMeasure.Address; set { DeviceMeasure.Address = value; OnPropertyChanged("Address"); } }
        public string Name { get => DeviceMeasure.Name; set { DeviceMeasure.Name = value; OnPropertyChanged("Name"); } }
        public int ConnectState { get => DeviceMeasure.ConnectState; set { DeviceMeasure.ConnectState = value; OnPropertyChanged("ConnectState"); } }
        public UInt16 MinReadPeriod { get => DeviceMeasure.MinReadPeriod; set { DeviceMeasure.MinReadPeriod = value; OnPropertyChanged("MinReadPeriod"); } }
        public UInt16 ReadPeriod { get => DeviceMeasure.ReadPeriod; set { DeviceMeasure.ReadPeriod = value; OnPropertyChanged("ReadPeriod"); } }
        /// <summary>
        /// Replacing the identity raises notifications for every property read through the record,
        /// since any of them may differ for the new device. Measure and MeasureUse are not notified
        /// here.
        /// </summary>
        public BtIdentDevice IdentDevice
        {
            get { return DeviceMeasure.IdentDevice; }
            set
            {
                DeviceMeasure.IdentDevice = value;
                //mettre à jour l'ensemble de la vue
                OnPropertyChanged("DeviceUse");
                OnPropertyChanged("Status");
                OnPropertyChanged("Address");
                OnPropertyChanged("Name");
                OnPropertyChanged("ConnectState");
                OnPropertyChanged("MinReadPeriod");
                OnPropertyChanged("ReadPeriod");
            }
        }

        /// <summary>
        /// A new BitmapImage is built on every read, from the URI chosen in the constructor.
        /// </summary>
        public BitmapImage IconeDevice => new BitmapImage(new Uri(urlIconDevice));

        protected string urlIconDevice;

        #region Influence
        private System.Windows.Input.ICommand changeInfluence;
        public System.Windows.Input.ICommand ChangeInfluence
        {
            get
            {
                if (changeInfluence == null)
                {
                    // The command is created on first access and then reused. Its can-execute
                    // check looks only at the measure type, so the toggle stays disabled for any
                    // quantity outside the five accepted by CanDoChangeInfluence.
                    changeInfluence = new RelayCommand1Parameter(param => this.DoChangeInfluence(param), param => this.CanDoChangeInfluence());
                }
                return changeInfluence;
            }
        }

        /// <summary>
        /// Setting Measure does not touch urlIconMeasure, so the measure icon stays the one chosen
        /// for the type present at construction.
        /// </summary>
        public BtMeasure Measure { get => DeviceMeasure.Measure; set { DeviceMeasure.Measure = value; OnPropertyChanged("Measure"); } }
        public e_BtMeasureUse MeasureUse { get => DeviceMeasure.Use; set { DeviceMeasure.Use = value; OnPropertyChanged("MeasureUse"); } }

        public BitmapImage IconeMeasure => new BitmapImage(new Uri(urlIconMeasure));
        #endregion
        protected string urlIconMeasure;




        #endregion

        #region CONSTRUCTEUR-DESTRUCTEUR

        /// <summary>
        /// Both arguments are stored as given. The device record must have a non-null Name and
        /// Measure, because both are dereferenced below.
        /// </summary>
        public BtDeviceViewMeausure(BtDeviceMeausure device, TabBluetoothViewModel tab)
        {
            this.deviceMeasure = device;
            this.tabBlueDevice = tab;

            //Gestion récupération de l'url de l'icone device (Historique BASCULE Device/GrandeursPhysique)
            //icone du device
            foreach (string nameIconeDictionary in dictionnaryDeviceIcone.Keys)
            {
                // The first key found inside the name wins and the loop stops there. For example,
                // a name such as ABC-F607-2 contains F607 and gets the F607 icon.
                if (this.Name.Contains(nameIconeDictionary))
                {
                    this.urlIconDevice = dictionnaryDeviceIcone[nameIconeDictionary];
                    break;
                }
            }
            //par défaut, c'est l'icone inconnu qui apparait
            if (this.urlIconDevice == null)
                this.urlIconDevice = "pack://application:,,,/CamReport;component/Ressources/Icones/Information(Help)_7833.png";

            //icone de la mesure
            if (!dictionnaryMeasureIcone.TryGetValue(this.deviceMeasure.Measure.ident, out urlIconMeasure))
                this.urlIconMeasure = "pack://application:,,,/CamReport;component/Ressources/Icones/measUnknown.jpg";
        }

        #endregion

        #region Methodes
        /// <summary>
        /// Returns true only for distance, the three humidity types and ambient temperature; every
        /// other measure type returns false.
        /// </summary>
        public bool CanDoChangeInfluence()
        {
            switch(this.Measure.ident)
            {
                case e_MeasureType.MEASURE_CODE_DISTANCE:
                case e_MeasureType.MEASURE_CODE_RELATIVE_HUMIDITY:
                case e_MeasureType.MEASURE_CODE_SPECIFIC_HUMIDITY:
                case e_MeasureType.MEASURE_CODE_ABSOLUTE_HUMIDITY:
                case e_MeasureType.MEASURE_CODE_TEMPERATURE:
                    return true;
                default:
                    return false;
            }
            
        }

        /// <summary>
        /// Groups the three humidity types because they all write the same Humidite parameter, so
        /// they must exclude one another as influences.
        /// </summary>
        private static bool IsHumidity(e_MeasureType t)
        {
            return t == e_MeasureType.MEASURE_CODE_RELATIVE_HUMIDITY
                || t == e_MeasureType.MEASURE_CODE_SPECIFIC_HUMIDITY
                || t == e_MeasureType.MEASURE_CODE_ABSOLUTE_HUMIDITY;
        }

        /// <summary>
        /// Expects a boxed bool: true applies this reading, false withdraws it. Any other argument
        /// throws at the cast.
        /// </summary>
        public void DoChangeInfluence(object param)
        {
            bool _value = (bool)param;
            bool reEntrant = false;
            // Switching on: first clear competing readings, then mark this one, then save and
            // overwrite the matching parameter.
            if (_value)
            {
                // détecter si on vient directement du changement d'une autre de ce type
                foreach(BtDeviceViewMeausure dvm in tabBlueDevice.ListBluetoothMeasure)
                {
                    // A competitor is any other reading already marked as influence with the same
                    // type, or with any humidity type when this reading is humidity too. It is
                    // only relabelled through the MeasureUse setter, not passed through
                    // DoChangeInfluence(false), so nothing is restored. For example, with ambient
                    // humidity 50, applying a relative reading of 60 saves 50. Applying an
                    // absolute reading of 40 then clears the first, keeps 50 saved and sets 40.
                    // Switching that off puts 50 back.
                    if ((dvm.MeasureUse == e_BtMeasureUse.BT_MEAS_INFLUENCE) &&
                        ((dvm.Measure.ident == this.Measure.ident) || (IsHumidity(dvm.Measure.ident) && IsHumidity(this.Measure.ident))) && (dvm!=this))
                    {
                        dvm.MeasureUse = e_BtMeasureUse.BT_MEAS_UNUSED;
                        // When another reading of this type, or of another humidity type, was
                        // already applied, the current parameter value came from that reading, so
                        // the saved value must not be overwritten, or switching off would restore
                        // the wrong number.
                        reEntrant = true;
                    }
                }
                this.MeasureUse = e_BtMeasureUse.BT_MEAS_INFLUENCE;
                // Each case saves the current parameter unless a competitor's value is already in
                // it, writes this reading's value, then calls the matching RelViewModel method
                // with true. Types without a case change only MeasureUse.
                switch (this.Measure.ident)
                {
                    case e_MeasureType.MEASURE_CODE_DISTANCE:

                        if (!reEntrant) tabBlueDevice.SaveGrandeursPhysique.DistanceEffective = tabBlueDevice.ImageIRViewModel.GrandeursPhysiquesActuelles.DistanceEffective;
                        tabBlueDevice.ImageIRViewModel.GrandeursPhysiquesActuelles.DistanceEffective = this.Measure.value;
                        tabBlueDevice.ImageIRViewModel.MainViewModel.RelViewModel.BluetoothDist(true);
                        break;
                    case e_MeasureType.MEASURE_CODE_RELATIVE_HUMIDITY:
                        if (!reEntrant) tabBlueDevice.SaveGrandeursPhysique.Humidite = tabBlueDevice.ImageIRViewModel.GrandeursPhysiquesActuelles.Humidite;
                        tabBlueDevice.ImageIRViewModel.GrandeursPhysiquesActuelles.Humidite = this.Measure.value;
                        tabBlueDevice.ImageIRViewModel.MainViewModel.RelViewModel.BluetoothHumidity(true);
                        break;
                    case e_MeasureType.MEASURE_CODE_SPECIFIC_HUMIDITY:
                        if (!reEntrant) tabBlueDevice.SaveGrandeursPhysique.Humidite = tabBlueDevice.ImageIRViewModel.GrandeursPhysiquesActuelles.Humidite;
                        tabBlueDevice.ImageIRViewModel.GrandeursPhysiquesActuelles.Humidite = this.Measure.value;
                        tabBlueDevice.ImageIRViewModel.MainViewModel.RelViewModel.BluetoothHumidity(true);
                        break;
                    case e_MeasureType.MEASURE_CODE_ABSOLUTE_HUMIDITY:
                        if (!reEntrant) tabBlueDevice.SaveGrandeursPhysique.Humidite = tabBlueDevice.ImageIRViewModel.GrandeursPhysiquesActuelles.Humidite;
                        tabBlueDevice.ImageIRViewModel.GrandeursPhysiquesActuelles.Humidite = this.Measure.value;
                        tabBlueDevice.ImageIRViewModel.MainViewModel.RelViewModel.BluetoothHumidity(true);
                        break;
                    case e_MeasureType.MEASURE_CODE_TEMPERATURE:
                        if (!reEntrant) tabBlueDevice.SaveGrandeursPhysique.TempAmbiantReflect = tabBlueDevice.ImageIRViewModel.GrandeursPhysiquesActuelles.TempAmbiante;
                        tabBlueDevice.ImageIRViewModel.GrandeursPhysiquesActuelles.TempAmbiante = this.Measure.value;
                        tabBlueDevice.ImageIRViewModel.MainViewModel.RelViewModel.BluetoothTempAmb(true);
                        break;
                    case e_MeasureType.MEASURE_CODE_TRANSMITTANCE: //ajout 3.1
                        if (!reEntrant) tabBlueDevice.SaveGrandeursPhysique.Transmittance = tabBlueDevice.ImageIRViewModel.GrandeursPhysiquesActuelles.Transmittance;
                        tabBlueDevice.ImageIRViewModel.GrandeursPhysiquesActuelles.Transmittance = this.Measure.value;
                        tabBlueDevice.ImageIRViewModel.MainViewModel.RelViewModel.BluetoothTrans(true);
                        break;
                    case e_MeasureType.MEASURE_CODE_TEMPERATURE_ATM://ajout 3.1
                        if (!reEntrant) tabBlueDevice.SaveGrandeursPhysique.TempAmbiantReflect = tabBlueDevice.ImageIRViewModel.GrandeursPhysiquesActuelles.TempAmbiante;
                        tabBlueDevice.ImageIRViewModel.GrandeursPhysiquesActuelles.TempAtm = this.Measure.value;
                        tabBlueDevice.ImageIRViewModel.MainViewModel.RelViewModel.BluetoothTempAtm(true);
                        break;
                }
            }
            else
            {
                // Switching off copies the stored value back and calls the matching RelViewModel
                // method with false. Only the five types accepted by CanDoChangeInfluence are
                // handled, and the three humidity cases all restore the one shared Humidite slot.
                this.MeasureUse = e_BtMeasureUse.BT_MEAS_UNUSED;
                switch (this.Measure.ident)
                {
                    case e_MeasureType.MEASURE_CODE_DISTANCE:
                        tabBlueDevice.ImageIRViewModel.GrandeursPhysiquesActuelles.DistanceEffective = tabBlueDevice.SaveGrandeursPhysique.DistanceEffective;
                        tabBlueDevice.ImageIRViewModel.MainViewModel.RelViewModel.BluetoothDist(false);
                        break;
                    case e_MeasureType.MEASURE_CODE_RELATIVE_HUMIDITY:
                        tabBlueDevice.ImageIRViewModel.GrandeursPhysiquesActuelles.Humidite = tabBlueDevice.SaveGrandeursPhysique.Humidite;
                        tabBlueDevice.ImageIRViewModel.MainViewModel.RelViewModel.BluetoothHumidity(false);
                        break;
                    case e_MeasureType.MEASURE_CODE_SPECIFIC_HUMIDITY:
                        tabBlueDevice.ImageIRViewModel.GrandeursPhysiquesActuelles.Humidite = tabBlueDevice.SaveGrandeursPhysique.Humidite;
                        tabBlueDevice.ImageIRViewModel.MainViewModel.RelViewModel.BluetoothHumidity(false);
                        break;
                    case e_MeasureType.MEASURE_CODE_ABSOLUTE_HUMIDITY:
                        tabBlueDevice.ImageIRViewModel.GrandeursPhysiquesActuelles.Humidite = tabBlueDevice.SaveGrandeursPhysique.Humidite;
                        tabBlueDevice.ImageIRViewModel.MainViewModel.RelViewModel.BluetoothHumidity(false);
                        break;
                    case e_MeasureType.MEASURE_CODE_TEMPERATURE:
                        tabBlueDevice.ImageIRViewModel.GrandeursPhysiquesActuelles.TempAmbiante = tabBlueDevice.SaveGrandeursPhysique.TempAmbiantReflect;
                        tabBlueDevice.ImageIRViewModel.MainViewModel.RelViewModel.BluetoothTempAmb(false);
                        break;
                }
            }
        }

        #endregion 
    }
}
