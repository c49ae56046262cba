/*
 * Tests EventDispatcher with a listener component whose OnPing records the event and counts calls.
 * OnPing can also remove another listener in the middle of a dispatch. Each test resets the
 * engine, builds fresh objects and advances a frame after registering.
 */
using UnityEngine;
using Xunit;

public class EventDispatcherTests
{
    class Listener : MonoBehaviour
    {
        public GameEvent Received;
        public int Count;
        public EventDispatcher Hub;
        public GameObject Drop;
        /// <summary>
        /// Hub and Drop are null unless set, so by default OnPing only records the call.
        /// </summary>
        void OnPing(GameEvent e) { Received = e; Count++; if (Drop != null) Hub.RemoveEventListener("Ping", Drop, "OnPing"); }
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
        // The dispatcher sets the event's target to its own GameObject.
        Assert.Same(hub.gameObject, listener.Received.Target);
    }

    // The first handler (highest priority) takes off the last one: each left runs once.
    [Fact]
    public void AListenerRemovedDuringADispatchLeavesTheOthersCalledOnce()
    {
        EngineHost.Reset();
        var hub = new GameObject("Hub").AddComponent<EventDispatcher>();
        var first = new GameObject("First").AddComponent<Listener>();
        var second = new GameObject("Second").AddComponent<Listener>();
        var last = new GameObject("Last").AddComponent<Listener>();
        hub.AddEventListener("Ping", first.gameObject, "OnPing", 2);
        hub.AddEventListener("Ping", second.gameObject, "OnPing", 1);
        // Priorities 2, 1 and 0 run first, second and last. First's handler removes last before
        // its turn, so last is never called and none runs twice.
        hub.AddEventListener("Ping", last.gameObject, "OnPing", 0);
        first.Hub = hub;
        first.Drop = last.gameObject;
        EngineHost.Frame();

        hub.DispatchEvent(new GameEvent("Ping"));
        Assert.Equal(1, first.Count);
        Assert.Equal(1, second.Count);
        Assert.Equal(0, last.Count);
    }

    [Fact]
    public void RegisteredRemovalWaitsForTheNextFrame()
    {
        EngineHost.Reset();
        var hub = new GameObject("Hub").AddComponent<EventDispatcher>();
        var listener = new GameObject("Listener").AddComponent<Listener>();
        hub.AddEventListener("Ping", listener.gameObject, "OnPing");
        hub.RegisterRemoveEventListener("Ping", listener.gameObject, "OnPing");
        // Registering the removal keeps the listener in place for now; after two frames it is
        // gone.
        Assert.True(hub.HasEventListener("Ping", listener.gameObject, "OnPing"));
        EngineHost.Frame();
        EngineHost.Frame();
        Assert.False(hub.HasEventListener("Ping", listener.gameObject, "OnPing"));
    }
}
