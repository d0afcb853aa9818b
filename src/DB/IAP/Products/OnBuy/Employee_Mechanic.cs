/*
 * Buying the mechanic sets its progress flag and saves it before requesting a forever hire, whose
 * result is ignored. The base completion callback then runs.
 */
using DB.Online;
using DB.Progress;

namespace DB.IAP.Products.OnBuy
{
    public class Employee_Mechanic : OneBuyProduct
    {
        public Employee_Mechanic() : base("employee_mechanic", "Employee." + ((int)EmployeeID.mechanic), 10)
        {

        }

        public override void BuyAction()
        {
            GameProgress.SetFlag(ProgressFlag.employee_mechanic);
            GameProgress.ForseSave();
            Employee.Hire(EmployeeID.mechanic, EmployeeHirePeriod.foreaver, (bool s) =>
            {
            });
            base.BuyAction();
        }
    }
}
