/*
 * Customer tracking data: order counters keyed by Customer.CUSTOMER_ID, plus lists of unlocked and
 * welcomed customer IDs.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Customer管理用クラス.
/// </summary>
[Serializable()]
public class CustomerInfo
{
	/// <summary>
	/// Each Counter maps ItemList values to order counts and keeps a separate total of completed
	/// orders.
	/// </summary>
	public System.Collections.Generic.Dictionary<Customer.CUSTOMER_ID, Counter> orderData = new System.Collections.Generic.Dictionary<Customer.CUSTOMER_ID, Counter>();
	public System.Collections.Generic.List<Customer.CUSTOMER_ID> unlockList = new System.Collections.Generic.List<Customer.CUSTOMER_ID>();
	public System.Collections.Generic.List<Customer.CUSTOMER_ID> welcomeList = new System.Collections.Generic.List<Customer.CUSTOMER_ID>();

	/// <summary>
	/// お客様毎のカウンタ
	/// </summary>
	public class Counter
	{
		/// <summary>
		/// 各注文回数
		/// </summary>
		public Dictionary<ItemList, int> items;

		// 完了数
		public int orderCount;

		/// <summary>
		/// Starts with an empty item table and zero completed orders, so counts can be added right
		/// away without creating the table first.
		/// </summary>
		public Counter()
		{
			items = new Dictionary<ItemList, int>();
			orderCount = 0;
		}
	}
}
