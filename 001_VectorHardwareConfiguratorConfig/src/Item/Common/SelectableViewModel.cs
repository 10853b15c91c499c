/*
 * The base view model for items that can be selected through a shared ISelectionService.
 * IsSelected is true while Model is in the service's Selection, and every change to that
 * collection raises IsSelected again. The commands ask the service to select or unselect Model.
 * The parameterless constructor leaves SelectionService null, so IsSelected stays false and both
 * commands do nothing.
 */
using System;
using System.Collections.Specialized;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Vector.HardwareConfigurator.ConfigurationInterface.Services;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Item.Common
{
    /// <summary>
    /// Abstract class for selectable tree view item's viewmodel
    /// </summary>
    public abstract class SelectableViewModel : ViewModelBase
    {
        #region Constructors
        public SelectableViewModel(ISelectionService selectionService)
        {
            SelectionService = selectionService;
            // Subscribing here means selectionService and its Selection must not be null.
            selectionService.Selection.CollectionChanged += SelectionChanged;
        }
        public SelectableViewModel()
        {
        }
        #endregion
        #region Public properties
        /// <summary>
        /// Comparing with true turns a null result from the null-conditional chain into false.
        /// </summary>
        public bool IsSelected => SelectionService?.Selection?.Contains(Model) == true;
        public ISelectionService SelectionService { get; private set; }
        /// <summary>
        /// Set by derived classes; it is the key that the selection service compares.
        /// </summary>
        public ISelectableModel Model { get; protected set; }
        #endregion

        #region Public commands
        /// <summary>
        /// Command called to select the view model
        /// </summary>
        public RelayCommand SelectionCommand { get { return mSelectionCommand ?? (mSelectionCommand = new RelayCommand(() => { if (SelectionService != null) SelectionService.Select(Model); })); } }
        /// <summary>
        /// Created lazily on first access and reused afterwards.
        /// </summary>
        private RelayCommand mSelectionCommand;

        /// <summary>
        /// Command called to unselect the view model
        /// </summary>
        public RelayCommand UnselectionCommand { get { return mUnselectionCommand ?? (mUnselectionCommand = new RelayCommand(() => { SelectionService?.Unselect(Model); })); } }
        private RelayCommand mUnselectionCommand;
        #endregion
        #region Private methods
        private void SelectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Raised for every kind of collection change, because any change may add or remove
            // this Model.
            RaisePropertyChanged("IsSelected");
        }
        #endregion
    }
}
