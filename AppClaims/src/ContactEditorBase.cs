/*
 * Provides a shared base for view models that edit one contact of a person, exposing save and
 * delete commands that wrap abstract subclass hooks. InitData seeds the person id, contact and
 * Availability2 position from a ContactSelection, and those values then decide whether editing and
 * deleting are allowed. Saving validates first and skips all work when nothing changed and the
 * contact is verified. Otherwise it runs the duplicate check, the pre-save check and OnSaveAsync
 * on a background task behind a wait dialog. Subclasses call ApplyContactResponseAsync to fold an
 * API response into Contact, and RunAfterSaveAsync or RunAfterDeleteAsync to finish a flow.
 */
namespace App.Claims {
	/// <summary>
	/// TSelf is the concrete subclass itself, handed on to ValidatableModel, and TContact is the
	/// contact type being edited.
	/// </summary>
	public abstract class ContactEditorBase<TSelf, TContact> : ValidatableModel<TSelf> where TContact : ContactBase where TSelf : ContactEditorBase<TSelf, TContact> {
		private readonly System.Lazy<IMainThreadDispatcher> mainThreadDispatcher;
		private long personId;
		private bool hasUnverifiedContact;
		private Availability2 contactPosition;
		private readonly System.Lazy<IExceptionLogger> exceptionLogger;
		private readonly CommunityToolkit.Mvvm.Input.RelayCommand<System.Action> deleteCommand;
		private readonly CommunityToolkit.Mvvm.Input.RelayCommand<System.Action> saveCommand;
		private readonly System.Lazy<Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IContactApi> contactApi;
		private readonly System.Lazy<IUserFeedbackService> dialogs;
		private readonly System.Lazy<IMembershipSession> contactSettings;
		/// <summary>
		/// Assigned only by InitData and ApplyContactResponseAsync, and null when the selection
		/// carries no contact.
		/// </summary>
		private TContact contact;
		
		public abstract bool IsDirty {get; }
		
		private System.Lazy<IExceptionLogger> ExceptionLogger { get { return this.exceptionLogger; } }
		
		protected ContactEditorBase(System.Lazy<Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IContactApi> contactApi, System.Lazy<IUserFeedbackService> dialogs, System.Lazy<IExceptionLogger> exceptionLogger, System.Lazy<IMembershipSession> contactSettings, System.Lazy<IMainThreadDispatcher> mainThreadDispatcher) {
			this.mainThreadDispatcher = mainThreadDispatcher;
			this.contactApi = contactApi;
			this.dialogs = dialogs;
			this.exceptionLogger = exceptionLogger;
			this.contactSettings = contactSettings;
			this.deleteCommand = new CommunityToolkit.Mvvm.Input.RelayCommand<System.Action>(this.ExecuteDelete);
			this.saveCommand = new CommunityToolkit.Mvvm.Input.RelayCommand<System.Action>(this.ExecuteSave);
		}
		
		public CommunityToolkit.Mvvm.Input.RelayCommand<System.Action> DeleteCommand { get { return this.deleteCommand; } }
		
		public CommunityToolkit.Mvvm.Input.RelayCommand<System.Action> SaveCommand { get { return this.saveCommand; } }
		
		protected abstract System.Threading.Tasks.Task OnAfterSaveAsync();
		
		protected abstract System.Threading.Tasks.Task OnAfterDeleteAsync();
		
		protected abstract System.Threading.Tasks.Task OnDeleteAsync(System.Action onDelete);
		
		protected abstract System.Threading.Tasks.Task OnSaveAsync(System.Action onSave);
		
		protected abstract System.Threading.Tasks.Task<System.Boolean> CheckDuplicateAsync();
		
		/// <summary>
		/// Editing is allowed for every position other than Unavailable.
		/// </summary>
		public bool IsEditable { get { return this.ContactPosition != Availability2.Unavailable; } }
		
		/// <summary>
		/// Deleting also needs an existing contact, so an entry with a null Contact cannot be
		/// deleted.
		/// </summary>
		public virtual bool CanDelete { get { return this.Contact != null && this.ContactPosition != Availability2.Unavailable; } }
		
		public Availability2 ContactPosition { get {
			return this.contactPosition;
		} private set {
			this.SetProperty(ref this.contactPosition, value, StringTable3.Get(20701));
		} }
		
		private bool HasUnverifiedContact { set {
			this.SetProperty(ref this.hasUnverifiedContact, value, StringTable3.Get(20669));
		} }
		
		protected long PersonId { get {
			return this.personId;
		} set {
			this.SetProperty(ref this.personId, value, StringTable3.Get(20642));
		} }
		
		protected System.Lazy<Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces.IContactApi> ContactApi { get { return this.contactApi; } }
		
		protected System.Lazy<IUserFeedbackService> Dialogs { get { return this.dialogs; } }
		
		protected System.Lazy<IMembershipSession> ContactSettings { get { return this.contactSettings; } }
		
		protected TContact Contact { get { return this.contact; } private set { this.contact = value; } }
		
