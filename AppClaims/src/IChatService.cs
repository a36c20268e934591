/*
 * Contract for a chat SDK: initialise it, optionally launch it with string parameters, check
 * feature state and visibility, close the window, count unread messages and log out.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Claims
{
    public interface IChatService
    {
        Task<bool> InitialiseChatSdkAsync();

        Task<bool> InitialiseAndLaunchChatAsync(IDictionary<string, string> parameters = null);

        Task<bool> IsFeatureOnAsync();

        bool CheckIfChatIsVisible();

        void Logout();

        void CloseChatWindow();

        void CheckUnreadMessagesCount();
    }
}
