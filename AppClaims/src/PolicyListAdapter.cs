/*
 * Feeds a RecyclerView where position 0 is a header and positions 1 to N map to
 * LinkedPolicies[position - 1]. Each policy row shows the product name and padded membership
 * number, and its card is checked when the item equals the view model's CurrentPolicy. Tapping a
 * row sets SelectedItem and runs SelectPolicyCommand; when the view model then reports a
 * CurrentPolicy change, the adapter re-binds only the previously selected row and the new one, on
 * the main thread. The context is held weakly, and the view model subscription made in the
 * constructor is removed in Dispose.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Bravavel.Mobile.MyBravavel.Droid;
using Google.Android.Material.Card;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    /// <summary>
    /// The adapter for a recycler view which displays a list of linked policies.
    /// </summary>
    public sealed class PolicyListAdapter : BindingRecyclerAdapter<MembershipRecord, RecyclerView.ViewHolder>
    {
        /// <summary>
        /// Held weakly so the adapter does not keep the context alive; once it is collected,
        /// OnCreateViewHolder returns null.
        /// </summary>
        private readonly WeakReference<Context> wrContext;
        private readonly PolicyViewModel linkedPoliciesViewModel;
        private readonly Lazy<string> membershipNumberFormat;
        /// <summary>
        /// Adapter position, including the header offset, of the last row bound as selected;
        /// RefreshItems redraws it so it can lose its check.
        /// </summary>
        private int? selectedIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="PolicyListAdapter"/> class.
        /// </summary>
        /// <param name="context">The context to use in UI.</param>
        /// <param name="itemsSource">The linked policies to display.</param>
        public PolicyListAdapter(Context context, PolicyViewModel itemsSource)
        {
            this.membershipNumberFormat = new Lazy<string>(context.GetString(Resource.String.joint_policies_policy_number_label));
            this.wrContext = new WeakReference<Context>(context);
            this.linkedPoliciesViewModel = itemsSource;
            this.linkedPoliciesViewModel.PropertyChanged += this.LinkedPoliciesViewModelOnPropertyChanged;
            // DataSource is the LinkedPolicies collection itself, which OnItemSelected indexes
            // with the same header offset.
            this.DataSource = this.linkedPoliciesViewModel.LinkedPolicies;
            this.ViewHolderFactory = this.OnCreateViewHolder;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PolicyListAdapter"/> class.
        /// </summary>
        /// <param name="javaReference">The handle referring to the Java object.</param>
        /// <param name="transfer">The JNI registration mode.</param>
        public PolicyListAdapter(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <inheritdoc/>
        public override int ItemCount
        {
            get
            {
                // One extra item for the header: three policies give an ItemCount of 4.
                return this.linkedPoliciesViewModel.LinkedPolicies.Count + 1;
            }
        }

        /// <inheritdoc/>
        public override int GetItemViewType(int position)
        {
            // Type 0 builds a header in OnCreateViewHolder, and every other position builds a
            // policy row.
            var viewType = position == 0 ? 0 : 1;
            return viewType;
        }

        /// <inheritdoc/>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if (holder is HeaderViewHolder)
            {
                return;
            }

            // Position 1 maps to index 0; ElementAtOrDefault yields null for an index out of
            // range, so such a row is left unbound.
            var itemPosition = position - 1;
            var item = this.linkedPoliciesViewModel.LinkedPolicies.ElementAtOrDefault(itemPosition);
            if (item == null)
            {
                return;
            }

            if (holder is ChoiceViewHolder linkedPolicyViewHolder)
            {
                var isSelected = this.linkedPoliciesViewModel.CurrentPolicy == item;
                if (isSelected)
                {
                    // Stored as the adapter position, not the list index, so NotifyItemChanged can
                    // use it directly.
                    this.selectedIndex = position;
                }

                this.BindLinkedPolicy(linkedPolicyViewHolder, item, isSelected);
            }
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // Removes the handler added in the constructor, so the view model no longer references
            // this adapter.
            this.linkedPoliciesViewModel.PropertyChanged -= this.LinkedPoliciesViewModelOnPropertyChanged;
            base.Dispose(disposing);
        }

        /// <inheritdoc/>
        protected override void OnViewHolderDisposing(RecyclerView.ViewHolder holder)
        {
            if (holder is ChoiceViewHolder linkedPolicyViewHolder)
            {
                // Clearing the tap callback drops the holder's reference to this adapter.
                linkedPolicyViewHolder.Action = null;
            }

            base.OnViewHolderDisposing(holder);
        }

        private RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (!this.wrContext.TryGetTarget(out var context))
            {
                return null;
            }

            if (viewType == 0)
            {
                // The header is built in code from the context rather than from a layout.
                return HeaderViewHolder.CreateHeader(context);
            }

            var inflater = LayoutInflater.From(context);
            var itemView = inflater?.Inflate(Resource.Layout.item_linked_policy, parent, false);
            // Action receives the adapter position, which OnItemSelected converts back to a list
            // index.
            return new ChoiceViewHolder(itemView)
            {
                Action = this.OnItemSelected,
            };
        }

        private void BindLinkedPolicy(ChoiceViewHolder linkedPolicyViewHolder, MembershipRecord item, bool isSelected)
        {
            var policyNameTextView = linkedPolicyViewHolder.TryFindViewById<TextView>(Resource.Id.linkedPolicyItemPolicyNameTextView);
            var memberShipNumberTextView = linkedPolicyViewHolder.TryFindViewById<TextView>(Resource.Id.linkedPolicyItemMembershipNumberTextView);

            if (policyNameTextView == null || memberShipNumberTextView == null)
            {
                // A row without both text views is left as it is, including its checked state.
                return;
            }

            policyNameTextView.Text = item.ProductName?.Replace("\n", Environment.NewLine);
            // D10 pads the number to ten digits, so 12345 shows as 0000012345; a missing number
            // passes null to the format.
            memberShipNumberTextView.Text = string.Format(this.membershipNumberFormat.Value, item.MembershipNumber.HasValue ? item.MembershipNumber.Value.ToString("D10") : null);

            if (linkedPolicyViewHolder.ItemView is MaterialCardView materialCardView)
            {
                // The checked state is only changed by binding, so a row must be re-bound to lose
                // it; RefreshItems does that.
                materialCardView.Checked = isSelected;
            }
        }

        private void OnItemSelected(int position, View view)
        {
            // The header offset is removed, so position 1 selects the first policy.
            var item = this.DataSource.ElementAtOrDefault(position - 1);
            this.SelectedItem = item;
            this.linkedPoliciesViewModel.SelectPolicyCommand.Execute(item);
        }

        private void LinkedPoliciesViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(this.linkedPoliciesViewModel.CurrentPolicy))
            {
                // The notifications are posted to the main thread, since PropertyChanged may be
                // raised on another thread.
                MainThread.BeginInvokeOnMainThread(this.RefreshItems);
            }
        }

        private void RefreshItems()
        {
            if (this.selectedIndex.HasValue)
            {
                // The old row is re-bound first, so it draws unchecked against the new
                // CurrentPolicy.
                this.NotifyItemChanged(this.selectedIndex.Value);
            }

            // IndexOf gives -1 when the policy is absent, and that case is skipped; a policy at
            // index 2 is refreshed at adapter position 3.
            var newIndex = this.linkedPoliciesViewModel.CurrentPolicy != null ? this.linkedPoliciesViewModel.LinkedPolicies.IndexOf(this.linkedPoliciesViewModel.CurrentPolicy) : (int?)null;
            if (newIndex.HasValue && newIndex.Value >= 0)
            {
                this.NotifyItemChanged(newIndex.Value + 1);
            }
        }
    }
}
