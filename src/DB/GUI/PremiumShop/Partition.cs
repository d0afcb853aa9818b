using UnityEngine;
using LanteTra.UI;
using LanteTra;
using Rect = LanteTra.UI.Rect;

namespace DB.GUI.PremiumShop
{
	/// <summary>
	/// Раздел в магазине
	/// </summary>
	public class Partition : Rect
	{
		/// <summary>
		/// Ссылка на домашний магаз
		/// </summary>
		public readonly Shop ownerShop;
		/// <summary>
		/// Идентификатор раздела
		/// </summary>
		public readonly ShopPartition partitionID;

		/// <summary>
		/// Инциализирующий конструктор для создания наследников от раздела
		/// </summary>
		public Partition(Shop owner, ShopPartition partitionID)
		{
			this.ownerShop = owner;
			// A partition fills its owner shop's area, and sections switch by being hidden and
			// shown rather than recreated.
			this.Style("width:100%;height:100%;");
			this.partitionID = partitionID;
		}

		/// <summary>
		/// Действия с разделом при отключении
		/// </summary>
		public virtual void Deactivation()
		{
			this.Hide();
		}

		/// <summary>
		/// Действия с разделом при включении
		/// </summary>
		public virtual void Activation()
		{
			this.Show();
			// Each activation logs one premShop "show" event under the section name. Sections not
			// listed here log nothing.
			switch(this.partitionID)
			{
				case ShopPartition.gold:
				Metrics.LogEvent("premShop", new MetricEventParam("gold", "show"));
				break;
				case ShopPartition.chests:
				Metrics.LogEvent("premShop", new MetricEventParam("chest", "show"));
				break;
			case ShopPartition.resources:
				Metrics.LogEvent("premShop", new MetricEventParam("resources", "show"));
				break;
			case ShopPartition.silver:
				Metrics.LogEvent("premShop", new MetricEventParam("silver", "show"));
				break;
			case ShopPartition.silverConverter:
				Metrics.LogEvent("premShop", new MetricEventParam("silverConverter", "show"));
				break;
			}
		}
	}
}
