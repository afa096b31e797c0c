/*
 * Fills the inherited grid with a report table of Bluetooth devices. For each device, a header row
 * shows its name and address in a bold, read-only box. The next row holds a nested three-column
 * grid listing each measure's name, its bound value and its usage text. Counter i places rows in
 * the outer grid and j places rows in the nested grid. addRow() comes from the base class, while
 * addRow(Grid) adds a row to a nested grid. Values are bound one-way, so the cells follow the
 * measure view models.
 */
using Microsoft.Win32;
using WeldaTix.ViewModel.Releve.BluetoothViewModel;
using WeldaTix.ViewModel;
using System;
using System.Text;

namespace WeldaTix.ViewModel
{
    class TableauBluetoothRapViewModel : TableauViewModel
    {
        private TabBluetoothViewModel TabBluetooth;
        public TableauBluetoothRapViewModel(MainViewModel mainViewModel, TabBluetoothViewModel Tab) : base(mainViewModel) 
        {
            this.TabBluetooth = Tab;
            // Requires the base grid to have at least two columns at this point; afterwards
            // everything sits in column 0.
            this.GridTableau.ColumnDefinitions.RemoveAt(1);
            NomTableau = this.MainViewModel.RmRapport.GetString("Bluetooth");
        }
        public override void AfficheTableau()
        {


            int i = 0;
            int j = 0;
            // The device count is read once, and the index no is passed to each Get call.
            int n = TabBluetooth.NBDevice;
            // Rows and children are cleared before clearGrid from the base, so a redraw starts
            // from an empty grid.
            this.GridTableau.RowDefinitions.Clear();
            this.GridTableau.Children.Clear();

            clearGrid();
            for (int no = 0; no < n; no++)
            {
                //création de la ligne
                //génération de la ligne contenant le nom du capteur
                System.Windows.Controls.RowDefinition r = new System.Windows.Controls.RowDefinition();
                r.Height = System.Windows.GridLength.Auto;
                this.GridTableau.RowDefinitions.Add(r);
                System.Windows.Controls.TextBox txt = new System.Windows.Controls.TextBox();
                txt.Text = TabBluetooth.GetNameDevice(no) + " " + TabBluetooth.GetAddressDevice(no);
                txt.Background = System.Windows.Media.Brushes.Gainsboro;
                txt.FontWeight = System.Windows.FontWeights.Bold;
                txt.IsReadOnly = true;
                txt.TextAlignment = System.Windows.TextAlignment.Center;

                System.Windows.Media.ImageBrush bs = new System.Windows.Media.ImageBrush(TabBluetooth.GetIconeDevice(no));
                bs.Stretch = System.Windows.Media.Stretch.None;
                bs.AlignmentX = System.Windows.Media.AlignmentX.Right;


                System.Windows.Controls.Border border = new System.Windows.Controls.Border();
                border.BorderThickness = new System.Windows.Thickness(1);
                border.BorderBrush = System.Windows.Media.Brushes.Black;
                // Headers and nested grids alternate, since i rises by two per device: with two
                // devices, rows 0 and 2 hold headers and rows 1 and 3 hold nested grids.
                System.Windows.Controls.Grid.SetRow(border, i);
                System.Windows.Controls.Grid.SetColumn(border, 0);
                border.Child = txt;
                this.GridTableau.Children.Add(border);

                addRow();
                i++;


                //création du grid t
                j = 0;
                // A ColumnDefinition defaults to a star width of 1, so the three columns share the
                // width equally.
                System.Windows.Controls.Grid t = new System.Windows.Controls.Grid();
                System.Windows.Controls.ColumnDefinition cg = new System.Windows.Controls.ColumnDefinition();
                t.ColumnDefinitions.Add(cg);
                System.Windows.Controls.ColumnDefinition cg3 = new System.Windows.Controls.ColumnDefinition();
                t.ColumnDefinitions.Add(cg3);
                System.Windows.Controls.ColumnDefinition cg2 = new System.Windows.Controls.ColumnDefinition();
                t.ColumnDefinitions.Add(cg2);


                System.Windows.Controls.Grid.SetRow(t, i);
                System.Windows.Controls.Grid.SetColumn(t, 0);
                this.GridTableau.Children.Add(t);
                // One row is added before the loop and another after each measure, so the nested
                // grid ends with one more row than measures: three measures give four rows, the
                // last left empty.
                addRow(t);

                //boucle pour mettre les donnée dans le tableau avec en première ligne dans le tableau le nom et la mesure et la modif sur la façon d'utiliser la donnée
                foreach (BtDeviceViewMeausure vM in TabBluetooth.GetListMeasureDevice(no))
                {
                    System.Windows.Media.ImageBrush bsMes = new System.Windows.Media.ImageBrush(vM.IconeMeasure);
                    // The name is plain text with no icon; columns 1 and 2 are bound so they
                    // update when the measure changes.
                    createTextoxCelulle(t, vM.Measure.name, j, 0, null);
                    createTextoxCelulleBinding(t, "Measure", j, 1, vM, new Converter.MeasureConverter());
                    createTextoxCelulleBinding(t, "MeasureUse", j, 2, vM, new Converter.MesureUseStringConverter());
                    addRow(t);
                    j++;
                }
                addRow();
                i++;
            }

        }

