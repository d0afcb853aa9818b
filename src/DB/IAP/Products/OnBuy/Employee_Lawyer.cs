/*
 * Buying the lawyer sets its progress flag, saves progress at once, then asks Employee to hire it
 * for the forever period with an empty result callback. The base completion callback runs last,
 * without waiting for the hire result.
 */
using UnityEngine;
using DB.Progress.Translates;
using DB.Progress;
using DB.Online;
using DB.Progress.Quests;

namespace DB.IAP.Products.OnBuy
{
	public class Employee_Lawyer : OneBuyProduct
	{
		public Employee_Lawyer():base("employee_lawyer","Employee."+((int)EmployeeID.lawyer),10)
		{
		}
		
		/**
		 * Покупка юриста
		 */
		public override void BuyAction ()
		{		
			Debug.Log ("## Купили авоката!");
			GameProgress.SetFlag(ProgressFlag.employee_lawyer);
			GameProgress.ForseSave ();
			Employee.Hire (EmployeeID.lawyer, EmployeeHirePeriod.foreaver, (bool s) => {

            });
			base.BuyAction ();
		}
	}
}
