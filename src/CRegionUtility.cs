using System.Globalization;
using System;


/// <summary>
/// Maps an ISO currency code such as "EUR" to its display symbol and falls back to the code itself.
/// </summary>
public sealed class CRegionUtility
{
	public CRegionUtility() {}
	
	public static string GetCurrencySymbolFromAbbreviation(string abbreviation)
	{
		  foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
		  {
		try
		{
		    /// Must do try-catch here, as some cultures are faulty.
		    RegionInfo r = new RegionInfo(culture.LCID);
		    // The comparison ignores case, and the first specific culture whose region uses the
		    // code wins.
		    if (String.Compare(r.ISOCurrencySymbol, abbreviation, true) == 0)
		    {
			      return r.CurrencySymbol;
		    }
		}
		  catch(Exception)
		{
		/// Just ignore.
		}
		  }
		
		  // Reached when nothing matches; a culture whose region cannot be built is skipped.
		  return abbreviation;
	}
}
