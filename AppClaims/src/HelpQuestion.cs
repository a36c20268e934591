using CommunityToolkit.Mvvm.Input;

namespace App.Claims
{
    /// <summary>
    /// Help question model.
    /// </summary>
    public sealed class HelpQuestion : MessengerViewModelBase
    {
        /// <summary>
        /// Each entry is deserialised from the configuration JSON by property name. IsSelected
        /// raises change notification so bound views update when it is toggled.
        /// </summary>
        private bool isSelected;

        /// <summary>
        /// Gets or sets the message type.
        /// </summary>
        public Priority MessageType { get; set; }

        /// <summary>
        /// Gets or sets the message body.
        /// </summary>
        public string Answer { get; set; }

        /// <summary>
        /// Gets or sets the question.
        /// </summary>
        public string Question { get; set; }

        /// <summary>
        /// Gets or sets the optional answer image.
        /// </summary>
        public string AnswerImage { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the item is selected.
        /// </summary>
        public bool IsSelected
        {
            get => this.isSelected;
            set => this.SetProperty(ref this.isSelected, value, nameof(this.IsSelected));
        }

        public RelayCommand<string> AnswerImageTappedCommand { get; set; }
    }
}
