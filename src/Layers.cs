/*
 * Layer numbers for car body colliders: solid cars, and ghosts that other cars pass through.
 */
public static class Layers
{
    public const int Car = 8;
    public const int Ghost = 9;
}
