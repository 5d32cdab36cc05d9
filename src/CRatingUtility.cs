/// <summary>
/// Collection of utility and support functions for getting and translating level  and package star ratings.
/// </summary>
public sealed class CRatingUtility
{
	/// <summary>
	/// Minimal constructor with nothing to initialize.
	/// </summary>
	public CRatingUtility() {}
	
	/// <summary>
	/// Gets an integer from a star rating constant for easy handling.
	/// </summary>
	/// <param name="rating">Star constant to translate.</param>
	/// <returns>A number nominal value between 0 and 3, or -1 if the constant was corrupted.</returns>
	public static int star2int(StarRating rating)
	{
		// Works because StarRating has none at 0 and stars_0 at 1; none maps to -1 and stars_3 (4)
		// maps to 3.
		return (int)rating - 1;
	}
	
	/// <summary>
	/// Gets the appropriate star rating from an integer.
	/// </summary>
	/// <param name="iNumberOfStars">Number of stars, between 0 and 3.</param>
	/// <returns>The star constant corresponding to the parameter.</returns>
	public static StarRating int2star(int iNumberOfStars)
	{
		// stars_3 is 4, so inputs 0 to 3 pass this check; 4 and above and negatives give none.
		if(iNumberOfStars < 0 || iNumberOfStars >= (int) StarRating.stars_3)
		{
			return StarRating.none;
		}
		// The cast happens before the addition; 2 becomes (StarRating)3, which is stars_2.
		return (StarRating)iNumberOfStars + 1;
	}
}
