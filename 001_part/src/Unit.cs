/// <summary>
/// Declares the Unit, UnitPart and UnitPartProperty enums; Projectile passes Unit.NotSet to
/// explosions.
/// </summary>
public enum Unit
{
    NotSet,
    NA,
    Emp,
    PredatorMissile,
    PrecisionAirstrike,
    Warthog,
    Reaper,
    ActiveHelicopter,
}

public enum UnitPart
{
    NA,
    PrimaryWeapon,
    SecondaryWeapon
}

public enum UnitPartProperty
{
    NA,
    Speed,
    Acceleration,
    Strength,
    Damage,
    Amount,
    Accuracy,
    TimeLength,
    EffectRadius
}
