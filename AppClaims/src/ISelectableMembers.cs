namespace App.Claims
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    /// <summary>
    /// Members from which one person can be selected.
    /// </summary>
    internal interface ISelectableMembers : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the selected person.
        /// </summary>
        PersonDetails SelectedPerson { get; set; }

        /// <summary>
        /// Gets the members.
        /// </summary>
        ObservableCollection<PersonDetails> Members { get; }
    }
}
