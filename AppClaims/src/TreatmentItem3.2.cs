/*
 * Observable base for claim treatment lines. Each property setter goes through SetProperty, which
 * raises a change notification only when the value differs. Subclasses supply the display text,
 * and AreEqual compares member, date, cost, quantity and Medicare benefit.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;
using System;

namespace App.Claims
{
    public abstract class TreatmentItem3 : ObservableRecipient
    {
        private CoveredPerson member;
        public CoveredPerson Member
        {
            get => member;
            set => SetProperty(ref member, value);
        }
        private bool inArrears;
        private DateTime? dateOfTreatment;
        private decimal cost;
        private int qty;
        private decimal? medicareBenefit;
        /// <summary>
        /// JsonIgnore keeps this flag, IsDateValid and DisplayText out of Newtonsoft output and
        /// input.
        /// </summary>
        [JsonIgnore]
        public bool InArrears
        {
            get => inArrears;
            set => SetProperty(ref inArrears, value);
        }
        public DateTime? DateOfTreatment
        {
            get => dateOfTreatment;
            set => SetProperty(ref dateOfTreatment, value);
        }
        public decimal Cost
        {
            get => cost;
            set => SetProperty(ref cost, value);
        }
        public int Qty
        {
            get => qty;
            set => SetProperty(ref qty, value);
        }
        public decimal? MedicareBenefit
        {
            get => medicareBenefit;
            set => SetProperty(ref medicareBenefit, value);
        }
        [JsonIgnore]
        public bool IsDateValid
        {
            // True only for a date no more than two years before the current local time; a
            // treatment two years and a day ago fails, a future date passes, and a missing date
            // fails.
            get
            {
                if (DateOfTreatment.HasValue)
                {
                    return DateTime.Now.AddYears(-2) <= DateOfTreatment.Value;
                }
                return false;
            }
        }
        [JsonIgnore]
        public string DisplayText => GetPrintableString();
        protected abstract string GetPrintableString();
        /// <summary>
        /// Checks reference identity, then null, then Member by object.Equals, then the scalar
        /// fields; decimals compare by value, so 10.0 equals 10.00, and two null benefits match.
        /// </summary>
        public virtual bool AreEqual(TreatmentItem3 other)
        {
            if ((object)other == this)
            {
                return true;
            }
            if (other == null)
            {
                return false;
            }
            if (!object.Equals(other.Member, Member))
            {
                return false;
            }
            if (other.DateOfTreatment == DateOfTreatment && other.Cost == Cost && other.Qty == Qty)
            {
                decimal? medicareBenefit = other.MedicareBenefit;
                decimal? medicareBenefit2 = MedicareBenefit;
                return medicareBenefit == medicareBenefit2;
            }
            return false;
        }
    }
}
