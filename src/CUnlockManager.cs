/*
 * Keeps the player's unlocks and star ratings in PlayerPrefs and wraps the in-app store for three
 * bundles, behind a singleton whose construction initialises the store plugin, grants the starting
 * packs and loads the shop counter. Every improved level rating triggers a full recount of pack
 * ratings, which in turn unlocks following packs. Whether a pack is playable combines its stored
 * flag with bonus unlocks and bundle purchases. Product data, Android purchase records, purchase
 * callbacks and iOS restores all feed the paid flags, and m_bInitComplete decides whether product
 * data is requested again.
 */
using System;
using UnityEngine;
using System.Globalization;

public class CUnlockManager
{
	#region fields
	
	public bool SetupComplete { get { return m_bInitComplete;} }
	/// <summary>
	/// Set once product data and Android purchases have loaded. Order results and restores clear
	/// it, so the next updateBuyBundleStatus fetches again.
	/// </summary>
	private bool m_bInitComplete;
	private bool m_bShopAvailable;
	private bool m_bPayedForBundle01;
	private bool m_bPayedForBundle02;
	private bool m_bPayedForBundle03;
	
	private IAPProduct m_cBundle01;
	private IAPProduct m_cBundle02;
	private IAPProduct m_cBundle03;
	
	/// <summary>
	/// Cycles from 1 to 6 through increaseBuyBundleCounter and is persisted under
	/// "BuyBundleCounter".
	/// </summary>
	private int m_iBuyBundleCounter;
	
	private const string c_strLevel = "%lvl";
	private const string c_strPack = "%pck";
	
	/// <summary>
	/// The generate methods fill these templates; pack 2, level 3 gives "UNLOCK_LVL_2_3" and
	/// "RATING_LVL_2_3".
	/// </summary>
	private const string c_strLevelUnlock = "UNLOCK_LVL_%pck_%lvl";
	private const string c_strPackUnlock = "UNLOCK_PACK_%pck";

	private const string c_strRateUnlock = "UNLOCK_RATEBONUS";
	private const string c_strSocialUnlock = "UNLOCK_SOCIALBONUS";
	private const string c_strBonusCodeUnlock = "UNLOCK_BONUSKEY";
	private const string c_strBonusKey = "morepaper";
	
	private const string c_strPackRating = "RATING_PCK_%pck";
	private const string c_strLevelRating = "RATING_LVL_%pck_%lvl";

	private const string c_strAndroidLicenseKey = "YOUR_ANDROID_LICENSE_KEY";
	
	private const string c_strBundle01 = "papercraft.bundle.01";
	private const string c_strBundle02 = "papercraft.bundle.02";
	private const string c_strBundle03 = "papercraft.bundle.03";
	
	private const int c_iBuyBundleCounterLimit = 6;
	
	#endregion funcs
	
	private static CUnlockManager m_cInstance = null;
	public static CUnlockManager fetch()
	{
		if( m_cInstance == null )
			m_cInstance = new CUnlockManager();
			
		return m_cInstance;		
	}
	
	/// <summary>
	/// Drops the instance, so the next fetch builds a new one and runs init again, including the
	/// store initialisation and the starting unlocks.
	/// </summary>
	public static void delete()
	{
		m_cInstance = null;
	}
	
	private static string generateUnlockKey( int pack )
	{
		string strKey = c_strPackUnlock;
		strKey = strKey.Replace( c_strPack, pack.ToString() );
		return strKey;
	}
	
	private static string generateUnlockKey( int pack, int level )
	{
		string strKey = c_strLevelUnlock;
		strKey = strKey.Replace( c_strPack, pack.ToString() );
		strKey = strKey.Replace( c_strLevel, level.ToString() );
		return strKey;
	}
	
	private static string generateRatingKey( int pack )
	{
		return c_strPackRating.Replace( c_strPack, "" + pack );
	}
	
