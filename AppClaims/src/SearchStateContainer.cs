/*
 * Wraps one NetworkState value that is given at construction and can only be changed from inside
 * the class.
 */
namespace App.Claims
{
    public sealed class SearchStateContainer
    {
        public SearchStateContainer(NetworkState state)
        {
            State = state;
        }

        public NetworkState State
        {
            get;
            private set;
        }
    }
}
