/*
 * Consumable gold packs. Each subclass fixes a base amount, a bonus amount, a store id, a shop
 * icon and a price value, and buying credits the player with both amounts together.
 */
using DB.Progress;

namespace DB.IAP.Products
{
	public abstract class Gold : ConsumableProduct
	{
		public readonly int count;
		public readonly int addCount;
		public readonly string shopIcon;

		protected Gold(int count,int addCount,string storeId,string unifyName,string shopIcon,float value) : base(storeId, unifyName,value){
			this.count = count;
			this.addCount = addCount;
			this.shopIcon = shopIcon;
		}

		public override void BuyAction ()
		{
            // Example: Gold_2 adds 700 + 150 = 850 gold. This override does not call
            // base.BuyAction, so the callback passed to BuyRequest is not run from here.
            PlayerState.AddGold ((count+addCount));
		}
	}

	public class Gold_1 : Gold{
		public Gold_1()
			:base(300,0,"gold_set_1","Gold.Set_1","icon.gold.1",4)
		{
		}

	}
	public class Gold_2 : Gold{
		public Gold_2()
			:base(700,150,"gold_set_2","Gold.Set_2","icon.gold.2",9)
		{
		}
			
	}
	public class Gold_3 : Gold{
		public Gold_3()
			:base(1500,700,"gold_set_3","Gold.Set_3","icon.gold.3",20)
		{
		}
	}

	public class Gold_4 : Gold{
		public Gold_4()
			:base(2500,1000,"gold_set_4","Gold.Set_4","icon.gold.4",25)
		{
		}

	}
	public class Gold_5 : Gold{
		public Gold_5()
			:base(6000,4000,"gold_set_5","Gold.Set_5","icon.gold.5",64)
		{
		}
	}
	public class Gold_6 : Gold{
		public Gold_6()
			:base(14000,10000,"gold_set_6","Gold.Set_6","icon.gold.6",130)
		{
		}
	}

    /// <summary>
    /// Both sale variants grant the same 14000 + 10000 gold as Gold_6, under their own store ids
    /// and price values.
    /// </summary>
    public class Gold_6_Sale75 : Gold
    {
        public Gold_6_Sale75()
            : base(14000, 10000, "gold_set_6_sale75", "Gold.Set_6_Sale75", "icon.gold.6", 32)
        {
        }
    }

    public class Gold_6_Sale50 : Gold
    {
        public Gold_6_Sale50()
            : base(14000, 10000, "gold_set_6_sale50", "Gold.Set_6_Sale50", "icon.gold.6", 65)
        {
        }
    }
}