	private static string generateRatingKey( int pack, int level )
	{
		return c_strLevelRating.Replace( c_strPack, "" + pack ).Replace( c_strLevel, "" + level );
	}
	
	#region unlocking	
	private CUnlockManager()
	{
		init();
	}
	
	private void init()
	{	
		IAP.init( c_strAndroidLicenseKey );
		
		initUnlocks();
		initBuyBundleCounter();
	}
	
	/// <summary>
	/// Recomputes every pack rating from its six level ratings and unlocks follow-up packs. Packs 0
	/// to 11 are walked in four groups of three, and the bonus pack 12 is rated separately
	/// afterwards.
	/// </summary>
	private void recalculatePackStars()
	{
		int iFinalBonusPack = 12;
		bool bFinalUnlocked = true;

		for ( int group=0; group<4; ++group )
		{
			for ( int pack = group*3; pack < (group+1) * 3; ++pack )
			{
				// calculate stars per level
				bool bUnlockedLevel1 = true;
				bool bUnlockedLevel2 = true;
				bool bUnlockedLevel3 = true;
				for ( int level = 0; level < 6; ++level )
				{
					string strKey = generateRatingKey( pack, level );
					int iRating;
					
					// A missing rating counts as -1, which fails all three thresholds.
					if ( PlayerPrefs.HasKey( strKey ) )
						iRating = PlayerPrefs.GetInt( strKey );
					else
						iRating = -1;
				
					// Each flag stays true only while every level so far meets its threshold, so
					// the pack gets its lowest level rating: levels rated 3,3,2,3,3,3 give 2, and
					// one unrated level gives 0.
					if ( iRating >= 1 )
						bUnlockedLevel1 = bUnlockedLevel1 && true;
					else
						bUnlockedLevel1 = bUnlockedLevel1 && false;
				
					if ( iRating >= 2 )
						bUnlockedLevel2 = bUnlockedLevel2 && true;
					else
						bUnlockedLevel2 = bUnlockedLevel2 && false;
						
					if ( iRating >= 3 )
						bUnlockedLevel3 = bUnlockedLevel3 && true;
					else
						bUnlockedLevel3 = bUnlockedLevel3 && false;
				}
				
				int iPackRating;
				if ( bUnlockedLevel3 )
					iPackRating = 3;
				else if ( bUnlockedLevel2 )
					iPackRating = 2;
				else if ( bUnlockedLevel1 )
					iPackRating = 1;
				else
					iPackRating = 0;
				
				string strPackRatingKey = c_strPackRating.Replace( c_strPack, "" + pack );
				PlayerPrefs.SetInt( strPackRatingKey, iPackRating );
				
				// unlock next pack if all was unlocked with 1 star
				if ( bUnlockedLevel1 && pack+1 != iFinalBonusPack )
				{
					// Clearing every level with at least one star unlocks the next pack, except
					// that finishing pack 11 never unlocks the bonus pack 12 this way.
					unlockPack( pack + 1, true );
				}
				
				// bonus pack can only be unlocked if all was gold
				bFinalUnlocked = bFinalUnlocked && bUnlockedLevel3;
			}
		}
		
		// The bonus pack unlocks only when every level of all twelve regular packs has three
		// stars; it is never re-locked here.
		if ( bFinalUnlocked )
			PlayerPrefs.SetInt( generateUnlockKey( iFinalBonusPack ), 1 );	
		
		// calculate stars on bonus pack
		bool bBonusUnlockedLevel1 = true;
		bool bBonusUnlockedLevel2 = true;
		bool bBonusUnlockedLevel3 = true;
		for ( int subLevel = 0; subLevel < 6; ++subLevel )
		{
			string strKey = generateRatingKey( iFinalBonusPack, subLevel );
			int iRating;
			
			if ( PlayerPrefs.HasKey( strKey ) )
				iRating = PlayerPrefs.GetInt( strKey );
			else
				iRating = -1;
		
			if ( iRating >= 1 )
				bBonusUnlockedLevel1 = bBonusUnlockedLevel1 && true;
			else
				bBonusUnlockedLevel1 = bBonusUnlockedLevel1 && false;
		
			if ( iRating >= 2 )
				bBonusUnlockedLevel2 = bBonusUnlockedLevel2 && true;
			else
				bBonusUnlockedLevel2 = bBonusUnlockedLevel2 && false;
				
			if ( iRating >= 3 )
				bBonusUnlockedLevel3 = bBonusUnlockedLevel3 && true;
			else
				bBonusUnlockedLevel3 = bBonusUnlockedLevel3 && false;
		}

		int iBonusPackRating;
		if ( bBonusUnlockedLevel3 )
			iBonusPackRating = 3;
		else if ( bBonusUnlockedLevel2 )
			iBonusPackRating = 2;
		else if ( bBonusUnlockedLevel1 )
			iBonusPackRating = 1;
		else
			iBonusPackRating = 0;
				
		PlayerPrefs.SetInt( generateRatingKey( iFinalBonusPack ), iBonusPackRating );
	}
	
	
	private bool packUnlock( int pack )
	{		
		string key = generateUnlockKey( pack );
		
		// A missing key, or any value other than 1, means locked.
		if ( PlayerPrefs.HasKey( key ) )
		{
			int val = PlayerPrefs.GetInt( key );
			return val == 1;
		}
		else
			return false;
	}
	