		public virtual void InitData(ContactSelection<TContact> selection) {
			this.PersonId = selection.PersonId;
			this.Contact	= selection.Contact;
			this.ContactPosition = selection.ContactPosition;
			// The flag is true only for an existing contact that is not yet verified, and false
			// when Contact is null.
			this.HasUnverifiedContact = this.Contact != null && !this.Contact.IsVerified;
		}
		
		/// <summary>
		/// By default every save may proceed, and an override stops the save by returning false.
		/// </summary>
		protected virtual System.Threading.Tasks.Task<System.Boolean> DoPreSaveCheckAsync() {
			return System.Threading.Tasks.Task.FromResult(true);
		}
		
		/// <summary>
		/// Returns true only for a non-null response whose status is not Error. A null response is
		/// logged and shown as a generic error. An Error response shows its validation results
		/// joined one per line. Contact stays unchanged on either failure.
		/// </summary>
		protected async System.Threading.Tasks.Task<System.Boolean> ApplyContactResponseAsync(TContact contact, ContactResponse response) {
			bool success = false;
			
			if (response == null) {
				await this.ExceptionLogger.Value.LogHandledExceptionAsync(new System.Exception(StringTable3.Get(20484)));
				this.Dialogs.Value.ShowSnackBar(Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.GenericError, SnackBarStyle.Default);
			} else if (response.Status == Bravavel.Mobile.MyBravavel.Core.Networking.Models.Contact.ContactResponseStatus.Error) {
				this.Dialogs.Value.ShowSnackBar(System.String.Join(System.Environment.NewLine, response.ValidationResults), SnackBarStyle.Default);
			} else {
				// A null contact skips the id copy but still replaces Contact.
				if (contact != null) {
					contact.ContactId = response.ContactId;
				}

				this.Contact = contact;
				success = true;
			}
			
			return success;
		}
		
		protected async System.Threading.Tasks.Task RunAfterDeleteAsync(System.Action onCompleted, System.String pendingMessage = null) {
			// A non-blank pending message is formatted into ContactSavePending and shown, and then
			// neither OnAfterDeleteAsync nor the callback runs. For example, "   " counts as
			// blank, so the after-delete hook and the callback run.
			if (!System.String.IsNullOrWhiteSpace(pendingMessage)) {
				this.Dialogs.Value.ShowSnackBar(System.String.Format(Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.ContactSavePending, pendingMessage), SnackBarStyle.Default);
			} else {
				await this.OnAfterDeleteAsync();
				if (onCompleted != null) {
					onCompleted();
				}
			}
		}
		
		protected async System.Threading.Tasks.Task RunAfterSaveAsync(System.Action onCompleted, System.String pendingMessage = null) {
			// This uses the same split as RunAfterDeleteAsync, but calls OnAfterSaveAsync instead.
			if (!System.String.IsNullOrWhiteSpace(pendingMessage)) {
				this.Dialogs.Value.ShowSnackBar(System.String.Format(Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.ContactSavePending, pendingMessage), SnackBarStyle.Default);
			} else {
				await this.OnAfterSaveAsync();
				if (onCompleted != null) {
					onCompleted();
				}
			}
		}
		
		private void ExecuteSave(System.Action onSave) {
			// A failed validation returns here without running the callback.
			if (!this.Validate()) {
				return;
			}
			
			// An unchanged, verified contact needs no request, so the callback runs at once on the
			// calling thread.
			if (!this.IsDirty && this.Contact.IsVerified) {
				if (onSave != null) {
					onSave();
				}
			} else {
				// The checks and the save run on a thread-pool task, so ExecuteSave returns before
				// they finish, and running the callback is left to OnSaveAsync.
				System.Threading.Tasks.Task.Run(async ( )=> {
					// A duplicate found (true from the duplicate check) or a false pre-save check
					// stops the save here; neither path shows a message in this method.
					if (!await this.CheckDuplicateAsync()) {
						if (await this.DoPreSaveCheckAsync()) {
							var success = true;
							try {
								await this.Dialogs.Value.ShowWaitAsync();
								await this.OnSaveAsync(onSave);
							} catch (System.Exception) {
								success = false;
							} finally {
								await this.Dialogs.Value.DismissWaitAsync();
							}
							
							if (!success) {
								this.Dialogs.Value.ShowSnackBar(Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.GenericServerError, SnackBarStyle.Default);
							}
						}
					}
				});
			}
		}
		
		private void ExecuteDelete(System.Action onDelete) {
			// When CanDelete is false the command does nothing and the callback never runs.
			if (this.CanDelete) {
				// This uses the same wait dialog and error snackbar as the save path, and the
				// callback goes to OnDeleteAsync instead of being invoked here.
				System.Threading.Tasks.Task.Run(async ( )=> {
					var success = true;
					try {
						await this.Dialogs.Value.ShowWaitAsync();
						await this.OnDeleteAsync(onDelete);
					} catch (System.Exception) {
						success = false;
					} finally {
						await this.Dialogs.Value.DismissWaitAsync();
					}
					if (!success) {
						this.Dialogs.Value.ShowSnackBar(Bravavel.Mobile.MyBravavel.Core.Resources.AppResources.GenericServerError, SnackBarStyle.Default);
					}
				});
			}
		}
	}
}
