using System;
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Base for claimed treatment lines; every property raises change notifications through
    /// SetProperty so bound views refresh.
    /// </summary>
    public abstract class TreatmentBase : ObservableRecipient
    {
        private bool inArrears;
        private CoveredPerson member;
        private DateTime? dateOfTreatment;
        private decimal cost;
        private int qty;
        private decimal? medicareBenefit;

        /// <summary>
        /// Each subclass supplies the text shown for the line; DisplayText calls this on every
        /// read.
        /// </summary>
        protected abstract string GetPrintableString();

        /// <summary>
        /// Gets or sets the Member property, handles notifications.
        /// </summary>
        public CoveredPerson Member
        {
            get => member;
            set => SetProperty(ref member, value);
        }

        /// <summary>
        /// Gets or sets the DateOfTreatment property, handles notifications.
        /// </summary>
        public DateTime? DateOfTreatment
        {
            get => dateOfTreatment;
            set => SetProperty(ref dateOfTreatment, value);
        }

        /// <summary>
        /// Gets or sets the Qty property, handles notifications.
        /// </summary>
        public int Qty
        {
            get => qty;
            set => SetProperty(ref qty, value);
        }

        /// <summary>
        /// Gets or sets the Cost property, handles notifications.
        /// </summary>
        public decimal Cost
        {
            get => cost;
            set => SetProperty(ref cost, value);
        }

        /// <summary>
        /// Gets or sets the MedicareBenefit property, handles notifications.
        /// </summary>
        public decimal? MedicareBenefit
        {
            get => medicareBenefit;
            set => SetProperty(ref medicareBenefit, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the InArrears property, handles notifications.
        /// </summary>
        [JsonIgnore]
        public bool InArrears
        {
            get => inArrears;
            set => SetProperty(ref inArrears, value);
        }
        
        /// <summary>
        /// Compares by value across Member, DateOfTreatment, Cost, Qty and MedicareBenefit;
        /// InArrears is not compared. Subclasses with more fields override this and call the base.
        /// </summary>
        public virtual bool AreEqual(TreatmentBase other)
        {
            if (ReferenceEquals(other, this))
            {
                return true;
            }

            if (other == null)
            {
                return false;
            }

            // Static Equals covers a null on either side before it uses Member's own equality.
            if (!Equals(other.Member, this.Member))
            {
                return false;
            }

            if (other.DateOfTreatment != this.DateOfTreatment)
            {
                return false;
            }

            if (other.Cost != this.Cost)
            {
                return false;
            }

            if (other.Qty != this.Qty)
            {
                return false;
            }

            // Two null benefits count as equal; null against any value, including zero, does not.
            return Nullable.Equals(other.MedicareBenefit, this.MedicareBenefit);
        }

        /// <summary>
        /// Gets value indicating whether the DateOfTreatment greater than today date minus 2 years.
        /// </summary>
        [JsonIgnore]
        public bool IsDateValid =>
            this.DateOfTreatment.HasValue
            && DateTime.Now.AddYears(-2) <= (DateTime)this.DateOfTreatment;

        /// <summary>
        /// Gets the printable string value for the claimed item.
        /// </summary>
        [JsonIgnore]
        public string DisplayText => GetPrintableString();
    }
}
