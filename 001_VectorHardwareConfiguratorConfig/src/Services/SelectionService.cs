/*
 * Keeps a single selected model and carries it across tabs. UI elements are registered with their
 * model and a predicate for the tabs they are visible in, and selecting a model focuses its
 * element. On a tab change, a selection whose element is hidden in the new tab is parked under the
 * tab being left. A selection parked earlier for the new tab comes back if nothing else is
 * selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Vector.HardwareConfigurator.ConfigurationInterface.Item.Common;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Services
{
    public class SelectionService : ISelectionService
    {
        private TabType mDisplayedTab;

        public ObservableCollection<ISelectableModel> Selection { get; set; } = new ObservableCollection<ISelectableModel>();
        
        /// <summary>
        /// The constructor creates one list per TabType value, so the indexer lookups in
        /// OnTabChange find an entry.
        /// </summary>
        private readonly Dictionary<TabType, List<ISelectableModel>> mStoredSelection = new Dictionary<TabType, List<ISelectableModel>>();
        private readonly Dictionary<UIElement, ISelectableModel> mUIElementToModel = new Dictionary<UIElement, ISelectableModel>();
        private readonly Dictionary<UIElement, Func<TabType, bool>> mUIElementVisibleInTab = new Dictionary<UIElement, Func<TabType, bool>>();

        public SelectionService()
        {
            foreach (TabType tab in Enum.GetValues(typeof(TabType)))
            {
                mStoredSelection[tab] = new List<ISelectableModel>();
            }
        }

        /// <summary>
        /// Selecting the current model returns at once, without refocusing. Otherwise the selection
        /// is replaced and a registered element gets keyboard focus; an element visible in every
        /// tab empties all parked selections.
        /// </summary>
        public void Select(ISelectableModel model)
        {
            if (Selection.Contains(model))
                return;

            Selection.Clear();
            Selection.Add(model);

            var uIElement = UIElementFromModel(model);
            if (uIElement != null)
            {
                Keyboard.Focus(uIElement);

                if (VisibleInAllTabs(uIElement))
                {
                    ClearStoredSelection();
                }
            }
        }

        public void Unselect(ISelectableModel model)
        {
            Selection.Remove(model);
        }
        
        public void RegisterUIElement(UIElement uIElement, ISelectableModel model, Func<TabType, bool> visibleInTab)
        {
            // Registering the same element again overwrites both its model and its predicate.
            mUIElementToModel[uIElement] = model;
            mUIElementVisibleInTab[uIElement] = visibleInTab;
        }

        public void UnregisterUIElement(UIElement uIElement)
        {
            mUIElementToModel.Remove(uIElement);
            mUIElementVisibleInTab.Remove(uIElement);
        }

        public void OnTabChange(TabType tab)
        {
            // mDisplayedTab starts at default(TabType), so a first call with that value does
            // nothing. Example: model M, shown only in tab A, is selected. Switching to B parks M
            // under A and leaves nothing selected; switching back to A selects M again and empties
            // A's list.
            if (tab == mDisplayedTab)
                return;

            var currentSelection = Selection.FirstOrDefault();
            var uIElement = UIElementFromModel(currentSelection);

            if (uIElement != null && !mUIElementVisibleInTab[uIElement](tab))
            {
                Unselect(currentSelection);
                mStoredSelection[mDisplayedTab].Add(currentSelection);
            }

            var storedSelection = mStoredSelection[tab].FirstOrDefault();
            if (storedSelection != null && !Selection.Any())
            {
                Select(storedSelection);
                mStoredSelection[tab].Remove(storedSelection);
            }

            mStoredSelection[tab].Clear();

            mDisplayedTab = tab;
        }

        private UIElement UIElementFromModel(ISelectableModel model)
        {
            // A linear search returns the first matching element, or null for a null or
            // unregistered model.
            if (model == null || !mUIElementToModel.ContainsValue(model))
                return null;

            return mUIElementToModel.First(p => p.Value == model).Key;
        }

        private void ClearStoredSelection()
        {
            foreach (var selection in mStoredSelection.Values)
            {
                selection.Clear();
            }
        }

        private bool VisibleInAllTabs(UIElement uIElement)
        {
            foreach (TabType tab in Enum.GetValues(typeof(TabType)))
            {
                if (!mUIElementVisibleInTab[uIElement](tab))
                    return false;
            }

            return true;
        }

        public void Reset()
        {
            // Removes models one at a time through Unselect and leaves parked selections as they
            // are.
            while(Selection.Count > 0)
                Unselect(Selection.FirstOrDefault());
        }
    }
}
