/*
 * Buying the manager sets its progress flag and saves it before requesting a forever hire, whose
 * result is ignored. The base completion callback then runs.
 */
using DB.Online;
using DB.Progress;

namespace DB.IAP.Products.OnBuy
{
    public class Employee_Manager : OneBuyProduct
    {
        public Employee_Manager() : base("employee_manager", "Employee." + ((int)EmployeeID.manager), 10)
        {

        }

        public override void BuyAction()
        {
            GameProgress.SetFlag(ProgressFlag.employee_manager);
            GameProgress.ForseSave();
            Employee.Hire(EmployeeID.manager, EmployeeHirePeriod.foreaver, (bool s) =>
            {
            });
            base.BuyAction();
        }
    }
}