	private void unlockPack( int pack, bool unlock = true )
	{
		string key = generateUnlockKey( pack );
		PlayerPrefs.SetInt( key, (unlock ? 1 : 0) );		
	}
	#endregion
	
	#region public_funcs
	
	/// <summary>
	/// Unlocks the first pack of each group of three. This runs on every construction, so these
	/// packs are unlocked after every startup.
	/// </summary>
	public void initUnlocks()
	{
		unlockPack( 0, true );
		unlockPack( 3, true );
		unlockPack( 6, true );
		unlockPack( 9, true );
	}
	
	/// <summary>
	/// Packs 0–2 use the stored flag alone. Pack 3 needs the flag plus the social bonus. Pack 4
	/// needs flag plus social bonus, or the rating bonus alone, and pack 5 the same with the bonus
	/// code. Packs 6–8 need bundle 1 or 3, and packs 9–11 need bundle 2 or 3, both plus the flag.
	/// Pack 12 uses its flag. Any other number, including a negative one, is locked.
	/// </summary>
	public bool checkPackUnlock( int pack )
	{
		if( pack < 3 )
		{
			return packUnlock( pack );
		}
		else if( pack == 3 )
		{
			if( !packUnlock( pack ) )
				return false;

			return ( checkSocialBonusStatus() );
		}
		else if( pack == 4 )
		{
			return ( packUnlock( pack ) && checkSocialBonusStatus() ) || checkRatingBonusStatus();
		}
		else if( pack == 5 )
		{
			return ( packUnlock( pack ) && checkSocialBonusStatus() ) || checkBonusCodeStatus();
		}
		else if( pack >= 6 && pack < 9 )
		{
			if( m_bPayedForBundle01 == false && m_bPayedForBundle03 == false )
				return false;

			return packUnlock( pack );			
		}
		else if( pack >= 9 && pack < 12 )
		{
			if( m_bPayedForBundle02 == false && m_bPayedForBundle03 == false )
				return false;
			
			return packUnlock( pack );			
		}
		else if( pack == 12 )
		{
			return packUnlock( pack );
		}
		
		return false;
	}
	
	public bool checkLevelUnlock( int pack, int level )
	{
		// Availability is decided per pack, so every level of an unlocked pack is available.
		return checkPackUnlock( pack );
	}
	
	#endregion
	
	#region store
	
