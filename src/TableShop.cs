/*
 * Shop table: one row per shop item. Type is what the row grants (Size of it, as text so gold can
 * be big) and PriceType how it is paid: an ad, luby (Price), or cash through the store product ids
 * in the four Iap columns (Price in won, PriceUSD, PriceIOS shown by platform).
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TableShop
{
	public enum ERewardType
	{
		Gold,
		Luby,
		BlueStone,
		RemoveAds,
	}

	public enum EPriceType
	{
		Ads,
		BlueStone,
		Cash,
		Luby,
	}

	[Serializable]
	public class Param
	{
		public int Index;
		public bool Enable;
		public ERewardType Type;
		public EPriceType PriceType;
		public string Text;
		public string Icon;
		public string Size;
		public int Price;
		public float PriceUSD;
		public float PriceIOS;
		public string IapAOS;
		public string IapIOS;
		public string IapIOSAdv;
		public string IapOneStore;
	}

	public List<Param> m_list = new List<Param>();

	/// <summary>
	/// The row selling the store product sku in any store's column, or null.
	/// </summary>
	public Param FindIap(string sku)
	{
		if (string.IsNullOrEmpty(sku))
			return null;
		return m_list.Find(param => param.IapAOS == sku || param.IapIOS == sku || param.IapIOSAdv == sku || param.IapOneStore == sku);
	}
}
