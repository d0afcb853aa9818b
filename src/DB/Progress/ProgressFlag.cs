/*
 * Saved progress flag ids; _length is 85, above every id. Legacy names keep their old values, and
 * some current names share those values.
 */
namespace DB.Progress
{
    public enum ProgressFlag
    {
        __Legacy__careerStarted = 0,
        /// <summary>
        /// Alias: careerStarted and __Legacy__careerStarted are both 0.
        /// </summary>
        careerStarted = __Legacy__careerStarted,
        /// <summary>
        /// 8 is also partition_available_upgrade_config, and 13 is also craftingAvailable, so each
        /// pair is one flag value and cannot both be case labels in one switch.
        /// </summary>
        __Legacy__partition_available_upgrade_styling_paint = 8,
        __Legacy__partition_available_upgrade_styling_body = 9,
        __Legacy__partition_available_upgrade_styling_aero = 10,
        __Legacy__partition_available_upgrade_styling_wheels = 13,

        partition_available_character = 1,
        partition_available_upgrade = 2,
        partition_available_cars = 3,
        partition_available_online = 4,
        partition_available_storage = 5,
        partition_available_race = 6,
        partition_available_upgrade_styling = 7,

        partition_available_upgrade_config = 8,

        freeChestAvailable = 11,
        boostersUseAvailable = 12,
        
        craftingAvailable = 13,

        rouletteAvailable = 14,

        /// <summary>
        /// employee_lawyer to employee_organizer take 20 to 24, in the same order as EmployeeID 1
        /// to 5.
        /// </summary>
        employee_lawyer =20,
        employee_manager =21,
        employee_mechanic =22, 
        employee_refueler =23,
        employee_organizer =24,

        _length = 85
    }
}
