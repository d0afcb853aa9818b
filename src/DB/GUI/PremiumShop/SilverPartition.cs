/*
 * Fills the shop's silver partition with three silver lots in a row, centred at -0.305, 0 and
 * +0.305 screen heights and all 0.042 screen heights from the top.
 */
using LanteTra.UI;
using DB.PremiumShop.Actions;
// using DB.PremiumShop.Actions.Sales.Silver; (no such namespace in this version)

namespace DB.GUI.PremiumShop
{
    public class SilverPartition : Partition
    {
        public SilverPartition(
            Shop owner
            )
            : base(owner, ShopPartition.silver)
        {
            CreateLots();
        }

        void CreateLots()
        {
            // Neighbouring lots are 0.305sh apart, slightly more than each lot's 0.2855sh width,
            // which leaves a small gap between cards.
            var s_mid = 0.305f;
            var m_top = 0.042f;

            var ls50K = new SilverLot(SilverLotIndex.silver_50K).AppendTo(this);
            ls50K.center = new ScreenHeight(-s_mid);
            ls50K.top = new ScreenHeight(m_top);

            var ls200K = new SilverLot(SilverLotIndex.silver_200K).AppendTo(this);
            ls200K.center = new ScreenHeight(0f);
            ls200K.top = new ScreenHeight(m_top);

            var ls1M = new SilverLot(SilverLotIndex.silver_1M).AppendTo(this);
            ls1M.center = new ScreenHeight(s_mid);
            ls1M.top = new ScreenHeight(m_top);
        }

        void ShowLots()
        {
        }
    }
}
