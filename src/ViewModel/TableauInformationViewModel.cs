/*
 * Sorts and selects rows of a shape table shown in the main window's survey view. The constructor
 * attaches two handlers to that list: a double-click forwards the first selected row to
 * RelViewModel.DoChangerCibleGrandeursPhysiques, and a click on a column header goes to
 * TrierSurClicEnTete. That handler works out the sort direction from the previous click and calls
 * Sort, which finds the active child view and replaces its ListeFormeViewModel with a newly
 * ordered ObservableCollection. The last clicked header and its direction are the only state
 * carried between clicks.
 */
using WeldaTix.View;
using WeldaTix.ViewModel.Releve;
using WeldaTix.ViewModel.Releve.FormesViewModel;
using WeldaTix.ViewModel.Releve.ImagesViewModel;
using WeldaTix.ViewModel.Releve.VideoViewModel;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WeldaTix.ViewModel.Releve.StreamingViewModel;

namespace WeldaTix.ViewModel
{
    /// <summary>
    /// Holds no data of its own beyond the header-click state. Everything it sorts or selects is
    /// reached through MainViewModel at the moment an event fires.
    /// </summary>
    class TableauInformationViewModel : ViewModelBase
    {
        /// <summary>
        /// Compared by reference with the next clicked header. It starts as null, so the first
        /// click on any column never equals it and always sorts ascending.
        /// </summary>
        private GridViewColumnHeader _lastHeaderClicked;
        /// <summary>
        /// Its default value is Ascending, the first member of ListSortDirection. It is only read
        /// when the same header is clicked twice in a row.
        /// </summary>
        private ListSortDirection _lastDirection;

        /// <summary>
        /// Backing field for MainViewModel. The event handlers read through the property each time
        /// they run, so a later reassignment changes which view Sort and FocusForme reach. The
        /// handlers stay attached to the list found at construction.
        /// </summary>
        private MainViewModel mainViewModel;
        public MainViewModel MainViewModel
        {
            get { return mainViewModel; }
            set { mainViewModel = value; }
        }

        /// <summary>
        /// The argument must be non-null, and its MainWindow.Releve.TableauInformations control
        /// must already exist. Otherwise the property chains below throw NullReferenceException.
        /// The registered handlers leave the list holding a reference to this instance.
        /// </summary>
        public TableauInformationViewModel(MainViewModel mainViewModel)
        {
            // This must run first, because every following line goes through the property.
            this.MainViewModel = mainViewModel;
            // GridViewColumnHeader derives from ButtonBase, so its Click event bubbles up to the
            // ListView. One handler registered for Button.ClickEvent catches the clicks of every
            // column header. Clicks on real buttons inside rows also reach TrierSurClicEnTete, where
            // the cast to GridViewColumnHeader filters them out.
            this.MainViewModel.MainWindow.Releve.TableauInformations.listeTableauInformations.AddHandler(System.Windows.Controls.Button.ClickEvent, new RoutedEventHandler(TrierSurClicEnTete));
            // Double-click selects the target shape. It is kept separate from the routed Click
            // handler, so header clicks and row double-clicks do not interfere.
            this.MainViewModel.MainWindow.Releve.TableauInformations.listeTableauInformations.MouseDoubleClick += FocusForme;

            // Zero width makes these two columns invisible while leaving them in the GridView. The
            // indexer throws ArgumentOutOfRangeException if the view has fewer than ten columns.
            this.MainViewModel.MainWindow.Releve.TableauInformations.gridViewlisteTableauInformations.Columns[8].Width = 0;
            this.MainViewModel.MainWindow.Releve.TableauInformations.gridViewlisteTableauInformations.Columns[9].Width = 0;
        }

        /// <summary>
        /// Does nothing when the sender is not a ListView or nothing is selected. With several rows
        /// selected, only SelectedItems[0] is used, which is the first item in the selection.
        /// </summary>
        private void FocusForme(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The handler is attached only to listeTableauInformations, so in practice the sender
            // is that list.
            ListView listView = sender as ListView;
            if (listView != null && listView.SelectedItems.Count > 0)
            {
                object item = listView.SelectedItems[0];
                // The row object is passed untyped; interpreting it is left to
                // DoChangerCibleGrandeursPhysiques.
                this.MainViewModel.RelViewModel.DoChangerCibleGrandeursPhysiques(item);
            }
        }