	public string getBundleName( int iBundleID )
	{
		string name = String.Empty;
		
		// Until product data has arrived, every id falls to the default and returns "Bundle".
		if ( !m_bShopAvailable )
			iBundleID = -1; // safties trigger default bundle response
		
		switch ( iBundleID )
		{
			case 1: // bundle 1
				name = m_cBundle01.title;
				break;
			case 2: // bundle 2
				name = m_cBundle02.title;
				break;
			case 3: // bundle 3
				name = m_cBundle03.title;
				break;
			default: // unknown
				name = "Bundle";
				break;
		}
		
		return name;
	}

	public string getBundlePrice( int iBundleID )
	{
		// Without product data the price is "-"; otherwise the store's price string is returned as
		// it is.
		if ( !m_bShopAvailable )
			iBundleID = -1; // safties invoke default bundle selection
				
		string price;
		string currencyCode;
			
		switch ( iBundleID )
		{
			case 1: // bundle 1
				price = m_cBundle01.price;
				currencyCode = CRegionUtility.GetCurrencySymbolFromAbbreviation( m_cBundle01.currencyCode );
				break;
			case 2: // bundle 2
				price = m_cBundle02.price;
				currencyCode = CRegionUtility.GetCurrencySymbolFromAbbreviation( m_cBundle02.currencyCode );
				break;
			case 3: // bundle 3
				price = m_cBundle03.price;
				currencyCode = CRegionUtility.GetCurrencySymbolFromAbbreviation( m_cBundle03.currencyCode );
				break;
			default: // unknown
				price = "-";
				currencyCode = string.Empty;
				break;
		}		
		
		return price;
	}
	
	public bool checkBundleOrderStatus( int iBundleID )
	{
		switch ( iBundleID )
		{
			case 1: // bundle 1
				return m_bPayedForBundle01;
			case 2: // bundle 2
				return m_bPayedForBundle02;
			case 3: // bundle 3
				return m_bPayedForBundle03;
			default: // unknown
				return false;
		}
	}
	
	public void resetBuyBundleStatus()
	{
		// Clears the product data and paid flags only while m_bInitComplete is false; after a
		// completed load it does nothing.
		if ( m_bInitComplete )
			return; // this is enough
			
		m_cBundle01 = null;
		m_cBundle02 = null;
		m_cBundle03 = null;
		
		m_bPayedForBundle01 = false;
		m_bPayedForBundle02 = false;
		m_bPayedForBundle03 = false;
		
		m_bShopAvailable = false;
	}
	
	public void updateBuyBundleStatus()
	{		
		if ( m_bInitComplete )
			return; // this is enough
				
		string[] names = new string[]
		{
			c_strBundle01,
			c_strBundle02,
			c_strBundle03
		};
				
		// The same id array is passed for both product lists. When the list arrives, a bundle
		// absent from it stays null; a null list skips marking the shop available and leaves
		// m_bInitComplete unchanged.
		IAP.requestProductData( names, names, ( productList ) =>
		{
			// This is the callback delegate. The productList will contain all the products you requested. This is only called on success
			m_cBundle01 = null;
			m_cBundle02 = null;
			m_cBundle03 = null;
			
			if ( productList != null )
			{	
				foreach ( IAPProduct product in productList )
				{
					if( product == null )
						continue;
				
					if ( c_strBundle01.CompareTo(product.productId) == 0 )
						m_cBundle01 = product;
					
					if ( c_strBundle02.CompareTo(product.productId) == 0 )
						m_cBundle02 = product;
					
					if ( c_strBundle03.CompareTo(product.productId) == 0 )
						m_cBundle03 = product;
				}
				
				m_bShopAvailable = true;
				reloadPayState();
			}
		});
	}
	
