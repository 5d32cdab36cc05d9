using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Handles specific information & content for holidays and special events.
/// </summary>
public class CHolidayManager
{
	/// <summary>
	/// Holiday information for managing special themes.
	/// </summary>
	private class CHoliday
	{
		/// <summary>
		/// The holiday text passed to the constructor is never stored, so this field stays null.
		/// </summary>
		private string m_strHoliday;
		private DateTime m_dateFrom;
		private DateTime m_dateUntil;
		private List<string> m_lstrPathsLogo;
		private List<string> m_lstrPathsPaper;
		
		/// <summary>
		/// A collection of dates and special daily or periodic holidays, information and special gameplay contents.
		/// </summary>
		public CHoliday(DateTime from, DateTime until, string holiday)
		{
			m_dateFrom = from;
			m_dateUntil = until;
			m_lstrPathsLogo = new List<string>();
			m_lstrPathsPaper = new List<string>();
		}
		
		/// <summary>
		/// Checks whether today matches the time period in this holiday entry.
		/// </summary>
		/// <returns> TRUE if this holiday falls onto the current date.</returns>
		public bool checkDate()
		{
			DateTime today = DateTime.Today;
			// The start day is excluded and the end day included; a range of July 3 to July 5
			// matches on July 4 and July 5 only.
			return today > m_dateFrom && today <= m_dateUntil;
		}
		
		/// <summary>
		/// Adds the path to a holiday texture for patterning super-fold papers.
		/// </summary>
		/// <param name="paper">Path to a holiday Photoshop paper pattern file, including filename and extension.</param>
		public void addPaper(string paper)
		{
			m_lstrPathsPaper.Add(paper);
		}
		
		/// <summary>
		/// Adds the path to a holiday texture for holiday logos.
		/// </summary>
		/// <param name="logo">Path to a holiday Photoshop logo file, including file name and extension.</param>
		public void addLogo(string logo)
		{
			m_lstrPathsLogo.Add(logo);
		}
		
		#region accessors
		public List<string> LOGOS 
		{ 
			get
			{
				return m_lstrPathsLogo;
			}
		}
		
		public List<string> PAPERS
		{
			get
			{
				return m_lstrPathsPaper;
			}
		}
		#endregion
	}
	
	private List<CHoliday> m_lHolidays;
	
	/// <summary>
	/// Creates and initializes all holiday entries.
	/// </summary>
	private CHolidayManager() 
	{
		// Dates are built from the current year when the manager is created, so an instance kept
		// past New Year keeps last year's dates until delete() is called.
		initHolidays();
	}
	
	private static CHolidayManager m_cInstance = null;
	public static CHolidayManager fetch()
	{
		if(m_cInstance == null)
		{
			m_cInstance = new CHolidayManager();
		}
		return m_cInstance;
	}
	
	public static void delete()
	{
		m_cInstance = null;
	}
	
	/// <summary>
	/// Creates all holiday entries and fills in their content and description.
	/// </summary>
	public void initHolidays()
	{
		// Entries are checked in list order, so when ranges overlap the first matching entry
		// supplies both papers and logos.
		m_lHolidays = new List<CHoliday>();
		// year numbner used to save various dates (not through constructor to allow for easier manual changes).
		int year = DateTime.Today.Year;
		
		// 4TH OF JULY
		CHoliday cHoliday = new CHoliday (new DateTime(year, 7, 3), new DateTime(year, 7, 5), "Happy 4th of July!");
		
		// This entry is only listed when the system language is English; its papers and logos are
		// still filled in either way.
		if(Application.systemLanguage == SystemLanguage.English)
			m_lHolidays.Add(cHoliday);
		
		cHoliday.addPaper("materials/paper_july00");
		cHoliday.addPaper("materials/paper_july01");
		cHoliday.addPaper("materials/paper_july02");
		cHoliday.addLogo("logo_4july_papercraft_juf_02");
		
		// PIRATE DAY
		cHoliday = new CHoliday (new DateTime(year, 8, 18), new DateTime(year, 9, 20), "Harr, happy talk like a pirate day!");
		m_lHolidays.Add(cHoliday);
		
		cHoliday.addPaper("materials/paper_pirate00");
		cHoliday.addPaper("materials/paper_pirate01");
		cHoliday.addPaper("materials/paper_pirate02");
		cHoliday.addLogo("logo_pirate_papercraft_juf_00");
	}
	
	/// <summary>
	/// Gets the paper patterns of a holiday with matching date.
	/// </summary>
	/// <returns>List of paper patterns, or NULL, if no holiday matches the current date.</returns>
	public List<string> getHolidayPapers()
	{
		for(int i = 0; i < m_lHolidays.Count; i++)
		{
			if(m_lHolidays[i].checkDate())
			{
				// Returns the entry's own list, so a caller that changes it also changes the
				// holiday data.
				return m_lHolidays[i].PAPERS;
			}
	    }
		// Callers must handle null when no holiday is active.
		return null;
	}
	
	/// <summary>
	/// Gets the logo textures of a holiday with matching date.
	/// </summary>
	/// <returns>List of logo textures, or NULL, if no holiday matches the current date.</returns>
	public List<string> getHolidayLogos()
	{
		for(int i = 0; i < m_lHolidays.Count; i++)
		{
			if(m_lHolidays[i].checkDate())
			{
				return m_lHolidays[i].LOGOS;
			}
	    }
		return null;
	}
}
