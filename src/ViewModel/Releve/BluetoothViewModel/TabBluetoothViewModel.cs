/*
 * Builds and holds the Bluetooth measurement rows for one infrared image and answers per-device
 * queries over them. The constructor creates one BtDeviceViewMeausure per record in the image's
 * ListMeasure, but only when the image data marks Bluetooth as active and the list is not empty.
 * Otherwise Visibility is false and the list stays empty. SaveGrandeursPhysique is created before
 * any rows exist, and the rows later use it to store and restore parameters. Devices are told
 * apart by address changes between neighbouring rows, so the device count and the index-based
 * getters rely on one device's measurements being adjacent.
 */
using System.Collections.Generic;
using System.Windows;

using WeldaTix.Model.Images;
using WeldaTix.Model.Images.Chunk;
using WeldaTix.Model.Images.Bluetooth;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using System.Windows.Media.Imaging;

namespace WeldaTix.ViewModel.Releve.BluetoothViewModel
{
    class TabBluetoothViewModel : MdiChildViewModel
    {
        #region VARIABLES-ATTRIBUTS

        private ImageIRViewModel imageIRViewModel;
        private List<BtDeviceViewMeausure> listBluetoothMeasure;
        // propriété procquée par int InterrogateExternalBtDevice = 1 
        // si aucune mesure disponible
        // Idéalement remonter les indicateurs de mesures possibles au démarrage de ImageIR via BtGestion
        private bool visibility;

        /// <summary>
        /// Parameter values that were in place before a Bluetooth reading replaced them.
        /// DoChangeInfluence reads and writes these.
        /// </summary>
        private GrandeursPhysiques saveGrandeursPhysique;

        /// <summary>
        /// Counts runs of equal addresses rather than distinct addresses. For example, addresses A,
        /// A, B, A give 3, because the last A starts a new run.
        /// </summary>
        private int nBDevice;
        #endregion

        #region PROPRIETES
        public List<BtDeviceViewMeausure> ListBluetoothMeasure
        {
            get { return listBluetoothMeasure; }
            set
            {
                listBluetoothMeasure = value;
                OnPropertyChanged("ListBluetoothMeasure");
            }
        }
        public GrandeursPhysiques SaveGrandeursPhysique { get => saveGrandeursPhysique; set => saveGrandeursPhysique = value; }

        public bool Visibility
        {
            get { return visibility; }
            set
            {
                visibility = value;
                OnPropertyChanged("Visibility");
            }
        }
        public ImageIRViewModel ImageIRViewModel { get => imageIRViewModel; }
        public int NBDevice { get => nBDevice; }
        #endregion

        #region CONSTRUCTEUR-DESTRUCTEUR            
        public TabBluetoothViewModel(ImageIRViewModel image)
        {
            ListBluetoothMeasure = new List<BtDeviceViewMeausure>();

            this.imageIRViewModel = image;
            ImageIR imageIR = imageIRViewModel.ImageIR;

            // Must exist before the loop below, because rows stored as influence write into it
            // while they are being added.
            this.SaveGrandeursPhysique = new GrandeursPhysiques(image.GrandeursPhysiquesActuelles.GrandeursPhysiquesModel);
            string adressePrecedente = "";
            nBDevice = 0;





            if (imageIR.ChunkData.BtActivated == 1)
            {
                if (imageIR.ListMeasure.Count != 0)
                {
                    Visibility = true;

                    foreach (BtDeviceMeausure btMeasure in imageIR.ListMeasure)
                    {
                        BtDeviceViewMeausure btDMeas = new BtDeviceViewMeausure (btMeasure, this);

                        listBluetoothMeasure.Add(btDMeas);
                        // Rows stored as influence are applied as they are added, so the
                        // competitor scan in DoChangeInfluence sees only the rows added so far. A
                        // later row of the same quantity therefore clears an earlier one.
                        if (btDMeas.MeasureUse == e_BtMeasureUse.BT_MEAS_INFLUENCE)
                        {
                            btDMeas.DoChangeInfluence(true);
                        }
                        //juste compter le nombre de device, pas le nombre de measure dans la liste
                        if(adressePrecedente != btMeasure.Address)
                            nBDevice ++;
                        adressePrecedente = btMeasure.Address;
                    }
                }
                else
                {
                    Visibility = false;
                    return;
                }
            }
            else
            {
                Visibility = false;
            }
        }

