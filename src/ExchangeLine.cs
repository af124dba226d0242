using System;
using System.Collections.Generic;

/// <summary>
/// One shelf of the exchange: its trades and its layout (a CommonShelf.Layout number).
/// </summary>
[Serializable]
public class ExchangeLine
{
	[Serializable]
	public class Layout
	{
		public int layoutType;
	}

	public List<ExchangeObject> objList = new List<ExchangeObject>();
	public Layout layout = new Layout();
}
