/*
 * Bit flags, so provisions combine: Fuel | Ammo is 3.
 */
using System;

[Flags]
public enum Provision
{
    Fuel = 1 << 0,
    Ammo = 1 << 1,
    Health = 1 << 2,
    Flares = 1 << 3
}
