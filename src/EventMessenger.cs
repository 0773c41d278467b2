/*
 * Routes event messages to callbacks by message type. Subscribe<T> and Unsubscribe<T> add or
 * remove delegates in one static table keyed by typeof(T), and Broadcast<T> invokes the delegate
 * stored under that type. Subscribers receive the base EventMessage and must cast it themselves.
 */
using System;
using System.Collections.Generic;

public abstract class EventMessage
{

}

public class EventPlayerDeath : EventMessage
{
    public PlayerController PlayerController;
}

public class EventPlayerJumpDown : EventMessage
{

}

public class EventBossDefeated : EventMessage
{
    public enum EBossType
    {
        Chokran,
        Infant,
        Wanda,
        Laios,
        RedIrma,
        Sculptor,
    }

    public EBossType BossType;
}

public static class EventMessenger
{
    private static Dictionary<Type, Action<EventMessage>> _subscriptions = new Dictionary<Type, Action<EventMessage>>();

    /// <summary>
    /// Looks up typeof(T), the compile-time type, so a message held in an EventMessage variable
    /// reaches only EventMessage subscribers, not the subscribers of its runtime class.
    /// </summary>
    public static void Broadcast<T>(T msg) where T : EventMessage
    {
        if (_subscriptions.TryGetValue(typeof(T), out var callbacks))
        {
            callbacks?.Invoke(msg);
        }
    }

    public static void Subscribe<T>(Action<EventMessage> callback) where T : EventMessage
    {
        var eventType = typeof(T);

        if (_subscriptions.ContainsKey(eventType))
        {
			_subscriptions[eventType] += callback;
        }
		else
        {
			_subscriptions[eventType] = callback;
		}
	}

	/// <summary>
	/// Removing the last callback leaves a null value under the key, which Broadcast skips.
	/// </summary>
	public static void Unsubscribe<T>(Action<EventMessage> callback) where T : EventMessage
	{
		var eventType = typeof(T);

		if (_subscriptions.ContainsKey(eventType))
		{
			_subscriptions[eventType] -= callback;
		}
	}
}
