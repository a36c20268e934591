/*
 * Base for tabbed view models, where a change of selected tab drives a subclass hook.
 */
using System.Collections.Generic;

namespace App.Claims
{
    public abstract class TabbedViewModelBase<TModel> : ValidatableModel<TModel>
        where TModel : ValidatableModel<TModel>
    {
        int selectedTabIndex;
        public int SelectedTabIndex
        {
            get => selectedTabIndex;
            set
            {
                if (SetProperty(ref selectedTabIndex, value, StringTable3.Get(23695)))
                {
                    // The hook runs only when SetProperty reports a change, so reassigning the
                    // same index does not call it.
                    SelectedTabIndexChanged();
                }
            }
        }
        public abstract List<string> TabTitles { get; }

        protected abstract void SelectedTabIndexChanged();
    }
}
