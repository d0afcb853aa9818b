/*
 * Buying the refueler sets its progress flag and saves it before requesting a forever hire, whose
 * result is ignored. The base completion callback then runs.
 */
using DB.Online;
using DB.Progress;

namespace DB.IAP.Products.OnBuy
{
    public class Employee_Refueler : OneBuyProduct
    {
        public Employee_Refueler() : base("employee_refuiler", "Employee." + ((int)EmployeeID.refueler), 10)
        {

        }

        public override void BuyAction()
        {
            GameProgress.SetFlag(ProgressFlag.employee_refueler);
            GameProgress.ForseSave();
            Employee.Hire(EmployeeID.refueler, EmployeeHirePeriod.foreaver, (bool s) =>
            {
            });
            base.BuyAction();
        }
    }
}
