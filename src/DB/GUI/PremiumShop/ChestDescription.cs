using UnityEngine;
using DB.Chest;
using System.Collections.Generic;

using DB.PremiumShop.Actions;
using DB.PremiumShop.Actions.Sales.Chests;

namespace DB.GUI.PremiumShop
{
	/// <summary>
	/// Описание сундука и его цена для магазина
	/// </summary>
	public class ChestDescription
	{
		/// <summary>
		/// Тип сундука
		/// </summary>
		public readonly ChestType type;
		/// <summary>
		/// Цена сундука
		/// </summary>
		public readonly int price;

		/// <summary>
		/// Скидка на сундук
		/// </summary>
		public readonly Sale sale;
		/// <summary>
		/// С учетом скидки
		/// </summary>
		public readonly int salePrice;

		private DB.Chest.Chest _chest;

		/// <summary>
		/// Возвращает сундук связанный с сегментом магазина
		/// </summary>
		/// <value>The chest.</value>
		public DB.Chest.Chest chest { get{ return _chest;} }

		/// <summary>
		/// Описание сундука и его цена для магазина
		/// </summary>
		/// <param name="type">Тип сундука</param>
		/// <param name="chestSales">Список скидок</param>
		public ChestDescription(ChestType type, List<IChestsSale> chestSales)
		{
			this.type = type;
			// Price comes from the chest rolled with the current global tier, so descriptions
			// built under different tiers can differ in price.
			this._chest = DB.Chest.Chest.Create(type, DB.Chest.Chest.GetChestSeed(), DB.Chest.Chest.globalChestTier);
			this.price = _chest.GetPrice();

			// The best sale wins. It starts at fullPrice and takes any larger Sale from the list,
			// so an empty list means no discount.
			Sale chestSale = Sale.fullPrice;
			foreach(IChestsSale s in chestSales)
			{
				Sale sn = s.CheckChestSale(type);
				
				if(sn > chestSale)
					chestSale = sn;
			}
			sale = chestSale;

			if(sale != Sale.fullPrice)
				salePrice = (int)(price * ((100 - (int)sale) / 100f) + 0.5f);
			else
				salePrice = price;

		}

		/// <summary>
		/// Обновляет содержимое сундука
		/// </summary>
		public void RenewChest()
		{
			// This makes a new chest with a fresh seed but keeps price and salePrice as computed
			// in the constructor.
			this._chest = DB.Chest.Chest.Create(type, DB.Chest.Chest.GetChestSeed(), DB.Chest.Chest.globalChestTier);
		}
	}
}
