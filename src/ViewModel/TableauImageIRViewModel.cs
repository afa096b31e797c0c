/*
 * Fills the inherited two-column grid with a property/value table for one infrared image view
 * model: a bold grey header row, then one row per entry of the source's ListeProprieteAAfficher,
 * with names as fixed text and values bound live to the source.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using WeldaTix.ViewModel.Releve.ImagesViewModel;

namespace WeldaTix.ViewModel
{
    internal class TableauImageIRViewModel : TableauViewModel
    {
        WeldaTix.ViewModel.Releve.ImagesViewModel.ImageIRViewModel source;
        public TableauImageIRViewModel(MainViewModel mainViewModel, WeldaTix.ViewModel.Releve.ImagesViewModel.ImageIRViewModel source) : base(mainViewModel)
        {
            this.source = source;
            // The table title is looked up in the report resources through RmRapport.GetString.
            this.NomTableau = this.MainViewModel.RmRapport.GetString("ImageIR"); 
        }

        public override void AfficheTableau()
        {
            // Row counter starts at 1 because row 0 holds the headers.
            int i = 1;
            // Removes rows and cells left by an earlier call while the base class's two columns
            // stay, so calling this again rebuilds the table instead of appending to it.
            this.clearGrid();

            // The header row is added by hand rather than through addRow. Its cells are read-only
            // and use a 1-unit border, thicker than the 0.5 of data cells.
            RowDefinition RowDef = new RowDefinition();
            this.GridTableau.RowDefinitions.Add(RowDef);
            RowDef.Height = GridLength.Auto;

            TextBox NomColonne = new TextBox();
            NomColonne.Text = this.MainViewModel.RmRapport.GetString("ImagePropriété");
            NomColonne.Background = Brushes.Gainsboro;
            NomColonne.FontWeight = FontWeights.Bold;
            NomColonne.IsReadOnly = true;
            Border borderCelulle = new Border();
            borderCelulle.BorderThickness = new Thickness(1);
            borderCelulle.BorderBrush = Brushes.Black;
            Grid.SetRow(borderCelulle, 0);
            Grid.SetColumn(borderCelulle, 0);
            borderCelulle.Child = NomColonne;
            this.GridTableau.Children.Add(borderCelulle);

            NomColonne = new TextBox();
            NomColonne.Text = this.MainViewModel.RmRapport.GetString("Valeur");
            NomColonne.Background = Brushes.Gainsboro;
            NomColonne.FontWeight = FontWeights.Bold;
            NomColonne.IsReadOnly = true;
            borderCelulle = new Border();
            borderCelulle.BorderThickness = new Thickness(1);
            borderCelulle.BorderBrush = Brushes.Black;
            borderCelulle.Child = NomColonne;
            Grid.SetRow(borderCelulle, 0);
            Grid.SetColumn(borderCelulle, 1);
            this.GridTableau.Children.Add(borderCelulle);

            // Each entry adds one Auto-height row. Column 0 shows the fixed name, and column 1
            // binds to the entry's Path on the source through its optional converter. With three
            // entries, rows 1 to 3 are filled and the grid has four rows.
            foreach (ligneTableau ligne in this.source.ListeProprieteAAfficher)
            {
                this.addRow();

                this.createTextoxCelulle0(ligne.Nom, i);
                this.createTextoxCelulle1(ligne.Path, i, this.source, ligne.Converter);

                i++;
            }
        }
        
    }
}