        //fonction qui ajoute une ligne dans le grid spécifique du capteur sinon le système prend les données du tableau générale
        protected void addRow(System.Windows.Controls.Grid tab)
        {
            // An Auto height lets each row fit its text boxes.
            System.Windows.Controls.RowDefinition rt = new System.Windows.Controls.RowDefinition();
            rt.Height = System.Windows.GridLength.Auto;
            tab.RowDefinitions.Add(rt);
        }

        protected void createTextoxCelulle(System.Windows.Controls.Grid tab, string text, int ligne, int colonne, System.Windows.Media.ImageBrush icone)
        {
            System.Windows.Controls.TextBox txt = new System.Windows.Controls.TextBox();
            txt.IsReadOnly = true;
            txt.Text = text;
            if(icone != null)
            {
                // The caller's brush is modified in place, so any other use of that brush also
                // gets right alignment and no stretch.
                icone.AlignmentX = System.Windows.Media.AlignmentX.Right;
                icone.Stretch = System.Windows.Media.Stretch.None;
                txt.Background = icone;
                
            }

            System.Windows.Controls.Border border = new System.Windows.Controls.Border();
            border.BorderThickness = new System.Windows.Thickness(0.5);
            border.BorderBrush = System.Windows.Media.Brushes.Black;
            System.Windows.Controls.Grid.SetRow(border, ligne);
            System.Windows.Controls.Grid.SetColumn(border, colonne);
            border.Child = txt;
            tab.Children.Add(border);
        }

        protected void createTextoxCelulleBinding(System.Windows.Controls.Grid tab, string bindingPath, int ligne, int colonne, MdiChildViewModel source, System.Windows.Data.IValueConverter converter)
        {
            System.Windows.Controls.TextBox txt = new System.Windows.Controls.TextBox();
            txt.IsReadOnly = true;
            // The path is resolved on the source object at run time, so source must expose a
            // property of that name.
            System.Windows.Data.Binding bd = new System.Windows.Data.Binding(bindingPath);
            bd.Source = source;
            // OneWay fits the read-only box: the source updates the text, and nothing is written
            // back.
            bd.Mode = System.Windows.Data.BindingMode.OneWay;

            // With no converter, the raw property value is shown through the default string
            // conversion.
            if (converter != null)
            {
                bd.Converter = converter;
            }
            txt.SetBinding(System.Windows.Controls.TextBox.TextProperty, bd);
            System.Windows.Controls.Border border = new System.Windows.Controls.Border();
            border.BorderThickness = new System.Windows.Thickness(0.5);
            border.BorderBrush = System.Windows.Media.Brushes.Black;
            System.Windows.Controls.Grid.SetRow(border, ligne);
            System.Windows.Controls.Grid.SetColumn(border, colonne);
            border.Child = txt;
            tab.Children.Add(border);
        }

      
    }
}