        /// <summary>
        /// Receives every bubbled Click inside the list. It acts only when the original source is a
        /// real column header.
        /// </summary>
        private void TrierSurClicEnTete(object sender, RoutedEventArgs e)
        {
            // OriginalSource is used rather than sender, because sender is always the ListView
            // that registered the handler.
            GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;

            if (headerClicked != null)
                if (headerClicked.Role != GridViewColumnHeaderRole.Padding)
                {
                    ListSortDirection direction;

                    // Toggling example: clicking "Temp. Max." sorts ascending. Clicking it again
                    // sorts descending, and a third time ascending again. Clicking "Objet" next
                    // restarts at ascending.
                    if (headerClicked != _lastHeaderClicked)
                    {
                        direction = ListSortDirection.Ascending;
                    }
                    else
                    {
                        if (_lastDirection == ListSortDirection.Ascending)
                            direction = ListSortDirection.Descending;
                        else
                            direction = ListSortDirection.Ascending;
                    }

                    // If a column's Header is not a string, the cast gives null. Sort then matches
                    // none of its names and reorders nothing, though the toggle state below still
                    // advances.
                    var header = headerClicked.Column.Header as string;
                    Sort(header, direction);

                    // The state is saved after Sort returns. If Sort throws, the next click on
                    // this header computes its direction from the earlier state.
                    _lastHeaderClicked = headerClicked;
                    _lastDirection = direction;
                }
        }