	/// <summary>
	/// Starts a non-consumable purchase and returns a CProduct at once; the outcome reaches it
	/// later through registerResponse in the callback. Ids outside 1 to 3 return null without
	/// contacting the store.
	/// </summary>
	public CProduct orderBundle( int iBundleID )
	{
		string productID;
		
		switch ( iBundleID )
		{
			case 1:
				productID = c_strBundle01;
				break;
			case 2:
				productID = c_strBundle02;
				break;
			case 3:
				productID = c_strBundle03;
				break;			
			default:
				return null;
		}
		
		// Bundle n maps to tracking product n−1, so 1 becomes Product01 and 3 becomes
		// ProductCombo.
		CProduct product = new CProduct( iBundleID, productID, (CTrackingManager.Product)(iBundleID-1) );
		
		// note: restoreCompletedTransactions will not work on IAP of type nonconsumable. iOs will return "item already bought" error!
		// a custom record of the item is necessary (local is enough)
		IAP.purchaseNonconsumableProduct( productID, ( didSucceed, error ) => 
			{
				product.registerResponse( didSucceed, error ); // mandatory
							
				// register transaction for tracking
				IAPProduct reference = null;
				if ( productID.CompareTo( c_strBundle01 ) == 0 )
					reference = m_cBundle01;
				if ( productID.CompareTo( c_strBundle02 ) == 0 )
					reference = m_cBundle02;
				if ( productID.CompareTo( c_strBundle03 ) == 0 )
					reference = m_cBundle03;
					
				int iPriceInCents = -1;
				try
				{
					// The price string is split on spaces and its first token parsed with the
					// invariant culture, so "2.50 EUR" becomes 250 cents; any exception leaves -1.
					string[] splitData = reference.price.Split( new char[] { ' ' } );
					
					string value;
					if ( splitData.Length > 0 )
						value = splitData[0];
					else
						value = string.Empty;
					
					string currency;
					if ( splitData.Length > 1 )
						currency = splitData[1];
					else
						currency = string.Empty;
					
					iPriceInCents = Mathf.FloorToInt( Single.Parse(value, CultureInfo.InvariantCulture) * 100f );
				}
				catch (System.Exception)
				{
				}
				
				// The sale is reported only for a successful purchase whose product data was
				// loaded.
				if ( reference != null && didSucceed )
					CTrackingManager.fetch().sendShopSuccessfulPurchaseEvent( reference.title, reference.currencyCode, iPriceInCents );				
			});
		
		return product; // just returned for tracking!
	}
	
	public void registerOrderResult( int iBundleID, int iResult )
	{
		// Any non-negative result marks the bundle paid, and an unknown id changes no flag. The
		// init flag is cleared in every case, so product data is requested on the next update.
		if ( iResult >= 0 )
		{
			switch ( iBundleID )
			{
				case 1: // bundle 1
					m_bPayedForBundle01 = true;
					break;
				case 2: // bundle 2
					m_bPayedForBundle02 = true;
					break;
				case 3: // bundle 3
					m_bPayedForBundle03 = true;
					break;
			}
		}
		
		m_bInitComplete = false;
	}
	
	public bool isStoreAvailable()
	{
		return m_bShopAvailable;
	}
	
	#endregion
	
	#region bonus_codes
	
	/// <summary>
	/// The stored key is checked first, so once it exists a wrong code still returns 1. Matching
	/// ignores case, and a mismatch returns -1.
	/// </summary>
	public int enterBonusCode( string strBonusCode )
	{
		if( PlayerPrefs.HasKey( c_strBonusCodeUnlock ) )
			return 1; //1 = bonus key already unlocked
		
		if( string.Compare( strBonusCode, c_strBonusKey, true ) == 0 )
		{
			PlayerPrefs.SetInt( c_strBonusCodeUnlock, 1 );
			return 0; //0 = bonus key successfully unlocked
		}
		
		return -1;
	}
	
	public void unlockRateBonus()
	{
		PlayerPrefs.SetInt( c_strRateUnlock, 1 );
	}
	
	public void unlockSocialBonus()
	{
		PlayerPrefs.SetInt( c_strSocialUnlock, 1 );
	}
	
	public bool checkBonusCodeStatus()
	{
		return ( PlayerPrefs.HasKey( c_strBonusCodeUnlock ) && PlayerPrefs.GetInt( c_strBonusCodeUnlock ) == 1 );
	}
	
