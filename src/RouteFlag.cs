/// <summary>
/// Shape tags for track segments; AiInput limits speed on curves and slopes and treats every other
/// tag as unlimited.
/// </summary>
public enum RouteFlag
{
    None,
    Straight,
    CurveLeft,
    CurveRight,
    Loop,
    ElevationUp,
    ElevationDown,
    Cross
}
