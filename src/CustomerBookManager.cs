using Drarivan;
using UnityEngine;

/// <summary>
/// The customer book of the second island (sInstance): per customer (CustomerBookModel, kept in
/// PlayerPrefs) how often it came with an order (its first order is announced by a welcome) and
/// how many of its orders were served, which give its rank (CustomerCatBookSetting), and which
/// rank rewards were received. The book itself appears on the island once the tutorial shows it.
/// </summary>
public class CustomerBookManager : MonoBehaviour
{
	private const string CUSTOMER_BOOK_KEY = "CustomerBook";
	private const string SETTING_PATH = "CustomerCatBookSetting.param";
	/// <summary>IsAchieveClearedList: the rank's reward was received.</summary>
	private const int ACHIEVE_RECEIVED = 2;

	public static CustomerBookManager sInstance;

	public CustomerCatBookSetting m_Setting;

	private CustomerBookModel m_Book;

	/// <summary>The book has been shown to the player (ApperCustomerBook).</summary>
	public bool IsUnlocked
	{
		get { return _Book.isUnlocked; }
	}

	private CustomerBookModel _Book
	{
		get
		{
			if (m_Book == null)
			{
				string data = PlayerPrefs.GetString(CUSTOMER_BOOK_KEY, string.Empty);
				m_Book = string.IsNullOrEmpty(data) ? null : JSONSerializer.TryDeserialize<CustomerBookModel>(data);
				if (m_Book == null)
				{
					m_Book = new CustomerBookModel();
				}
			}
			return m_Book;
		}
	}

	private void Awake()
	{
		sInstance = this;
		if (m_Setting == null)
		{
			m_Setting = Resources.Load<CustomerCatBookSetting>(SETTING_PATH);
		}
	}

	private void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	/// <summary>The customer came with an order; returns how many times it has.</summary>
	public int AddWelcomeOrderCount(Customer.CUSTOMER_ID customerId)
	{
		CustomerBookModel.Info info = _GetInfo(customerId);
		info.wcount++;
		_Save();
		return info.wcount;
	}

	/// <summary>One of the customer's orders was served.</summary>
	public void AddClearOrderCount(Customer.CUSTOMER_ID customerId)
	{
		CustomerBookModel.Info info = _GetInfo(customerId);
		info.ocount++;
		_Save();
	}

	/// <summary>The rank its served orders reach (LOCK: not in the book yet).</summary>
	public CustomerCatBookSetting.RANK GetRank(Customer.CUSTOMER_ID customerId)
	{
		CustomerBookModel.Info info;
		if (m_Setting == null || !_Book.achievement.TryGetValue(_Key(customerId), out info))
		{
			return CustomerCatBookSetting.RANK.LOCK;
		}
		return m_Setting.GetRank(customerId, info.ocount);
	}

	/// <summary>The highest rank whose reward was received (LOCK: none).</summary>
	public CustomerCatBookSetting.RANK GetReceivedRank(Customer.CUSTOMER_ID customerId)
	{
		CustomerCatBookSetting.RANK rank = CustomerCatBookSetting.RANK.LOCK;
		CustomerBookModel.Info info;
		if (!_Book.achievement.TryGetValue(_Key(customerId), out info))
		{
			return rank;
		}
		for (int i = 0; i < info.IsAchieveClearedList.Count; i++)
		{
			if (info.IsAchieveClearedList[i] == ACHIEVE_RECEIVED)
			{
				rank = (CustomerCatBookSetting.RANK)i;
			}
		}
		return rank;
	}

	/// <summary>The rank's reward has been received.</summary>
	public void SetReceivedRank(Customer.CUSTOMER_ID customerId, CustomerCatBookSetting.RANK rank)
	{
		_GetInfo(customerId).IsAchieveClearedList[(int)rank] = ACHIEVE_RECEIVED;
		_Save();
	}

	/// <summary>The customer has been welcomed to the island.</summary>
	public bool HasWelcomeMessaged(Customer.CUSTOMER_ID customerId)
	{
		CustomerBookModel.Info info;
		return _Book.achievement.TryGetValue(_Key(customerId), out info) && info.hasWelcomed;
	}

	public void SetWelcomeMessaged(Customer.CUSTOMER_ID customerId)
	{
		_GetInfo(customerId).hasWelcomed = true;
		_Save();
	}

	/// <summary>The book appears on the island.</summary>
	public void ApperCustomerBook()
	{
		_Book.isUnlocked = true;
		_Save();
	}

	private static string _Key(Customer.CUSTOMER_ID customerId)
	{
		return ((int)customerId).ToString();
	}

	private CustomerBookModel.Info _GetInfo(Customer.CUSTOMER_ID customerId)
	{
		CustomerBookModel.Info info;
		if (!_Book.achievement.TryGetValue(_Key(customerId), out info))
		{
			info = new CustomerBookModel.Info();
			_Book.achievement.Add(_Key(customerId), info);
		}
		return info;
	}

	private void _Save()
	{
		PlayerPrefs.SetString(CUSTOMER_BOOK_KEY, JSONSerializer.Serialize(_Book));
	}
}
