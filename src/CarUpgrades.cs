/// <summary>
/// Stats an upgrade can raise: acceleration, top speed or mass.
/// </summary>
public enum CarUpgrades
{
    ACCELERATION,
    MAX_SPEED,
    MASS
}
