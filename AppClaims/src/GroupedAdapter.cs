/*
 * Presents sections, each an optional header followed by its rows, as one flat RecyclerView list,
 * and keeps that list in step with observable collections. Every flat position is found by walking
 * Sections in order and adding one slot for each header plus each section's row count. The
 * Sections setter and both change handlers subscribe to the outer collection and to every
 * section's Rows, and keep a cached item count. They raise RecyclerView notifications on the main
 * thread, so the count and each notification change together. Subclasses supply the header and row
 * holders and bind them; clicks on rows update SelectedItem and call RowClicked.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using AndroidX.RecyclerView.Widget;
using Android.Runtime;
using Android.Views;
using Microsoft.Maui.ApplicationModel;

namespace App.Claims
{
    /// <summary>
    /// Abstract RecyclerView adapter that groups rows into sections.
    /// </summary>
    /// <typeparam name="TSection">Section/Category type for group.</typeparam>
    /// <typeparam name="TItem">Data type for row type.</typeparam>
    public abstract class GroupedAdapter<TSection, TItem> : RecyclerView.Adapter where TSection : class, ISectionedList<TItem> where TItem : class
    {
        /// <summary>
        /// The outer collection; the setter keeps a Rows subscription on each section it holds.
        /// </summary>
        private ObservableCollection<TSection> _sections;
        /// <summary>
        /// Cached flat length (headers plus rows), returned by ItemCount; every change path must
        /// adjust it before notifying, or RecyclerView will see a count that disagrees with the
        /// notification.
        /// </summary>
        private int _itemCount = 0;
        private TItem _selectedItem;

        public event EventHandler SelectionChanged;

        protected GroupedAdapter()
        {
        }

        /// <summary>
        /// Used by the .NET for Android runtime when it wraps an existing Java peer.
        /// </summary>
        protected GroupedAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Gets or sets the collection that contains all the section groups.
        /// </summary>
        public ObservableCollection<TSection> Sections
        {
            get => _sections;

            set
            {
                // Assigning the same collection again keeps the existing subscriptions and skips a
                // full refresh.
                if (object.Equals(_sections, value))
                {
                    return;
                }

                // Unhook the old collection and its sections first, so later changes to them no
                // longer move this adapter's count.
                if (_sections is not null)
                {
                    _sections.CollectionChanged -= ApplyCollectionChange;
                    foreach (var section in _sections)
                    {
                        section.Rows.CollectionChanged -= ApplySectionCollectionChange;
                    }
                }

                _sections = value;

                if (_sections is not null)
                {
                    foreach (var section in _sections)
                    {
                        section.Rows.CollectionChanged += ApplySectionCollectionChange;
                    }

                    _sections.CollectionChanged += ApplyCollectionChange;

                    // Recount from scratch because the new collection may already hold sections
                    // and rows.
                    _itemCount = CountItems();
                }
                else
                {
                    _itemCount = 0;
                }

                // The refresh is posted to the main thread and not awaited, so the setter may
                // return before RecyclerView has been told.
                MainThread.InvokeOnMainThreadAsync(NotifyDataSetChanged);
            }
        }
        /// <summary>
        /// Gets or sets an action to execute when a row is selected.
        /// </summary>
        public Action<TSection, TItem> RowClicked { get; set; }
        /// <summary>
        /// Gets the item selected.
        /// </summary>
        public TItem SelectedItem
        {
            get => _selectedItem;

            protected set
            {
                // Uses Equals, so setting an equal item raises no SelectionChanged.
                if (object.Equals(_selectedItem, value))
                {
                    return;
                }

                _selectedItem = value;
                OnSelectionChaged();
            }
        }

        /// <summary>
        /// Returns the cached value, not a fresh count.
        /// </summary>
        public override int ItemCount => _itemCount;

        public override int GetItemViewType(int position)
        {
            // -999 marks a header slot and -997 a row slot; OnCreateViewHolder relies on these
            // same two values.
            if (GetRowForPosition(position) == -999)
                return -999;
            else
                return -997;
        }

        public sealed override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            RecyclerView.ViewHolder t;
            // Only row holders get the click hook; header holders are created with no click
            // wiring.
            if (viewType == -997)
            {
                t = CreateRowViewHolder(parent, viewType);
                if (t is ChoiceViewHolder mt)
                    mt.ItemClicked = (position, v) => RowSelected(position, v);
            }
            else
                t = CreateSectionViewHolder(parent, viewType);

            return t;
        }

        public sealed override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var section = GetSectionForPosition(position);
            int offset;
            // The same lookup gives both the kind of slot and, for rows, the index inside
            // section.Rows.
            if ((offset = GetRowForPosition(position)) == -999)
                BindSectionViewHolder(holder as ChoiceViewHolder, section, position);
            else
                BindRowViewHolder(holder as ChoiceViewHolder, section, section.Rows[offset], offset, position);
        }

        /// <summary>
        /// Creates the view holder for a Section view.
        /// </summary>
        /// <returns>The <see cref="ChoiceViewHolder"/>.</returns>
        /// <param name="parent">Parent view group.</param>
        /// <param name="viewType">View type.</param>
        protected abstract ChoiceViewHolder CreateSectionViewHolder(ViewGroup parent, int viewType);

        /// <summary>
        /// Creates the view holder for a row.
        /// </summary>
        /// <returns>The <see cref="ChoiceViewHolder"/>.</returns>
        /// <param name="parent">Parent view group.</param>
        /// <param name="viewType">View type.</param>
        protected abstract ChoiceViewHolder CreateRowViewHolder(ViewGroup parent, int viewType);

        /// <summary>
        /// Binds the section view holder component with its data.
        /// </summary>
        /// <param name="holder">Section view holder.</param>
        /// <param name="section">Section object with its data.</param>
        /// <param name="position">Position for this section in the list.</param>
        protected abstract void BindSectionViewHolder(ChoiceViewHolder holder, TSection section, int position);

        /// <summary>
        /// Binds the row view holder component with its data.
        /// </summary>
        /// <param name="holder">Row view holder.</param>
        /// <param name="section">Section parent in this row section.</param>
        /// <param name="row">Row data.</param>
        /// <param name="rowDataOffset">The row position in the section.</param>
        /// <param name="position">Position for this row in the list.</param>
        protected abstract void BindRowViewHolder(ChoiceViewHolder holder, TSection section, TItem row, int rowDataOffset, int position);

        protected TSection GetSectionForPosition(int position)
        {
            var t = 0;

            foreach (var section in Sections)
            {
                // A section takes one slot for its header, if it has one, plus one for each row.
                var count = section.Rows.Count + (section.HasHeader ? 1 : 0);

                if (position < t + count && position >= t)
                    return section;

                t += count;
            }
            // Reached when position is at or past the total of all sections.
            throw new Java.Lang.IndexOutOfBoundsException("Position not bound to data.");
        }

        protected int GetSectionPosition(TSection section)
        {
            // If the section is not in Sections, IndexOf gives -1 and Take(-1) yields nothing, so
            // the result is 0.
            return GetPositionOfSectionAt(Sections.IndexOf(section));
        }

        private int GetPositionOfSectionAt(int index)
        {
            // Flat index of the first slot of the section at index: the headers plus rows of all
            // earlier sections. With A (header, 2 rows) before B, B starts at 1 + 2 = 3.
            return Sections.Take(index)
                .Count((previous) => previous.HasHeader) + Sections.Take(index)
                .Sum((previous) => previous.Rows.Count);
        }

        private int CountItems()
        {
            // Full recount, used when the cached count can't be adjusted by a delta.
            return _sections.Sum((section) => section.Rows.Count) + _sections.Count((section) => section.HasHeader);
        }

        /// <summary>
        /// Returns -999 for a header slot, otherwise the row index inside its section. With A
        /// (header, 2 rows) then B (no header, 3 rows), position 4 skips A's 3 slots, so start is 3
        /// and the row is 4 - 3 - 0 = 1.
        /// </summary>
        protected int GetRowForPosition(int position)
        {
            var start = 0;
            int row;
            int t = -999;

            foreach (var section in Sections)
            {
                var count = section.Rows.Count + (section.HasHeader ? 1 : 0);

                if (position < start || position >= start + count)
                {
                    start = start + count;
                    continue;
                }

                // A row of -1 means the position is the header slot itself.
                row = position - start - (section.HasHeader ? 1 : 0);

                if (row == -1)
                {
                    return -999;
                }

                t = row;
                break;
            }

            // t is still -999 only when no section covered the position, since a found row is
            // always 0 or more.
            if (t < -997)
                throw new Java.Lang.IndexOutOfBoundsException("Position not bound to data.");

            return t;
        }

        protected override void Dispose(bool disposing)
        {
            // Managed cleanup runs only when disposing; on the finalizer path nothing else is
            // touched.
            base.Dispose(disposing);

            if (!disposing)
                return;

            MainThread.InvokeOnMainThreadAsync(() =>
            {
                // Going through the setter unhooks every collection handler, so later changes no
                // longer reach this adapter.
                Sections = null;
            });
        }

        private TSection GetSectionByCollection(ObservableCollection<TItem> rows)
        {
            if (rows is null)
                return default;

            // Matches by reference to the Rows collection that raised the event.
            return Sections.FirstOrDefault((section) => section.Rows == rows);
        }

        /// <summary>
        /// Receives the flat position of a clicked row holder and resolves it to a section and row.
        /// </summary>
        private void RowSelected(int position, View view)
        {
            var section = GetSectionForPosition(position);
            var row = GetRowForPosition(position);

            if (RowClicked is not null)
            {
                // RowClicked runs before SelectedItem changes, so its handler still sees the
                // previous selection.
                RowClicked(section, section.Rows[row]);
            }

            if (_sections is not null)
            {
                SelectedItem = section.Rows[row];
            }
        }

        private void OnSelectionChaged()
            => SelectionChanged?.Invoke(this, EventArgs.Empty);

        // This event can occur on a Worker thread.
        private async void ApplyCollectionChange(object sender, NotifyCollectionChangedEventArgs args)
        {
            // The handler may run on a worker thread, so the count changes and notifications are
            // marshalled to the main thread, where RecyclerView expects them.
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                switch (args.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (var item in args.NewItems)
                        {
                            if (item is not TSection added)
                                continue;

                            // A new section's rows must be watched too, or later row edits would
                            // leave the count stale.
                            added.Rows.CollectionChanged += ApplySectionCollectionChange;
                            var count = added.Rows.Count + (added.HasHeader ? 1 : 0);
                            // The section is already in Sections when this runs, so its current
                            // flat start is the insertion point.
                            var offset = GetSectionPosition(added);
                            _itemCount += count;
                            NotifyItemRangeInserted(offset, count);
                        }

                        break;
                    case NotifyCollectionChangedAction.Remove:
                        foreach (var item in args.OldItems)
                        {
                            if (item is not TSection removed)
                                continue;

                            removed.Rows.CollectionChanged -= ApplySectionCollectionChange;
                            // The removed section's slots are its rows plus its header, if it has
                            // one.
                            var count = removed.Rows.Count + (removed.HasHeader ? 1 : 0);
                            // The flat position is taken from the index the section had in Sections,
                            // counting the headers and rows of the sections that were before it.
                            var offset = GetPositionOfSectionAt(args.OldStartingIndex);
                            _itemCount -= count;
                            NotifyItemRangeRemoved(offset, count);
                        }

                        break;
                    case NotifyCollectionChangedAction.Reset:

                        // This walks the sections present after the reset, then clears the count
                        // and refreshes the whole list.
                        foreach (var section in _sections)
                        {
                            section.Rows.CollectionChanged -= ApplySectionCollectionChange;
                        }

                        _itemCount = 0;
                        NotifyDataSetChanged();
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        foreach (var item in args.OldItems)
                        {
                            if (item is TSection oldSection)
                                oldSection.Rows.CollectionChanged -= ApplySectionCollectionChange;
                        }

                        foreach (var item in args.NewItems)
                        {
                            if (item is TSection newSection)
                                newSection.Rows.CollectionChanged += ApplySectionCollectionChange;
                        }

                        // A replace can change sizes in ways a single range can't describe, so the
                        // count is rebuilt and the whole list refreshed.
                        _itemCount = CountItems();
                        NotifyDataSetChanged();
                        break;
                    default:
                        // Move and any other action fall back to a full refresh without touching
                        // the count.
                        NotifyDataSetChanged();
                        break;
                }
            });
        }

        // This event can occur on a Worker thread.
        private async void ApplySectionCollectionChange(object sender, NotifyCollectionChangedEventArgs args)
        {
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                var section = GetSectionByCollection(sender as ObservableCollection<TItem>);

                // Changes from a Rows collection that no current section owns are ignored.
                if (section is null)
                    return;

                // Row indexes in the event are relative to the section, so they are shifted by the
                // section's flat start and its header.
                var offset = GetSectionPosition(section);

                switch (args.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        _itemCount += args.NewItems.Count;
                        // With the section starting at flat 3 and having a header, adding at row
                        // index 2 inserts at 3 + 2 + 1 = 6.
                        NotifyItemRangeInserted(offset + args.NewStartingIndex + (section.HasHeader ? 1 : 0), args.NewItems.Count);
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        // A missing OldItems is counted as zero removed rows.
                        _itemCount -= args.OldItems?.Count ?? 0;
                        NotifyItemRangeRemoved(offset + args.OldStartingIndex + (section.HasHeader ? 1 : 0), args.OldItems?.Count ?? 0);
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        _itemCount = CountItems();
                        NotifyDataSetChanged();
                        break;
                    default:
                        NotifyDataSetChanged();
                        break;
                }
            });
        }
    }
}