        /// <summary>
        /// sortBy must equal a header text exactly, including case and punctuation; any other text
        /// leaves the list unchanged. Each branch builds a new ObservableCollection and assigns it
        /// to the property instead of reordering in place. Anything still holding the old
        /// collection keeps the old order. OrderBy is a stable sort, so equal keys keep their
        /// previous relative order. For example, shapes A, B, C with TempMax 30, 25, 30 sort
        /// ascending to B, A, C, and descending to A, C, B.
        /// </summary>
        private void Sort(string sortBy, ListSortDirection direction)
        {
            // With no active view there is nothing to sort; its Type is read below before any cast.
            var currentView = this.MainViewModel.RelViewModel.MdiChildActive;
            if (currentView == null)
                return;

            // Type selects the view kind: image, video or stream. The cast below is still
            // checked, so a view whose Type and class disagree is left unsorted without an error.
            if (currentView.Type == MdiChildViewModel._IMAGENUMIR)
            {
                // The active view is read again here and cast. If the active child changed since
                // currentView was read, this instance is the one that gets sorted.
                ImageIRViewModel imageIRViewModel = this.MainViewModel.RelViewModel.MdiChildActive as ImageIRViewModel;

                // A null result means the Type and the class disagree, and that case is skipped as
                // described above.
                if (imageIRViewModel != null)
                {
                    // Trier l'ObservableCollection en fonction du nom de tri
                    if (sortBy == "Objet")
                    {
                        // Names are compared with the default string comparer, which is
                        // culture-sensitive. Null names sort before every other name in ascending
                        // order.
                        if (direction.Equals(ListSortDirection.Ascending))
                            imageIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(imageIRViewModel.ListeFormeViewModel.OrderBy(i => i.Nom));
                        else
                            imageIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(imageIRViewModel.ListeFormeViewModel.OrderByDescending(i => i.Nom));
                    }
                    else if (sortBy == "Temp. Moy.")
                    {
                        // Sorts by the shape's mean temperature. The two directions differ only in
                        // OrderBy versus OrderByDescending.
                        if (direction.Equals(ListSortDirection.Ascending))
                            imageIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(imageIRViewModel.ListeFormeViewModel.OrderBy(i => i.TempMoy));
                        else
                            imageIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(imageIRViewModel.ListeFormeViewModel.OrderByDescending(i => i.TempMoy));
                    }
                    else if (sortBy == "Temp. Max.")
                    {
                        // The maximum, minimum and mean columns read values stored directly on
                        // each FormeViewModel, not in GrandeursPhysiquesActuelles.
                        if (direction.Equals(ListSortDirection.Ascending))
                            imageIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(imageIRViewModel.ListeFormeViewModel.OrderBy(i => i.TempMax));
                        else
                            imageIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(imageIRViewModel.ListeFormeViewModel.OrderByDescending(i => i.TempMax));
                    }
                    else if (sortBy == "Temp. Min.")
                    {
                        if (direction.Equals(ListSortDirection.Ascending))
                            imageIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(imageIRViewModel.ListeFormeViewModel.OrderBy(i => i.TempMin));
                        else
                            imageIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(imageIRViewModel.ListeFormeViewModel.OrderByDescending(i => i.TempMin));
                    }
                    else if (sortBy == "Emissivite")
                    {
                        // The key selector dereferences GrandeursPhysiquesActuelles. If any shape
                        // has it null, enumeration throws before the assignment, so the existing
                        // collection stays in place.
                        if (direction.Equals(ListSortDirection.Ascending))
                            imageIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(imageIRViewModel.ListeFormeViewModel.OrderBy(i => i.GrandeursPhysiquesActuelles.Emissivite));
                        else
                            imageIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(imageIRViewModel.ListeFormeViewModel.OrderByDescending(i => i.GrandeursPhysiquesActuelles.Emissivite));
                    }
                    else if (sortBy == "Temp. Amb.")
                    {
                        // Sorts by the ambient temperature held in the shape's current physical
                        // quantities, under the same null condition as emissivity.
                        if (direction.Equals(ListSortDirection.Ascending))
                            imageIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(imageIRViewModel.ListeFormeViewModel.OrderBy(i => i.GrandeursPhysiquesActuelles.TempAmbiante));
                        else
                            imageIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(imageIRViewModel.ListeFormeViewModel.OrderByDescending(i => i.GrandeursPhysiquesActuelles.TempAmbiante));
                    }
                    else if (sortBy == "Dist. Effec.")
                    {
                        // This is the last name matched for images. Any header text not listed
                        // above falls through every branch and leaves ListeFormeViewModel
                        // untouched.
                        if (direction.Equals(ListSortDirection.Ascending))
                            imageIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(imageIRViewModel.ListeFormeViewModel.OrderBy(i => i.GrandeursPhysiquesActuelles.DistanceEffective));
                        else
                            imageIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(imageIRViewModel.ListeFormeViewModel.OrderByDescending(i => i.GrandeursPhysiquesActuelles.DistanceEffective));
                    }
                }
            }
            else if (currentView.Type == MdiChildViewModel._VIDEO)
            {
                // The video branch repeats the image branch key for key. A new column must be
                // added to all three branches, or it sorts in only some view kinds.
                VideoIRViewModel videoIRViewModel = this.MainViewModel.RelViewModel.MdiChildActive as VideoIRViewModel;

                if (videoIRViewModel != null)
                {
                    // Trier l'ObservableCollection en fonction du nom de tri
                    if (sortBy == "Objet")
                    {
                        // The same name ordering as for images, applied to the video view's own
                        // list of shapes.
                        if (direction.Equals(ListSortDirection.Ascending))
                            videoIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(videoIRViewModel.ListeFormeViewModel.OrderBy(i => i.Nom));
                        else
                            videoIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(videoIRViewModel.ListeFormeViewModel.OrderByDescending(i => i.Nom));
                    }
                    else if (sortBy == "Temp. Moy.")
                    {
                        // The temperature keys here mirror the image branch, so the
                        // ascending/descending pairs must stay matched when one is edited.
                        if (direction.Equals(ListSortDirection.Ascending))
                            videoIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(videoIRViewModel.ListeFormeViewModel.OrderBy(i => i.TempMoy));
                        else
                            videoIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(videoIRViewModel.ListeFormeViewModel.OrderByDescending(i => i.TempMoy));
                    }
                    else if (sortBy == "Temp. Max.")
                    {
                        if (direction.Equals(ListSortDirection.Ascending))
                            videoIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(videoIRViewModel.ListeFormeViewModel.OrderBy(i => i.TempMax));
                        else
                            videoIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(videoIRViewModel.ListeFormeViewModel.OrderByDescending(i => i.TempMax));
                    }
                    else if (sortBy == "Temp. Min.")
                    {
                        if (direction.Equals(ListSortDirection.Ascending))
                            videoIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(videoIRViewModel.ListeFormeViewModel.OrderBy(i => i.TempMin));
                        else
                            videoIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(videoIRViewModel.ListeFormeViewModel.OrderByDescending(i => i.TempMin));
                    }
                    else if (sortBy == "Emissivite")
                    {
                        // The same null condition on GrandeursPhysiquesActuelles applies here as
                        // in the image branch.
                        if (direction.Equals(ListSortDirection.Ascending))
                            videoIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(videoIRViewModel.ListeFormeViewModel.OrderBy(i => i.GrandeursPhysiquesActuelles.Emissivite));
                        else
                            videoIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(videoIRViewModel.ListeFormeViewModel.OrderByDescending(i => i.GrandeursPhysiquesActuelles.Emissivite));
                    }
                    else if (sortBy == "Temp. Amb.")
                    {
                        if (direction.Equals(ListSortDirection.Ascending))
                            videoIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(videoIRViewModel.ListeFormeViewModel.OrderBy(i => i.GrandeursPhysiquesActuelles.TempAmbiante));
                        else
                            videoIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(videoIRViewModel.ListeFormeViewModel.OrderByDescending(i => i.GrandeursPhysiquesActuelles.TempAmbiante));
                    }
                    else if (sortBy == "Dist. Effec.")
                    {
                        // The distance key is read from the current physical quantities, like
                        // emissivity and ambient temperature.
                        if (direction.Equals(ListSortDirection.Ascending))
                            videoIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(videoIRViewModel.ListeFormeViewModel.OrderBy(i => i.GrandeursPhysiquesActuelles.DistanceEffective));
                        else
                            videoIRViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(videoIRViewModel.ListeFormeViewModel.OrderByDescending(i => i.GrandeursPhysiquesActuelles.DistanceEffective));
                    }
                }
            }
            else if (currentView.Type == MdiChildViewModel._VIDEOSTREAMING)
            {
                // Streaming views are matched by the _VIDEOSTREAMING type and cast to
                // StreamingPlayerViewModel. Any other Type value sorts nothing.
                StreamingPlayerViewModel streamingPlayerViewModel = this.MainViewModel.RelViewModel.MdiChildActive as StreamingPlayerViewModel;

                if (streamingPlayerViewModel != null)
                {
                    // Trier l'ObservableCollection en fonction du nom de tri
                    if (sortBy == "Objet")
                    {
                        // Replacing the collection here affects only the streaming view's list.
                        // Other open child views keep their own order.
                        if (direction.Equals(ListSortDirection.Ascending))
                            streamingPlayerViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(streamingPlayerViewModel.ListeFormeViewModel.OrderBy(i => i.Nom));
                        else
                            streamingPlayerViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(streamingPlayerViewModel.ListeFormeViewModel.OrderByDescending(i => i.Nom));
                    }
                    else if (sortBy == "Temp. Moy.")
                    {
                        if (direction.Equals(ListSortDirection.Ascending))
                            streamingPlayerViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(streamingPlayerViewModel.ListeFormeViewModel.OrderBy(i => i.TempMoy));
                        else
                            streamingPlayerViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(streamingPlayerViewModel.ListeFormeViewModel.OrderByDescending(i => i.TempMoy));
                    }
                    else if (sortBy == "Temp. Max.")
                    {
                        // As in the other branches, max, min and mean temperatures are read
                        // straight from each shape.
                        if (direction.Equals(ListSortDirection.Ascending))
                            streamingPlayerViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(streamingPlayerViewModel.ListeFormeViewModel.OrderBy(i => i.TempMax));
                        else
                            streamingPlayerViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(streamingPlayerViewModel.ListeFormeViewModel.OrderByDescending(i => i.TempMax));
                    }
                    else if (sortBy == "Temp. Min.")
                    {
                        if (direction.Equals(ListSortDirection.Ascending))
                            streamingPlayerViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(streamingPlayerViewModel.ListeFormeViewModel.OrderBy(i => i.TempMin));
                        else
                            streamingPlayerViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(streamingPlayerViewModel.ListeFormeViewModel.OrderByDescending(i => i.TempMin));
                    }
                    else if (sortBy == "Emissivite")
                    {
                        // The emissivity, ambient temperature and distance keys below share the
                        // same null condition on GrandeursPhysiquesActuelles.
                        if (direction.Equals(ListSortDirection.Ascending))
                            streamingPlayerViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(streamingPlayerViewModel.ListeFormeViewModel.OrderBy(i => i.GrandeursPhysiquesActuelles.Emissivite));
                        else
                            streamingPlayerViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(streamingPlayerViewModel.ListeFormeViewModel.OrderByDescending(i => i.GrandeursPhysiquesActuelles.Emissivite));
                    }
                    else if (sortBy == "Temp. Amb.")
                    {
                        if (direction.Equals(ListSortDirection.Ascending))
                            streamingPlayerViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(streamingPlayerViewModel.ListeFormeViewModel.OrderBy(i => i.GrandeursPhysiquesActuelles.TempAmbiante));
                        else
                            streamingPlayerViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(streamingPlayerViewModel.ListeFormeViewModel.OrderByDescending(i => i.GrandeursPhysiquesActuelles.TempAmbiante));
                    }
                    else if (sortBy == "Dist. Effec.")
                    {
                        // This is the final match for streaming. A header that names none of these
                        // seven columns leaves the streaming list in its current order.
                        if (direction.Equals(ListSortDirection.Ascending))
                            streamingPlayerViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(streamingPlayerViewModel.ListeFormeViewModel.OrderBy(i => i.GrandeursPhysiquesActuelles.DistanceEffective));
                        else
                            streamingPlayerViewModel.ListeFormeViewModel = new System.Collections.ObjectModel.ObservableCollection<FormeViewModel>(streamingPlayerViewModel.ListeFormeViewModel.OrderByDescending(i => i.GrandeursPhysiquesActuelles.DistanceEffective));
                    }
                }
            }
        }
    }
}
