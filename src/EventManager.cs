using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game-wide events by type: Invoke hands an event to every handler subscribed to its type.
/// Subscribe gives a Disposer that ends the subscription; AddTo ends it when a component is
/// destroyed.
/// </summary>
public static class EventManager
{
    public delegate void Disposer();

    private class Subscription<T>
    {
        public Action<T> handler;
        public bool active = true;
    }

    private static class Subscribers<T>
    {
        public static readonly List<Subscription<T>> list = new List<Subscription<T>>();
    }

    public static Disposer Subscribe<T>(Action<T> handler)
    {
        var subscription = new Subscription<T> { handler = handler };
        Subscribers<T>.list.Add(subscription);
        return () =>
        {
            subscription.active = false;
            Subscribers<T>.list.Remove(subscription);
        };
    }

    /// <summary>
    /// Handlers subscribed while this runs get the next event, not this one; handlers disposed
    /// while this runs get no more.
    /// </summary>
    public static void Invoke<T>(T e)
    {
        var list = Subscribers<T>.list;
        if (list.Count == 0)
        {
            return;
        }
        var snapshot = list.ToArray();
        for (int i = 0; i < snapshot.Length; i++)
        {
            if (snapshot[i].active)
            {
                snapshot[i].handler(e);
            }
        }
    }

    /// <summary>
    /// The subscription ends when owner (its GameObject) is destroyed. Gives the disposer back, so
    /// it can still end the subscription earlier.
    /// </summary>
    public static Disposer AddTo(this Disposer disposer, Component owner)
    {
        var onDestroy = owner.GetComponent<DisposeOnDestroy>();
        if (onDestroy == null)
        {
            onDestroy = owner.gameObject.AddComponent<DisposeOnDestroy>();
        }
        onDestroy.disposers.Add(disposer);
        return disposer;
    }

    private class DisposeOnDestroy : MonoBehaviour
    {
        public readonly List<Disposer> disposers = new List<Disposer>();

        private void OnDestroy()
        {
            foreach (var disposer in disposers)
            {
                disposer();
            }
            disposers.Clear();
        }
    }
}
