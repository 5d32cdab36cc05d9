/// <summary>
/// none is 0 and comes before stars_0, so each stars_N has the value N+1.
/// </summary>
public enum StarRating
{
    none,
    stars_0,
    stars_1,
    stars_2,
    stars_3
}
