// Stand-in for the GameAnalytics tracking plugin: every event is printed as one line,
// "GA <event> <value>", instead of being sent.
using System;

public static class GA
{
	public static readonly GAApi API = new GAApi();

	public class GAApi
	{
		public readonly DesignEvents Design = new DesignEvents();
		public readonly BusinessEvents Business = new BusinessEvents();
	}

	public class DesignEvents
	{
		public void NewEvent(string eventName)
		{
			Console.WriteLine("GA " + eventName);
		}

		public void NewEvent(string eventName, float value)
		{
			Console.WriteLine("GA " + eventName + " " + value.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
	}

	public class BusinessEvents
	{
		public void NewEvent(string eventName, string currency, int amount)
		{
			Console.WriteLine("GA " + eventName + " " + amount + (string.IsNullOrEmpty(currency) ? "" : " " + currency));
		}
	}
}
