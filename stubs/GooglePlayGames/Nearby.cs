// Stand-in for Google Play Games Nearby Connections (GooglePlayGames.BasicApi.Nearby): only the
// discovery listener type the game implements; no endpoint is ever discovered here.
namespace GooglePlayGames.BasicApi.Nearby
{
    public interface IDiscoveryListener
    {
        void OnEndpointFound(EndpointDetails discoveredEndpoint);
        void OnEndpointLost(string lostEndpointId);
    }

    public struct EndpointDetails
    {
    }
}
