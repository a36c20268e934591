/*
 * Loads the help questions and answers for a membership card screen from a configuration string
 * that holds a JSON list. The base class starts a background card load that calls ChildInitAsync
 * once the membership session is ready. This override then fetches the configuration value, turns
 * it into HelpQuestion items and replaces the whole list through a property that reports the
 * change.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bravavel.Mobile.MyBravavel.Core.Services.Configuration;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;

namespace App.Claims
{
    /// <summary>
    /// Help view model.
    /// </summary>
    internal sealed class HelpViewModel : MembershipCardViewModelBase
    {
        private readonly Lazy<IConfigurationService> configurationService;
        private List<HelpQuestion> helpQuestionsAndAnswers;

        /// <summary>
        /// Initializes a new instance of the <see cref="HelpViewModel"/> class.
        /// </summary>
        /// <param name="lazyOshcHelper">Membership session</param>
        /// <param name="lazyNavigationService">Device service</param>
        /// <param name="lazyAnalyticsService">User feedback service</param>
        /// <param name="configurationService">Configuration Service</param>
        /// <param name="messenger">Default Messenger</param>
        public HelpViewModel(
            Lazy<IMembershipSession> lazyOshcHelper,
            Lazy<IDeviceService> lazyNavigationService,
            Lazy<IUserFeedbackService> lazyAnalyticsService,
            Lazy<IConfigurationService> configurationService,
            Lazy<IMessenger> messenger)
        : base(lazyOshcHelper, lazyNavigationService, lazyAnalyticsService, messenger)
        {
            this.configurationService = configurationService;
        }

        /// <summary>
        /// Gets or sets help questions and answers.
        /// </summary>
        public List<HelpQuestion> HelpQuestionsAndAnswers
        {
            get => this.helpQuestionsAndAnswers;
            // Only this class assigns the list, and it swaps in a new list rather than changing
            // the old one, so each load raises one change notification.
            private set => this.SetProperty(ref this.helpQuestionsAndAnswers, value, nameof(this.HelpQuestionsAndAnswers));
        }

        protected override async Task ChildInitAsync()
        {
            // This call sits outside the try, so its exceptions are not caught here and pass to
            // the base class's RefreshCardAsync, whose finally still runs.
            var questionAndAnswers = await this.configurationService.Value.GetStringAsync(ConfigurationKeys.OshcCardQuestionsAndAnswers);
            try
            {
                // A null or empty value leaves the current list as it is, which is null if nothing
                // has loaded yet.
                if (!string.IsNullOrEmpty(questionAndAnswers))
                {
                    // A value of "[]" gives an empty list, and the JSON literal null gives a null
                    // list.
                    var data = JsonConvert.DeserializeObject<List<HelpQuestion>>(questionAndAnswers);
                    // Malformed JSON throws a JsonException subtype before this assignment, so the
                    // previous list stays.
                    this.HelpQuestionsAndAnswers = data;
                }
            }
            catch (JsonException)
            {
            }
        }
    }
}