	public bool checkRatingBonusStatus()
	{
		return ( PlayerPrefs.HasKey( c_strRateUnlock ) && PlayerPrefs.GetInt( c_strRateUnlock ) == 1 );
	}
	
	public bool checkSocialBonusStatus()
	{
		return ( PlayerPrefs.HasKey( c_strSocialUnlock ) && PlayerPrefs.GetInt( c_strSocialUnlock ) == 1 );
	}
	
	#endregion
	
	private void reloadPayState()
	{
		// Marks bundles paid from the Android purchase records. This only sets flags and never
		// clears them, then flags the load as complete.
		foreach ( GooglePurchase product in IAP.androidPurchasedItems )
		{
			if ( c_strBundle01.CompareTo(product.productId) == 0 )
				m_bPayedForBundle01 = true;
			
			if ( c_strBundle02.CompareTo(product.productId) == 0 )
				m_bPayedForBundle02 = true;
			
			if ( c_strBundle03.CompareTo(product.productId) == 0 )
				m_bPayedForBundle03 = true;
		}
		
		m_bInitComplete = true;
	}
	
	public void restoreIOSPurchases()
	{
		m_bInitComplete = false;
		// Each restored product id is registered as a successful order, which marks its bundle
		// paid and clears the init flag again.
		IAP.restoreCompletedTransactions( ( productId ) => // productId only refers to last updated transaction
			{
				if ( string.Compare(c_strBundle01, productId) == 0 )
					registerOrderResult( 1, 0 );
				
				if ( string.Compare(c_strBundle02, productId) == 0 )
					registerOrderResult( 2, 0 );
				
				if ( string.Compare(c_strBundle03, productId) == 0 )
					registerOrderResult( 3, 0 );
			});
	}
	
	#region ratings
	
	public void unlockLevelStars( int iPack, int iLevel, StarRating rating, bool bOverride = false )
	{
		int iStored = -1;
		string key = generateRatingKey( iPack, iLevel );
		
		if( PlayerPrefs.HasKey( key ) )
			iStored = PlayerPrefs.GetInt( key );
		
		int iVal = CRatingUtility.star2int( rating );
		// A missing rating counts as -1, so any first result is stored. After that only a higher
		// rating replaces it unless bOverride is set, and each write recounts all pack ratings and
		// unlocks.
		if ( iVal > iStored || bOverride )
		{
			PlayerPrefs.SetInt( key, iVal );
			recalculatePackStars();
		}
	
	}
	
	public StarRating getLevelRating( int iPack, int iLevel )
	{
		string key = generateRatingKey( iPack, iLevel );
		if ( !PlayerPrefs.HasKey( key ) )
			return StarRating.none;
		
		return CRatingUtility.int2star( PlayerPrefs.GetInt( key ) );	
	}
	
	public StarRating getPackRating( int iPack )
	{
		string key = generateRatingKey( iPack );
		if ( !PlayerPrefs.HasKey( key ) )
			return StarRating.none;
		
		return CRatingUtility.int2star( PlayerPrefs.GetInt( key ) );
	}
	
	#endregion

	#region shop_counter
	private void initBuyBundleCounter()
	{
		// PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install starts the counter at
		// 0.
		m_iBuyBundleCounter = PlayerPrefs.GetInt( "BuyBundleCounter" );
	}

	public bool isCounterAtLimit()
	{
		return (m_iBuyBundleCounter == c_iBuyBundleCounterLimit);
	}
	
	public void increaseBuyBundleCounter()
	{
		// At the limit of 6 the counter resets before incrementing, so values run from 1 to 6 and
		// the call after 6 stores 1. isCounterAtLimit is therefore true once per cycle.
		if ( m_iBuyBundleCounter >= c_iBuyBundleCounterLimit )
			m_iBuyBundleCounter = 0;
			
		m_iBuyBundleCounter++;
		PlayerPrefs.SetInt( "BuyBundleCounter", m_iBuyBundleCounter );
	}
	#endregion
}
