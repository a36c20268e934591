/*
 * Holds a booking's service name, its benefit view model and an optional person id as plain
 * settable properties, with no validation and no link kept between the name and the view model.
 */
namespace App.Claims {
    public sealed class BookingRequest {
        private string serviceName;
        private BenefitViewModel service;
        private long? selectedPersonId;
        public string ServiceName {
            get {
                return this.serviceName;
            }
            set {
                this.serviceName = value;
            }
        }
        public BenefitViewModel Service {
            get {
                return this.service;
            }
            set {
                this.service = value;
            }
        }
        /// <summary>
        /// Nullable, so a null set here is stored and read back unchanged.
        /// </summary>
        public long? SelectedPersonId {
            get {
                return this.selectedPersonId;
            }
            set {
                this.selectedPersonId = value;
            }
        }
    }
}
