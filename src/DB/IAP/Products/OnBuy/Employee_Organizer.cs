/*
 * Buying the organizer sets its progress flag and saves it before requesting a forever hire, whose
 * result is ignored. The base completion callback then runs.
 */
using DB.Online;
using DB.Progress;

namespace DB.IAP.Products.OnBuy
{
    public class Employee_Organizer : OneBuyProduct
    {
        public Employee_Organizer() : base("employee_organizer", "Employee." + ((int)EmployeeID.organizer), 10)
        {

        }

        public override void BuyAction()
        {
            GameProgress.SetFlag(ProgressFlag.employee_organizer);
            GameProgress.ForseSave();
            Employee.Hire(EmployeeID.organizer, EmployeeHirePeriod.foreaver, (bool s) =>
            {
            });
            base.BuyAction();
        }
    }
}
