using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using CommonMark;

namespace App.Claims
{
	internal sealed partial class MembershipService2 : global::System.IDisposable
	{
		private enum AnalyticsCoverSubCategory
		{
			Domestic,
			Oshc,
			Ovc
		}

		private enum RelationCategory
		{
			Contributor,
			NonContributor,
			Dependent
		}

		private enum SyncPhase
		{
			Pending,
			Active,
			Completed
		}

		public async Task RemoveIdentifiersAsync(Policy2[] identifiers)
		{
			// A null array is a no-op, and an empty array also removes nothing.
			if (identifiers == null)
			{
				return;
			}

			foreach (Policy2 identifier in identifiers)
			{
				// The cast throws InvalidCastException for a Policy2 that does not implement
				// IMembershipIdentifier.
				IMembershipIdentifier key = identifier;
				await policyApi.Value.RemoveAsync(key, new string[]
				{
					ResourceStrings.GetString(36820),
					ResourceStrings.GetString(34826),
					ResourceStrings.GetString(34844),
					ResourceStrings.GetString(34932),
					ResourceStrings.GetString(34971)
				});
				// The cached entries for this identifier are cleared only after storage removal
				// succeeds; if RemoveAsync throws, this identifier and those after it keep their
				// cached entries.
				membershipCache.TryRemove(key, out _);
				authorityEntries.TryRemove(key, out _);
				counts.TryRemove(key, out _);
				complexProductCache.TryRemove(key, out _);
				claimMembersCache.TryRemove(key, out _);
			}
		}

		public async Task InitialiseAsync(Membership2 record)
		{
			if (record == null)
			{
				return;
			}

			try
			{
				await loadLock.WaitAsync();
				// Set before SetAsync because it is passed there as the identifier the record is
				// stored under; the in-memory cache is updated before storage and sync run.
				membershipIdentifier = record;
				CacheExtensions.AddOrUpdate<IMembershipIdentifier, Membership2>(membershipCache, record, record);
				await policyApi.Value.SetAsync<Membership2>(ResourceStrings.GetString(35021), record, membershipIdentifier);
				// Runs while the lock is still held, so no other load can interleave with the sync
				// of this record.
				await SyncMembershipAsync(true);
			}
			catch (global::System.OperationCanceledException)
			{
			}
			finally
			{
				loadLock.Release();
				// Sent from finally, so listeners hear of the change even when the save or sync is
				// cancelled or throws, and only after the lock has been released.
				messenger.Value.Send(new RefreshRequestedMessage(this, true, record));
			}
		}
	}

#if OTHER_VERSION_REPEAT // SyncGate and MarkdownRenderer are repeats of SyncGate.cs (Semaphore/CancellationSource: its Gate/StopSignal) and MarkdownRenderer.cs; each is built once there
	internal sealed class SyncGate
	{
		private readonly global::System.Threading.SemaphoreSlim semaphore;
		private readonly global::System.Threading.CancellationTokenSource cancellationSource;

		/// <summary>
		/// Initializes a new instance of the <see cref="SyncGate" /> class.
		/// </summary>
		public SyncGate()
		{
			// An initial count of 1 lets only one caller hold the gate at a time.
			semaphore = new global::System.Threading.SemaphoreSlim(1);
			// One source per gate; callers share its token to cancel work guarded by this gate.
			cancellationSource = new global::System.Threading.CancellationTokenSource();
		}

		/// <summary>
		/// Gets the semaphore slim.
		/// </summary>
		/// <value>The semaphore slim.</value>
		public global::System.Threading.SemaphoreSlim Semaphore => semaphore;

		/// <summary>
		/// Gets the cancellation token source.
		/// </summary>
		/// <value>The cancellation token source.</value>
		public global::System.Threading.CancellationTokenSource CancellationSource => cancellationSource;
	}

	/// <inheritdoc/>
	internal sealed class MarkdownRenderer : IHelpContentRenderer
	{
		private const string StylesheetLink = "<link rel=\"stylesheet\" type=\"text/css\" href=\"Markdown.css\" />";

		/// <summary>
		/// Returns the html from the given markdown (uses CommonMark)
		/// </summary>
		/// <param name="markdown">The markdown to convert.</param>
		/// <param name="tokenReplacements">Dictionary of tokens to be replaced</param>
		/// <returns>The generated html string.</returns>
		public string GetRawHtml(string markdown, global::System.Collections.Generic.IDictionary<string, string> tokenReplacements = null)
		{
			// Tokens are replaced before conversion, so replacement values are parsed as markdown
			// too.
			return CommonMarkConverter.Convert(ReplaceTokens(markdown, tokenReplacements));
		}

