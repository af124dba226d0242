/*
 * Holds the tram unlock level and five customer-count unlock thresholds.
 */
using System;

public static class Island2Settings
{
	public static Int32 TRAM_UNLOCK_LEVEL = 100;
    public static Int32[] UNLOCK_CUSTOMER_COUNT = { 3, 5, 7, 9, 11 };
}
