/*
 * Serializable explorer state: an exploring record with a flag, time and item strings and a
 * deliverables list, and a broken record with an extension flag.
 */
using System;
using System.Collections.Generic;

[Serializable()]
public class ExplorerModel
{
	[Serializable()]
	public class ExploringInfo
	{
		public bool isExploring;
		public string time = string.Empty;
		public string item = string.Empty;
		public List<string> deliverables = new List<string>();
	}

	[Serializable()]
	public class BrokenInfo
	{
		public bool hasExtended;
		/// <summary>
		/// The start time is kept as a string and defaults to "0" rather than empty.
		/// </summary>
		public string extendStartTime = "0";
	}

	public ExploringInfo exploringInfo = new ExploringInfo();

	public BrokenInfo brokenInfo = new BrokenInfo();
}
