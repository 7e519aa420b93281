/*
 * Routes world-space digging and dropping to the bins registered with one shared instance, which
 * is created on first use. Bins join and leave through RegisterDiggable and DismissDiggable, and
 * the set ignores duplicates.
 */
using System.Collections.Generic;
using NobleMuffins.DirtKit;
using UnityEngine;

public class DiggableMultiplexor : IDiggable {
    private static DiggableMultiplexor _Instance;
    private readonly HashSet<IDiggable> Diggables = new HashSet<IDiggable>();

    public DiggableMultiplexor() { }

    public static DiggableMultiplexor Instance {
        get {
            _Instance = _Instance ?? new DiggableMultiplexor();
            return _Instance;
        }
    }

    public void RegisterDiggable(IDiggable diggable) {
        Diggables.Add(diggable);
    }

    public void DismissDiggable(IDiggable diggable) {
        Diggables.Remove(diggable);
    }

    /// <summary>
    /// Returns the gains of all registered bins added together.
    /// </summary>
    public float Dig(Vector3 positionInWorldSpace, float radius) {
        float gains = 0;
        foreach (IDiggable diggable in Diggables) {
            gains += diggable.Dig(positionInWorldSpace, radius);
        }
        return gains;
    }

    /// <summary>
    /// Offers the drop to each registered bin in the set's order and stops at the first one that
    /// accepts it.
    /// </summary>
    public bool Drop(Vector3 positionInWorldSpace, float quantity) {
        foreach (IDiggable diggable in Diggables) {
            if (diggable.Drop(positionInWorldSpace, quantity)) {
                return true;
            }
        }
        return false;
    }
}
