using UnityEngine;
using Xunit;

public class EventDispatcherTests
{
    class Listener : MonoBehaviour
    {
        public GameEvent Received;
        void OnPing(GameEvent e) { Received = e; }
    }

    [Fact]
    public void DispatchedEventReachesListenerThroughSendMessage()
    {
        EngineHost.Reset();
        var hub = new GameObject("Hub").AddComponent<EventDispatcher>();
        var listener = new GameObject("Listener").AddComponent<Listener>();
        hub.AddEventListener("Ping", listener.gameObject, "OnPing");
        EngineHost.Frame();

        Assert.True(hub.DispatchEvent(new GameEvent("Ping")));
        Assert.Equal("Ping", listener.Received.EventType);
        Assert.Same(hub.gameObject, listener.Received.Target);
    }

    [Fact]
    public void RegisteredRemovalWaitsForTheNextFrame()
    {
        EngineHost.Reset();
        var hub = new GameObject("Hub").AddComponent<EventDispatcher>();
        var listener = new GameObject("Listener").AddComponent<Listener>();
        hub.AddEventListener("Ping", listener.gameObject, "OnPing");
        hub.RegisterRemoveEventListener("Ping", listener.gameObject, "OnPing");
        Assert.True(hub.HasEventListener("Ping", listener.gameObject, "OnPing"));
        EngineHost.Frame();
        EngineHost.Frame();
        Assert.False(hub.HasEventListener("Ping", listener.gameObject, "OnPing"));
    }
}
