/*
 * Fills the home screen's bindable properties from membership, cover and premium data, and tracks
 * how many items on the home screen are still shown. ApplyCoverDetails and ApplyPremiumDetails run
 * synchronously and return an already-completed task, and they leave properties untouched when
 * their input is null. Removing a home screen item adjusts RetryCount or LoadCount by its type and
 * records when it was dismissed. CalculateNextPaymentDate picks the next payment date from due and
 * paid-to dates.
 */
namespace App.Claims
{
    using System;
    using System.Threading.Tasks;
    using Bravavel.Mobile.MyBravavel.Core.Model;
    using Bravavel.Mobile.MyBravavel.Core.Storage;

    /// <summary>
    /// Class to represent the home screen view model.
    /// </summary>
    public partial class HomeScreenViewModel : ViewModelBase, IUrlHandler, IAccountActions
    {
        private Task ApplyCoverDetails(MembershipInfo details, CoverType coverType)
        {
            PolicyDetails cover;
            // A null details object returns before any property changes, so the screen keeps
            // whatever it showed before.
            if (details != null)
            {
                GreetingName = PersonNameExtensions.GetFirstNameOrLastName(details.LoggedInPerson);
                // Nullable flags that the server leaves unset count as false.
                IsInArrears = details.IsInArrears ?? false;
                IsPayByPayrollDeduction = details.IsCorporatePayrollDeduction ?? false;
                IsPackagedProduct = details.IsPackagedProduct ?? false;
                MembershipNumber = details.MembershipId;
                CoverType = coverType;
                DateTime currentTime = DateTime.Now;
                // The greeting depends only on the hour of the device's local time.
                GreetingMessage = StringExtensions.GetGreeting(currentTime.Hour);
                cover = details.Cover;
            }
            else
            {
                return Task.CompletedTask;
            }

            // The greeting and membership fields above are already set when cover is missing, but
            // the cover-related properties keep their earlier values.
            if (cover == null)
            {
                return Task.CompletedTask;
            }

            ProductSelection coverProductDetailsModel = cover.ProductDetailsForCover;
            if (coverProductDetailsModel != null)
            {
                HospitalCover = coverProductDetailsModel.HospitalProduct;
                ExtrasCover = coverProductDetailsModel.AncillaryProduct;
                HospitalCoverDescription = coverProductDetailsModel.HospitalProduct?.CoverDescription;
                AncillaryCoverDescription = coverProductDetailsModel.AncillaryProduct?.CoverDescription;
            }
            else
            {
                // These are cleared so that product data from an earlier cover is not left on
                // screen.
                HospitalCover = null;
                ExtrasCover = null;
                HospitalCoverDescription = null;
                AncillaryCoverDescription = null;
            }

            CoverPackage = cover.PackageName;
            IsOshcUser = cover.IsOverseasStudent;
            IsOvcUser = cover.IsOverseasVisitor;
            MembershipType = MembershipExtensions.GetFamilyTypeDisplayText(cover);
            IsHospitalOnlyCover = MembershipExtensions.IsHospitalOnlyCover(cover);
            MemberSince = MembershipExtensions.GetValidMembershipStartDate(cover);
            // This is true for overseas cover with no extras product, including when there are no
            // product details at all, because the null-conditional then yields null.
            IsHospitalOnlyOverseasCover = MembershipExtensions.IsOverseasCover(cover) && coverProductDetailsModel?.AncillaryProduct == null;

            LifetimeHealthCover = cover.LifeTimeHealthCover;
            GovernmentRebate = cover.Rebate;
            AgeBasedDiscount = cover.TotalAgeBasedDiscountRate;
            return Task.CompletedTask;
        }

        private Task ApplyPremiumDetails(CoverPremiumDetails quotationDetails)
        {
            if (quotationDetails == null)
            {
                return Task.CompletedTask;
            }
            
            CoverExpires = MembershipExtensions2.GetCoveredUntilDate(quotationDetails);
            LastPayment = MembershipExtensions2.GetLastPaymentReceivedDate(quotationDetails);
            Premium = quotationDetails.Premium;
            PremiumFrequencyText = MembershipExtensions2.GetPaymentFrequencyText(quotationDetails);
            return Task.CompletedTask;
        }

        private void OnHomeScreenItemRemoved(object sender, ReadingHolder e)
        {
            HomeScreenItem homecreenItem = e.Reading;

            if (homecreenItem == null)
            {
                return;
            }

            // The Contains check stops a repeated removal event from lowering a counter twice.
            if (!HomeScreenItems.Contains(homecreenItem))
            {
                return;
            }

            HomeScreenItems.Remove(homecreenItem);

            // Urgent items count against RetryCount, and every other item type counts against
            // LoadCount.
            if (homecreenItem.ItemType == HomeScreenItemType.Urgent)
            {
                RetryCount--;
            }
            else
            {
                LoadCount--;
            }

            var storageIdentifier = homecreenItem.Id;
            if (storageIdentifier != null)
            {
                var storageService = this.MembersServiceLazy.Value;
                // The save is not awaited, so the handler returns before the dismissal time is
                // written. The key joins the dismissal prefix with the item Id, and the value is
                // the current UTC time.
                _ = storageService.SaveDateTimeAsync($"{StorageKeys.HomeScreenDismissedPrefix}{homecreenItem.Id}", DateTime.UtcNow);
            }
        }

        private DateTime? CalculateNextPaymentDate(PaymentDetails3 paymentDetails)
        {
            DateTime? nextPaymentDate = null;
            // If either date is missing, the result is null.
            if (paymentDetails.NextPaymentDueDate.HasValue && paymentDetails.DatePaidTo.HasValue)
            {
                // For example, a due date of day 10 and a paid-to date of day 5 gives day 10.
                if (paymentDetails.NextPaymentDueDate > paymentDetails.DatePaidTo)
                {
                    nextPaymentDate = paymentDetails.NextPaymentDueDate.Value.Date;
                }
                else if (paymentDetails.NextPaymentDueDate < paymentDetails.DatePaidTo)
                {
                    // For example, with a due date of day 5, a paid-to date of day 20 and today as
                    // day 8, the due date has passed, so the result is day 20. This branch keeps
                    // any time part of the chosen value.
                    DateTime today = DateTime.Now.Date;
                    nextPaymentDate = today <= paymentDetails.NextPaymentDueDate ? paymentDetails.NextPaymentDueDate : paymentDetails.DatePaidTo;
                }
                else
                {
                    // Equal dates give the paid-to date with its time removed.
                    nextPaymentDate = paymentDetails.DatePaidTo.Value.Date;
                }
            }

            return nextPaymentDate;
        }
    }
}
