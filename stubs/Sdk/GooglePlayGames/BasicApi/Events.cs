// Stand-in for Google Play Games' GooglePlayGames.BasicApi.Events.IEventsClient.
namespace GooglePlayGames.BasicApi.Events
{
    public interface IEventsClient
    {
        void IncrementEvent(string eventId, uint stepsToIncrement);
    }
}
