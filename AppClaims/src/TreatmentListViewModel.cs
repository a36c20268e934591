/*
 * Edits one treatment line of a claim by adding a chosen dental procedure and a procedure search
 * to a generic base editor. EditItem loads the line's procedure into TreatmentItem, and AddItem
 * clears it. A validation rule then blocks a line that has no procedure. New lines start with
 * quantity 1, and UpdateItem writes the edited values back and reports whether they differ from
 * the current item.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Bravavel.Mobile.MyBravavel.Core.Resources;

namespace App.Claims
{
    public sealed class TreatmentListViewModel : TreatmentItemEditor2<TreatmentItem3>
    {
        private DentalProcedure treatmentItem;
        private readonly SearchViewModel treatmentItemViewModel;

        public TreatmentListViewModel(Lazy<IMembershipSession> membershipSession, Lazy<IMainThreadDispatcher> mainThreadDispatcher,
        Lazy<IAnalyticsService> analyticsService, Lazy<IUserFeedbackService> userFeedbackService)
        : base(membershipSession, analyticsService, userFeedbackService)
        {
            this.treatmentItemViewModel = new SearchViewModel(mainThreadDispatcher);
        }


        /// <summary>
        /// True once the search view model holds at least one result.
        /// </summary>
        public bool IsLoadedTreatmentItemsList => TreatmentItemViewModel.Data.Any();


        public SearchViewModel TreatmentItemViewModel { get => treatmentItemViewModel; }

        public DentalProcedure TreatmentItem { get => treatmentItem; set => SetProperty(ref treatmentItem, value); }

        protected override void AddChildValidationRules()
        {
            // Selects the property that the rule reports against; the cast is needed because rules
            // are typed on the base editor.
            Expression<Func<TreatmentItemEditor2<TreatmentItem3>, object>> item =
                o => (o as TreatmentListViewModel).TreatmentItem;

            this.AddRule(item, o => (o as TreatmentListViewModel).TreatmentItem != null,
                AppResources.ClaimScreenAddTreatmentListItemNotSelectedError);
        }

        public override void EditItem(HealthProvider dataBoundItem, TreatmentItem3 model)
        {
            base.EditItem(dataBoundItem, model);
            TreatmentItem = model.Item;
        }

        public override void AddItem(HealthProvider dataBoundItem, long? loggedInMemberId, DateTime? redemptionDate)
        {
            base.AddItem(dataBoundItem, loggedInMemberId, redemptionDate);
            // Clearing the selection makes the validation rule fail until the user picks a
            // procedure.
            TreatmentItem = null;
        }

        /// <summary>
        /// Builds a new TreatmentItem3 from the six line values of the given item.
        /// </summary>
        public override TreatmentItem3 CreateCopy(TreatmentItem3 item) => new TreatmentItem3
        {
            Qty = item.Qty,
            Cost = item.Cost,
            Item = item.Item,
            Member = item.Member,
            InArrears = item.InArrears,
            DateOfTreatment = item.DateOfTreatment,
        };

        protected override TreatmentItem3 CreateNewItem() => new TreatmentItem3
        {
            DateOfTreatment = TreatmentDate,
            Member = TreatmentMember,
            Item = TreatmentItem,
            Cost = TreatmentCost,
            Qty = 1
        };

        protected override bool UpdateItem(TreatmentItem3 item)
        {
            // This is checked before the fields are overwritten, because afterwards they would
            // match and no change would be reported.
            var hasChanges = this.HasItemChanged();
            item.Cost = TreatmentCost;
            item.Item = TreatmentItem;
            item.DateOfTreatment = TreatmentDate;
            item.Member = TreatmentMember;
            return hasChanges;
        }

        protected override bool HasItemChanged()
        {
            if (currentItem != null)
            {
                // A current item with a null Member always counts as changed, since the pattern
                // only matches a non-null member.
                return currentItem.Item != this.treatmentItem ||
                        currentItem.Cost != TreatmentCost ||
                        !Nullable.Equals(currentItem.DateOfTreatment, TreatmentDate) ||
                        !(currentItem.Member is { } member && member.Equals(TreatmentMember));
            }

            // With no current item there is nothing to compare, so no change is reported.
            return false;
        }
    }
}