		/// <summary>
		/// Returns the styled html.
		/// </summary>
		/// <param name="markdown">The markdown to convert.</param>
		/// <param name="tokenReplacements">Dictionary of tokens to be replaced</param>
		/// <returns>The generated html string.</returns>
		public string GetStyledHtml(string markdown, global::System.Collections.Generic.IDictionary<string, string> tokenReplacements = null)
		{
			// The extra resource text is appended after the converted HTML, not placed before it.
			return GetRawHtml(markdown, tokenReplacements) + ResourceStrings.GetString(35138);
		}

		private string ReplaceTokens(string markdown, global::System.Collections.Generic.IDictionary<string, string> tokenReplacements)
		{
			// With no replacements the markdown is returned unchanged. With replacements, a null
			// markdown throws on Replace.
			if (tokenReplacements == null)
			{
				return markdown;
			}
			foreach (global::System.Collections.Generic.KeyValuePair<string, string> replacement in tokenReplacements)
			{
				// Each key is wrapped in the same prefix and suffix to form the token. Replace is
				// ordinal and replaces every occurrence. Pairs are applied in enumeration order,
				// so a value that itself contains a later token is replaced again.
				string token = ResourceStrings.GetString(35196) + replacement.Key + ResourceStrings.GetString(35202);
				markdown = markdown.Replace(token, replacement.Value);
			}
			return markdown;
		}
	}

#endif
	/// <summary>
	/// End To End Journey Model.
	/// </summary>
	public sealed class ClaimsSummary
	{
		private int pendingClaimsCount;
		private global::System.Nullable<global::System.DateTime> lastEstimateDate;
		private global::System.Nullable<global::System.DateTime> lastUpdatedDate;
		private global::System.Nullable<long> lastExtraClaimId;
		private global::System.Nullable<decimal> lastExtraClaimValue;
		private global::System.Nullable<global::System.DateTime> lastExtraClaimSubmittedDate;

		/// <summary>
		/// Initializes a new instance of the <see cref="ClaimsSummary"/> class.
		/// </summary>
		public ClaimsSummary()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ClaimsSummary"/> class.
		/// </summary>
		/// <param name="claims">Claim for the member.</param>
		public ClaimsSummary(ClaimSummary claims)
		{
			// A missing pending count from the snapshot is treated as zero claims.
			PendingClaimsCount = claims.PendingClaimsCount ?? 0;
			LastEstimateDate = claims.LastEstimateDate;
			LastExtraClaimId = claims.LastExtraClaimId;
			LastExtraClaimValue = claims.LastExtraClaimValue;
			LastExtraClaimSubmittedDate = claims.LastExtraClaimSubmittedDate;
			// Stamped with the time this summary was built, in UTC, not with any time taken from
			// the snapshot.
			LastUpdatedDate = new global::System.Nullable<global::System.DateTime>(global::System.DateTime.UtcNow);
		}

		/// <summary>
		/// Gets or sets a value indicating whether there are pending claims for a given policy or not.
		/// </summary>
		/// <value>Total Pending Claims.</value>
		public int PendingClaimsCount
		{
			get
			{
				return pendingClaimsCount;
			}
			set
			{
				pendingClaimsCount = value;
			}
		}

		/// <summary>
		/// Gets or sets the last estimate date for a given policy.
		/// </summary>
		/// <value>The last estimate date.</value>
		public global::System.Nullable<global::System.DateTime> LastEstimateDate
		{
			get
			{
				return lastEstimateDate;
			}
			set
			{
				lastEstimateDate = value;
			}
		}

		/// <summary>
		/// Gets or sets the date the summary was last updated.
		/// </summary>
		/// <value>The last updated date.</value>
		public global::System.Nullable<global::System.DateTime> LastUpdatedDate
		{
			get
			{
				return lastUpdatedDate;
			}
			set
			{
				lastUpdatedDate = value;
			}
		}

		/// <summary>
		/// Gets or sets the last extra claim id for a given policy.
		/// </summary>
		/// <value>The last extra claim id.</value>
		public global::System.Nullable<long> LastExtraClaimId
		{
			get
			{
				return lastExtraClaimId;
			}
			set
			{
				lastExtraClaimId = value;
			}
		}

		/// <summary>
		/// Gets or sets the last extra claim value for a given policy.
		/// </summary>
		/// <value>The last extra claim value.</value>
		public global::System.Nullable<decimal> LastExtraClaimValue
		{
			get
			{
				return lastExtraClaimValue;
			}
			set
			{
				lastExtraClaimValue = value;
			}
		}

		/// <summary>
		/// Gets or sets the last extra claim submitted date for a given policy.
		/// </summary>
		/// <value>The last extra claim submitted date.</value>
		public global::System.Nullable<global::System.DateTime> LastExtraClaimSubmittedDate
		{
			get
			{
				return lastExtraClaimSubmittedDate;
			}
			set
			{
				lastExtraClaimSubmittedDate = value;
			}
		}
	}
}
