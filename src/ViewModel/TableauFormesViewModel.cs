using WeldaTix.Model.Formes;
using WeldaTix.ViewModel;
using WeldaTix.ViewModel.Releve.FormesViewModel;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace WeldaTix.ViewModel
{
    internal class TableauFormesViewModel : TableauViewModel
    {
        private ObservableCollection<FormeViewModel> sources = new ObservableCollection<FormeViewModel>();

        public ObservableCollection<FormeViewModel> Sources { get => sources; set { sources = value; OnPropertyChanged("Sources"); } }

        public TableauFormesViewModel(MainViewModel mainViewModel, ObservableCollection<FormeViewModel> sources) : base(mainViewModel)
        {
            // The field is set directly, so no change notification is raised during construction.
            this.sources = sources;
            NomTableau = MainViewModel.RmRapport.GetString("Formes");
        }


        /// <summary>
        /// Méthode privée qui crée la lise des FormeModel à partir de la liste de FormeViewModel
        /// </summary>
        /// <param name="sources">Liste de FormeViewModel</param>
        /// <returns>Liste de FormeModel corrspondant à la liste FormeViewModel</returns>
        private List<FormeModel> createFormeModelList(ObservableCollection<FormeViewModel> sources)
        {
            List<FormeModel> LstformeModels = new List<FormeModel>();
            // The models keep the order of sources.
            foreach(FormeViewModel formeViewModel in sources)
            {
                LstformeModels.Add(formeViewModel.FormeModel);
            }

            return LstformeModels;
        }

        /// <summary>
        /// Méthode qui génére les lignes et colonnes du tableau
        /// </summary>
        public override void AfficheTableau()
        {
            // Row 0 holds the headers, so data rows start at 1.
            int Currentrow = 1;
            //Nettoyage de la grille et de ses enfants
            GridTableau.RowDefinitions.Clear();
            GridTableau.Children.Clear();
            // Rows and children are cleared before rebuilding, so repeated calls do not stack
            // cells.
            clearGrid();

            //Colonne 1
            ColumnDefinition columnDefinition1 = new ColumnDefinition();
            columnDefinition1.Width = GridLength.Auto;

            GridTableau.ColumnDefinitions.Add(columnDefinition1);

            // --------------
            //Création de la définition d'une ligne
            RowDefinition rowDefinition = new RowDefinition();
            rowDefinition.Height = GridLength.Auto;

            GridTableau.RowDefinitions.Add(rowDefinition);

            // --------------

            //Ajout d'un header pour chaques colonnes
            //Création d'un textbox
            TextBox textBoxPropriete = new TextBox();
            textBoxPropriete.Text = MainViewModel.RmRapport.GetString("FormePropriété");
            textBoxPropriete.Background = Brushes.Gainsboro;
            textBoxPropriete.FontWeight = FontWeights.Bold;
            textBoxPropriete.IsReadOnly = true;

            //Création d'un border
            Border borderPropriete = new Border();
            borderPropriete.BorderThickness = new Thickness(1);
            borderPropriete.BorderBrush = Brushes.Black;

            //Mise en place de lignes et colonnes
            Grid.SetRow(borderPropriete, 0);
            Grid.SetColumn(borderPropriete, 0);
            borderPropriete.Child = textBoxPropriete;

            //Mise en place de la colonne correspondante sur la grille du tableau
            GridTableau.Children.Add(borderPropriete);

            // --------------
            //Colonne 2 : Valeur
            TextBox textBoxValeur = new TextBox();
            textBoxValeur.Text = MainViewModel.RmRapport.GetString("Valeur");
            textBoxValeur.Background = Brushes.Gainsboro;
            textBoxValeur.FontWeight = FontWeights.Bold;
            textBoxValeur.IsReadOnly = true;

            //Création d'un border
            Border borderValeur = new Border();
            borderValeur.BorderThickness = new Thickness(1);
            borderValeur.BorderBrush = Brushes.Black;
            borderValeur.Child = textBoxValeur;

            //Mise en place de lignes et colonnes
            Grid.SetRow(borderValeur, 0);
            Grid.SetColumn(borderValeur, 1);

            //Mise en place de la colonne correspondante sur la grille du tableau
            GridTableau.Children.Add(borderValeur);

            // --------------
            // Colonne 3 : regroupe Aucune, Min, Moy, Max
            StackPanel stackPanelTemperatures = new StackPanel
            {
                Background = Brushes.Gainsboro,
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(2, 0, 2, 0)
            };

            // CheckBox "Aucune"
            Binding binding = new Binding("RapViewModel.InspectionActive.IsChecked_CheckBoxAucun")
            {
                Mode = BindingMode.TwoWay
            };

            CheckBox checkBoxAucune = new CheckBox
            {
                Content = MainViewModel.RmReleve.GetString("Aucune"),
                Margin = new Thickness(4, 0, 3, 0)
            };
            checkBoxAucune.SetBinding(CheckBox.IsCheckedProperty, binding);

            // CheckBox "Minimum"
            binding = new Binding("RapViewModel.InspectionActive.IsChecked_CheckBoxMin")
            {
                Mode = BindingMode.TwoWay
            };

            CheckBox checkBoxMin = new CheckBox
            {
                Content = MainViewModel.RmReleve.GetString("Min"),
                Margin = new Thickness(4, 0, 3, 0)
            };
            checkBoxMin.SetBinding(CheckBox.IsCheckedProperty, binding);

            // CheckBox "Moyenne"
            binding = new Binding("RapViewModel.InspectionActive.IsChecked_CheckBoxMoy")
            {
                Mode = BindingMode.TwoWay
            };
            CheckBox checkBoxMoy = new CheckBox
            {
                Content = MainViewModel.RmReleve.GetString("Moy"),
                Margin = new Thickness(4, 0, 3, 0)
            };
            checkBoxMoy.SetBinding(CheckBox.IsCheckedProperty, binding);

            // CheckBox "Maximum"
            binding = new Binding("RapViewModel.InspectionActive.IsChecked_CheckBoxMax")
            {
                Mode = BindingMode.TwoWay
            };

            CheckBox checkBoxMax = new CheckBox
            {
                Content = MainViewModel.RmReleve.GetString("Max"),
                Margin = new Thickness(4, 0, 4, 0)
            };
            checkBoxMax.SetBinding(CheckBox.IsCheckedProperty, binding);

            // Ajouter les checkboxes
            stackPanelTemperatures.Children.Add(checkBoxAucune);
            stackPanelTemperatures.Children.Add(checkBoxMin);
            stackPanelTemperatures.Children.Add(checkBoxMoy);
            stackPanelTemperatures.Children.Add(checkBoxMax);

            // Création du border
            Border borderTemperatures = new Border
            {
                Background = Brushes.Gainsboro,
                BorderThickness = new Thickness(1),
                BorderBrush = Brushes.Black,
                Child = stackPanelTemperatures
            };

            // Mise en place de la ligne et de la colonne
            Grid.SetRow(borderTemperatures, 0);
            Grid.SetColumn(borderTemperatures, 2);

            // Ajout du border à la grille principale
            GridTableau.Children.Add(borderTemperatures);


            //Ligne 2...+ les valeurs du tableau
            for (int j = 0; j < sources.Count; j++)
            {
                //récupère le FormeViewModel #j de la liste sources
                FormeViewModel currentForme = sources[j];
                // pour chaque lignes de propriétés de la forme 
                foreach (ligneTableau ligne in currentForme.ListeProprieteAAfficher)
                {
                    //Création de la ligne sur le tableau et ajout du label Nom de la forme : propriété 
                    addRow();

                    createTextoxCelulle0(currentForme.Nom + ": " + ligne.Nom, Currentrow);
                    //Pour toutes les propriétés qui ne conciernent pas les températures
                    createTextoxCelulle1(ligne.Path, Currentrow, currentForme, ligne.Converter);
                    //Pour les propiétés de températures on utilise des checkbox pour savoir celle à afficher
                    if (currentForme.Nom.StartsWith("Pt") && ligne.Path == "TempMin")
                    {
                        createCheckBoxCelulle2("IsChecked_CheckBoxMoy", MainViewModel.RmReleve.GetString("Temperature"), Currentrow, currentForme);
                    }
                    else
                    {
                        switch (ligne.Path)
                        {
                            case "TempMin":
                                createCheckBoxCelulle2("IsChecked_CheckBoxMin", MainViewModel.RmReleve.GetString("Min"), Currentrow, currentForme);
                                break;
                            case "TempMax":
                                createCheckBoxCelulle2("IsChecked_CheckBoxMax", MainViewModel.RmReleve.GetString("Max"), Currentrow, currentForme);
                                break;
                            case "TempMoy":
                                createCheckBoxCelulle2("IsChecked_CheckBoxMoy", MainViewModel.RmReleve.GetString("Moy"), Currentrow, currentForme);
                                break;
                            default:
                                // Non-temperature rows get an empty third cell, so every row fills
                                // all three columns.
                                createTextoxCelulle2("", Currentrow);
                                break;
                        }
                    }
                    // One row is added per displayed property. For example, two shapes with three
                    // properties each fill rows 1 to 6.
                    Currentrow++;
                }
            }
        }

    }
}
