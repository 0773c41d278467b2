using System;

/// <summary>
/// Flags naming what a damage receiver is, and what a damaging or healing trigger may touch: a
/// trigger reaches a receiver when their masks share a bit. The four lowest bits are the units'
/// own layers, set in data; Spike is bit 4 (16), as the spike proximity check reads it raw.
/// </summary>
[Flags]
public enum EDamageReceiverLayer
{
    Spike = 1 << 4,
    Projectiles = 1 << 5,
}
