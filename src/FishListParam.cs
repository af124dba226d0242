/*
 * Holds the fish table as a serialized array of rows that is only read here, with no computation;
 * each value comes back exactly as the asset stored it.
 */
using System;
using UnityEngine;

/// <summary>
/// The fish of the fishing point (shipped as Resources/FishListParam.param): each fish's book number,
/// rarity, the baits it takes, its size range in cm, its swimming speeds, the experience it gives,
/// how it is drawn, its fights (FishFightParam names) and its three book goals.
/// </summary>
public class FishListParam : DataClassBase
{
	/// <summary>
	/// Unity fills the private fields because they are serialized, and the properties only have
	/// getters. Bait and FightTypes still hand back the stored arrays themselves, so a caller can
	/// change their elements.
	/// </summary>
	[Serializable]
	public class InnerClass
	{
		[SerializeField]
		private	int							m_Id;
		/// <summary>
		/// FishDictionaryDialog names each photo with this value and turns the button name back
		/// into it with Enum.TryParse. FishMover2 uses its ToString as the key of its FishMoveParam
		/// row.
		/// </summary>
		[SerializeField]
		private	ItemList					m_Name				= ItemList.NONE;
		[SerializeField]
		private	FishRare					m_Rare				= FishRare.E;
		[SerializeField]
		private	ItemList					[]m_Bait			= new ItemList[0];
		[SerializeField]
		private	int							m_MinSize;
		[SerializeField]
		private	int							m_MaxSize;
		/// <summary>
		/// FishMover2 draws its speed with Random.Range(MinSpeed, MaxSpeed), so 1 and 3 give a
		/// speed between 1 and 3. FishMover5 swims to the float at MinSpeed alone.
		/// </summary>
		[SerializeField]
		private	float						m_MinSpeed;
		[SerializeField]
		private	float						m_MaxSpeed;
		[SerializeField]
		private	int							m_Exp;
		[SerializeField]
		private	float						m_ImageScale		= 20f;
		[SerializeField]
		private	float						m_X_Scale			= 1f;
		[SerializeField]
		private	float						m_Y_Scale			= 1f;
		[SerializeField]
		private	float						m_DictionarySizeRate	= 1f;
		/// <summary>
		/// Each entry must match a FishFightParam row name exactly; GetParamByName returns null
		/// when none does.
		/// </summary>
		[SerializeField]
		private	string						[]m_FightTypes		= new string[0];
		/// <summary>
		/// Each goal is a type with its value kept as a string, and a goal left at NONE carries an
		/// empty value.
		/// </summary>
		[SerializeField]
		private	FishingAchievementType		m_Achieve1			= FishingAchievementType.NONE;
		[SerializeField]
		private	string						m_Achieve1Value		= string.Empty;
		[SerializeField]
		private	FishingAchievementType		m_Achieve2			= FishingAchievementType.NONE;
		[SerializeField]
		private	string						m_Achieve2Value		= string.Empty;
		[SerializeField]
		private	FishingAchievementType		m_Achieve3			= FishingAchievementType.NONE;
		[SerializeField]
		private	string						m_Achieve3Value		= string.Empty;

		//	Property.
		public	int							Id					{ get { return m_Id; } }
		public	ItemList					Name				{ get { return m_Name; } }
		public	FishRare					Rare				{ get { return m_Rare; } }
		public	ItemList[]					Bait				{ get { return m_Bait; } }
		public	int							MinSize				{ get { return m_MinSize; } }
		public	int							MaxSize				{ get { return m_MaxSize; } }
		public	float						MinSpeed			{ get { return m_MinSpeed; } }
		public	float						MaxSpeed			{ get { return m_MaxSpeed; } }
		public	int							Exp					{ get { return m_Exp; } }
		public	float						ImageScale			{ get { return m_ImageScale; } }
		public	float						X_Scale				{ get { return m_X_Scale; } }
		public	float						Y_Scale				{ get { return m_Y_Scale; } }
		public	float						DictionarySizeRate	{ get { return m_DictionarySizeRate; } }
		public	string[]					FightTypes			{ get { return m_FightTypes; } }
		public	FishingAchievementType		Achieve1			{ get { return m_Achieve1; } }
		public	string						Achieve1Value		{ get { return m_Achieve1Value; } }
		public	FishingAchievementType		Achieve2			{ get { return m_Achieve2; } }
		public	string						Achieve2Value		{ get { return m_Achieve2Value; } }
		public	FishingAchievementType		Achieve3			{ get { return m_Achieve3; } }
		public	string						Achieve3Value		{ get { return m_Achieve3Value; } }
	}

	/// <summary>
	/// The fish book lays the rows out in this order: index i goes to column i % 4, row i / 4, so
	/// index 5 sits at column 1, row 1.
	/// </summary>
	[SerializeField]
	private	InnerClass		[]m_Param = new InnerClass[0];

	public	InnerClass[] Param { get { return m_Param; } }
}
