/*
 * Names whether an event is hidden or revealed, numbered 1 and 2.
 */
namespace GooglePlayGames.BasicApi.Events
{
		public enum EventVisibility
    {
        Hidden = 1,
        Revealed = 2
    }
}