        /// <summary>
        /// Clears the humidity, ambient temperature and distance flags on the report view model. It
        /// then re-applies every row still marked as influence, which sets the flags and values
        /// again for those rows.
        /// </summary>
        public void RefreshTabBluetooth()
        {
            this.ImageIRViewModel.MainViewModel.RelViewModel.BluetoothHumidity(false);
            this.ImageIRViewModel.MainViewModel.RelViewModel.BluetoothTempAmb(false);
            this.ImageIRViewModel.MainViewModel.RelViewModel.BluetoothDist(false);
            foreach (BtDeviceViewMeausure btDMeas in listBluetoothMeasure)
            {
                if (btDMeas.MeasureUse == e_BtMeasureUse.BT_MEAS_INFLUENCE)
                {
                    btDMeas.DoChangeInfluence(true);
                }
            }
        }

        #endregion

        #region MethodesPublic

        public string GetNameDevice(int index)
        {
            int dev = 0;
            string adressePrecedente = "";
            string nameDeviceCur = null;
            // An index at or above the device count returns null without scanning. A negative
            // index never equals the run counter, so the whole list is walked and null is
            // returned.
            if (index < nBDevice)
            {
                foreach (BtDeviceViewMeausure btMeasure in listBluetoothMeasure)
                {
                    if (adressePrecedente != btMeasure.Address)
                    {
                        if (index == dev)
                        {
                            nameDeviceCur = btMeasure.Name;
                            break;
                        }
                        else
                        {
                            dev++;
                        }
                    }
                    adressePrecedente = btMeasure.Address;
                }
            }
            return nameDeviceCur;
        }

        /// <summary>
        /// Same run-based walk as GetNameDevice, returning the address of the run at the given
        /// index instead of its name.
        /// </summary>
        public string GetAddressDevice(int index)
        {
            int dev = 0;
            string adressePrecedente = null;
            string addressDeviceCur = null;
            if (index < nBDevice)
            {
                foreach (BtDeviceViewMeausure btMeasure in listBluetoothMeasure)
                {
                    if (adressePrecedente != btMeasure.Address)
                    {
                        if (index == dev)
                        {
                            addressDeviceCur = btMeasure.Address;
                            break;
                        }
                        else
                        {
                            dev++;
                        }
                    }
                    adressePrecedente = btMeasure.Address;
                }
            }
            return addressDeviceCur;
        }

        /// <summary>
        /// Same walk again, returning the icon of the first row of the indexed run; each call
        /// builds a new image.
        /// </summary>
        public BitmapImage GetIconeDevice(int index)
        {
            int dev = 0;
            string adressePrecedente = null;
            BitmapImage iconeDevice = null;

            if (index < nBDevice)
            {
                foreach (BtDeviceViewMeausure btMeasure in listBluetoothMeasure)
                {
                    if (adressePrecedente != btMeasure.Address)
                    {
                        if (index == dev)
                        {
                            iconeDevice = btMeasure.IconeDevice;
                            break;
                        }
                        else
                        {
                            dev++;
                        }
                    }
                    adressePrecedente = btMeasure.Address;
                }
            }
            return iconeDevice;
        }

        public List<BtDeviceViewMeausure> GetListMeasureDevice(int index)
        {
            string addressDeviceCur = null;
            List<BtDeviceViewMeausure> listMeasureDevice = null;
            //obtenir l'adresse correspondant à l'index
            if (index < nBDevice)
            {
                // Unlike the getters above, the filter below keeps every row with that address,
                // including rows outside the run that the index named.
                addressDeviceCur = GetAddressDevice(index);
                if (addressDeviceCur != null)
                {
                    listMeasureDevice = new List<BtDeviceViewMeausure>();
                    foreach (BtDeviceViewMeausure btMeasure in listBluetoothMeasure)
                    {
                        if (addressDeviceCur == btMeasure.Address)
                        {
                            listMeasureDevice.Add(btMeasure);
                        }
                    }
                }
            }
            return listMeasureDevice;
        }
        #endregion
    }
}
