/*
 * Mutable value type grouping a treatment, a selected action string and a parameterless callback,
 * passed around by copy.
 */
using System;

namespace App.Claims
{
    public struct TreatmentSelection
    {
        private TreatmentBase treatment;
        private string selectedAction;
        private Action showAddEdit;
        /// <summary>
        /// Setters change only the copy they run on.
        /// </summary>
        public TreatmentBase Treatment { readonly get { return treatment; } set { treatment = value; } } public string SelectedAction { readonly get { return selectedAction; } set { selectedAction = value; } } public Action ShowAddEdit { readonly get { return showAddEdit; } set { showAddEdit = value; } } 
    }
}
