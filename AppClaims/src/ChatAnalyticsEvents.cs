/*
 * Names chat analytics events as compile-time constant strings, so every caller uses the same
 * spelling. Each value is its member name in upper snake case; for example, AgentAssigned is
 * AGENT_ASSIGNED. The class is static and internal, so it has no instances and is visible only
 * inside its assembly.
 */
namespace App.Claims
{
    internal static class ChatAnalyticsEvents
    {
        public const string ExistingConversationOpened = "EXISTING_CONVERSATION_OPENED";
        public const string ConversationWindowOpened = "CONVERSATION_WINDOW_OPENED";
        public const string ConversationWindowClosed = "CONVERSATION_WINDOW_CLOSED";
        public const string NewConversationStarted = "NEW_CONVERSATION_STARTED";
        public const string ConversationBackPressed = "CONVERSATION_BACK_PRESSED";
        public const string ConversationDeleted = "CONVERSATION_DELETED";
        public const string ConversationClosed = "CONVERSATION_CLOSED";
        public const string ConversationExported = "CONVERSATION_EXPORTED";
        public const string NewConversationCreated = "NEW_CONVERSATION_CREATED";
        public const string SurveyBackPressed = "SURVEY_BACK_PRESSED";
        public const string AgentAssigned = "AGENT_ASSIGNED";
    }
}
