/*
 * Holds one bundle's order request and its outcome. registerResponse turns a success flag or error
 * text into a numeric code and passes it with the bundle ID to CUnlockManager. It then marks the
 * response as received. Until that call, Status is false and Response throws, so callers check
 * Status first.
 */
using UnityEngine;
using System;

public class CProduct
{
	// STATIC MEMBERS - CONSTANTS
	//---------------------------------------------------
	private const string c_strIAPErrorBilling = "billing";
	private const string c_strIAPErrorConnection = "connection";
	private const string c_strIAPErrorCancel = "User cancelled";
	private const string c_strIAPErrorOwned = "Item Already Owned";

	// MEMEBER VARIABLES
	//---------------------------------------------------
	private int m_iBundleID;
	private bool m_bResponseRecieved;
	private string m_strProductID;
	private int m_iResponseCode;

	private CTrackingManager.Product m_eTrack;

	// CONSTRUCTION
	//---------------------------------------------------
	public CProduct(int iBundleID, string productID, CTrackingManager.Product eTrack)
	{
		m_iBundleID = iBundleID;
		m_strProductID = productID;
		m_bResponseRecieved = false;
		m_eTrack = eTrack;
	}

	//---------------------------------------------------
	public void registerResponse(bool success, string error)
	{
		// Checks run in a fixed order and Contains is case-sensitive, so the first matching key
		// wins. An error holding both 'billing' and 'connection' gives -4, while 'Connection lost'
		// matches nothing and gives -2.
		if(success)
		{
			m_iResponseCode = 1;
		}
		else if(error.Contains(c_strIAPErrorOwned))
		{
			m_iResponseCode = 0;
		}
		else if(error.Contains(c_strIAPErrorBilling))
		{
			m_iResponseCode = -4;
		}
		else if(error.Contains(c_strIAPErrorConnection))
		{
			m_iResponseCode = -3;
		}
		else
		{
			m_iResponseCode = -2;
		}

		CUnlockManager.fetch().registerOrderResult(m_iBundleID, m_iResponseCode);

		// Set only after the manager call returns, so Status still reads false while that call
		// runs.
		m_bResponseRecieved = true;
	}

	// GETTERS
	//---------------------------------------------------
	public bool Status
	{
		get
		{
			return m_bResponseRecieved;
		}
	}
	public string ProductID
	{
		get
		{
			return m_strProductID;
		}
	}
	public int Response
	{
		get
		{
			if(!m_bResponseRecieved)
			{
				throw (new System.Exception("No response recieved yet."));
			}

			return m_iResponseCode;
		}
	}
	public CTrackingManager.Product Track
	{
		get
		{
			return m_eTrack;
		}
	}
}
