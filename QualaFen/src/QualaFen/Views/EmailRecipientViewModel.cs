/*
 * Wraps one e-mail recipient entry for editing, and every setter writes straight into the model.
 * The overridden RaisePropertyChanged saves the e-mail settings before notifying, so each accepted
 * edit is persisted. Setting Email also recomputes IsValid, and AlertNotifications adds or removes
 * the alert trigger string in the model's AlertTriggers list.
 */
using Ixvanix.App.ViewModels;
using Ixvanix.Common.Localization;
using Ixvanix.Common.Misc;
using GalaSoft.MvvmLight;
using Ixvanix.Models.Settings;
using Ixvanix.Models.Models.Services;

namespace QualaFen.Views
{
	public sealed class EmailRecipientViewModel : ViewModelBase
	{
		private readonly SettingsEmail _settingsEmail;
		private readonly EmailRecipientEntry _model;

		public EmailRecipientViewModel(SettingsEmail settingsEmail, EmailRecipientEntry emailModel)
		{
			_settingsEmail = settingsEmail;
			_model = emailModel;
		}

		public EmailRecipientEntry Model => _model;

		public string Email
		{
			get { return Model.Email; }
			set
			{
				if (value == Model.Email)
					return;

				Model.Email = value;
				// Passing null tells bindings that all properties changed. This raise saves, and
				// the IsValid assignment below may raise and save again.
				RaisePropertyChanged(null);
				IsValid = CheckIfEmailIsValid(value);
			}
		}

		public bool IsValid
		{
			get { return Model.IsValid; }
			set
			{
				if (value == Model.IsValid)
					return;

				Model.IsValid = value;
				RaisePropertyChanged(null);
			}
		}

		private const string AlertTrigger = "Notifications.AlertPriceReached";

		/// <summary>Whether alert e-mails go to this recipient: its AlertTriggers hold the alert notification.</summary>
		public bool IsEnabledEmailNotification() => Model.AlertTriggers?.Contains(AlertTrigger) == true;

		public bool AlertNotifications
		{
			get { return IsEnabledEmailNotification(); }
			set
			{
				if (value == IsEnabledEmailNotification())
					return;
				// The list may be null on an entry, so it is created only when a change is
				// actually being made.
				Model.AlertTriggers ??= new System.Collections.Generic.List<string>();
				if (value) Model.AlertTriggers.Add(AlertTrigger); else Model.AlertTriggers.Remove(AlertTrigger);
				RaisePropertyChanged(null);
			}
		}

		private static bool CheckIfEmailIsValid(string value)
		{
			// Null or empty gives false without parsing. Any other value counts as valid exactly
			// when the MailAddress constructor accepts it without throwing; for example, "abc"
			// makes it throw and yields false.
			if (string.IsNullOrEmpty(value))
				return false;

			bool result = true;
			try
			{
				new System.Net.Mail.MailAddress(value);
			}
			catch
			{
				result = false;
			}
			return result;
		}

	
		public override void RaisePropertyChanged(string property = null)
		{
			_settingsEmail.Save();
			base.RaisePropertyChanged(property);
		}
	}
}
