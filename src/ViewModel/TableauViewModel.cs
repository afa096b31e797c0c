/*
 * Provides the shared grid-building helpers for report tables. A WPF Grid is created with the
 * object and given two columns in the constructor. The helpers add auto-height rows and place
 * bordered cells holding fixed text, one-way bound text or two-way bound check boxes. Subclasses
 * implement AfficheTableau, normally by calling clearGrid, then adding each row before placing
 * cells at that row index. Setting NomTableau or GridTableau raises a property-change
 * notification, so bound views pick up a renamed table or a replaced grid.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IOPath = System.IO.Path;

namespace WeldaTix.ViewModel
{
    internal abstract class TableauViewModel : ViewModelBase
    {
        protected MainViewModel mainViewModel;

        private string nomTableau;

        #region GETSET
        public MainViewModel MainViewModel => mainViewModel;
        public string NomTableau
        {
            get => nomTableau;
            set
            {
                nomTableau = value;
                OnPropertyChanged("NomTableau");
            }
        }

        public Grid GridTableau
        {
            get => gridTableau;
            set
            {
                gridTableau = value;
                this.OnPropertyChanged("GridTableau");
            }
        }

        #endregion

        #region ATTRIBUTES
        /// <summary>
        /// Initialised with the field, which runs before the constructor body, so initGrid can add
        /// columns to it.
        /// </summary>
        private Grid gridTableau = new Grid();
        #endregion

        #region METHODS

        public TableauViewModel(MainViewModel mainViewModel)
        {
            this.mainViewModel = mainViewModel;

            this.initGrid();
        }

        /// <summary>
        /// Only columns 0 and 1 are defined; WPF places a cell with a larger column index, such as
        /// the column 2 helpers use, in the last defined column.
        /// </summary>
        private void initGrid()
        {
            ColumnDefinition firstColumnDefinition = new ColumnDefinition();
            this.GridTableau.ColumnDefinitions.Add(firstColumnDefinition);
            

            ColumnDefinition secondColumnDefinition = new ColumnDefinition();
            this.GridTableau.ColumnDefinitions.Add(secondColumnDefinition);
        }

        /// <summary>
        /// Rows are appended at the end, and a cell lands on its intended row only if that row was
        /// added first, since WPF clamps an out-of-range row index to the last row.
        /// </summary>
        protected void addRow()
        {       
            RowDefinition RowDef = new RowDefinition();
            RowDef.Height = GridLength.Auto;
            this.GridTableau.RowDefinitions.Add(RowDef);
        }

        protected void createTextoxCelulle0(string text, int ligne)
        {
            this.createTextoxCelulle0(text, ligne, null);
        }

        /// <summary>
        /// Fixed text in column 0, with an optional icon drawn as its background.
        /// </summary>
        protected void createTextoxCelulle0(string text, int ligne, ImageBrush icone)
        {
            this.createTextoxCelulle(text, ligne, 0, icone);
        }

        protected void createTextoxCelulle(string text, int ligne, int colonne, ImageBrush icone, bool isEnable = true)
        {
            TextBox Celulle = new TextBox();
            Celulle.IsReadOnly = true;
            Celulle.Text = text;
            if(icone != null)
            {
                // The caller's brush instance itself is changed and used, so one brush shared
                // across cells carries these settings to all of them.
                icone.AlignmentX = AlignmentX.Right;
                icone.Stretch = Stretch.None;
                Celulle.Background = icone;
            }

            Border borderCelulle = new Border();
            borderCelulle.BorderThickness = new Thickness(0.5);
            borderCelulle.BorderBrush = Brushes.Black;
            // Disabling the border also disables its child TextBox, since IsEnabled is inherited
            // down the WPF element tree.
            borderCelulle.IsEnabled = isEnable; //Indique si le composant est actif ou non (Ne peut pas être modifier )
            Grid.SetRow(borderCelulle, ligne);
            Grid.SetColumn(borderCelulle, colonne);
            borderCelulle.Child = Celulle;
            this.GridTableau.Children.Add(borderCelulle);
        }
        protected void createTextoxCelulle1(string bindingPath, int ligne, MdiChildViewModel source, System.Windows.Data.IValueConverter converter)
        {
            this.createTextoxCelulleBinding(bindingPath, ligne, 1, source, converter);
        }

        protected void createTextoxCelulleBinding(string bindingPath, int ligne, int colonne, MdiChildViewModel source, System.Windows.Data.IValueConverter converter)
        {
            TextBox Celulle = new TextBox();
            Celulle.IsReadOnly = true;
            // The explicit Source makes the cell ignore any DataContext. OneWay keeps the
            // read-only text following the source, and a null converter leaves the default
            // conversion.
            System.Windows.Data.Binding cetteLigne = new System.Windows.Data.Binding(bindingPath);
            cetteLigne.Source = source;
            cetteLigne.Mode = System.Windows.Data.BindingMode.OneWay;
            if (converter != null)
            {
                cetteLigne.Converter = converter;
            }
            Celulle.SetBinding(TextBox.TextProperty, cetteLigne);
            Border borderCelulle = new Border();
            borderCelulle.BorderThickness = new Thickness(0.5);
            borderCelulle.BorderBrush = Brushes.Black;
            Grid.SetRow(borderCelulle, ligne);
            Grid.SetColumn(borderCelulle, colonne);
            borderCelulle.Child = Celulle;
            this.GridTableau.Children.Add(borderCelulle);
        }

        protected void createCheckBoxCelulle2(string bindingPath, string text, int ligne, MdiChildViewModel source)
        {
            createCheckBoxCelulleBinding(bindingPath, text, ligne, 2, source);
        }

        /// <summary>
        /// Column 2 text is created disabled.
        /// </summary>
        protected void createTextoxCelulle2(string text, int ligne)
        {
            this.createTextoxCelulle(text, ligne, 2, null, false);
        }

        protected void createCheckBoxCelulleBinding(string bindingPath, string text, int ligne, int colonne, MdiChildViewModel source)
        {
            System.Windows.Data.Binding cetteLigne = new System.Windows.Data.Binding(bindingPath);
            // TwoWay so that ticking the box writes back to the bound property on the source.
            cetteLigne.Mode = System.Windows.Data.BindingMode.TwoWay;
            cetteLigne.Source = source;
            CheckBox CKBoxCelulle = new CheckBox();
            CKBoxCelulle.Content = text;
            CKBoxCelulle.Margin = new Thickness(4, 0, 0, 0);
            CKBoxCelulle.SetBinding(CheckBox.IsCheckedProperty, cetteLigne);
            CKBoxCelulle.VerticalAlignment = VerticalAlignment.Center;
            CKBoxCelulle.HorizontalAlignment = HorizontalAlignment.Center;
            Border borderCKBoxCelulle = new Border();
            borderCKBoxCelulle.BorderThickness = new Thickness(0.5);
            borderCKBoxCelulle.BorderBrush = Brushes.Black;
            Grid.SetRow(borderCKBoxCelulle, ligne);
            Grid.SetColumn(borderCKBoxCelulle, colonne);
            borderCKBoxCelulle.Child = CKBoxCelulle;
            this.GridTableau.Children.Add(borderCKBoxCelulle);
        }

        /// <summary>
        /// Column definitions are kept, so the two-column layout from initGrid persists across
        /// redraws.
        /// </summary>
        protected void clearGrid()
        {
            this.GridTableau.RowDefinitions.Clear();
            this.GridTableau.Children.Clear();
        }

        public abstract void AfficheTableau();

        #endregion

    }

    /// <summary>
    /// Value type of three string properties with no behaviour of its own.
    /// </summary>
    public struct TableEmissiviteItem
    {
        public string Materiau { get; set; }
        public string Valeur { get; set; }
        public string Etat { get; set; }
    }
}
