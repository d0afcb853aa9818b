namespace DB.Race
{
    /// <summary>
    /// The race phases run 0 to 10 in order; undefined is -1 and is not the default.
    /// </summary>
    public enum RaceState
    {
        undefined = -1,
        waitPlayerConnectiong = 0,
        /// <summary>
        /// The name the online GUI uses for waitPlayerConnectiong: the race waits for the opponent.
        /// </summary>
        wait = waitPlayerConnectiong,
        mapLoading = 1,
        preparing = 2,
        tireHeating = 3,
        tireHeatingEnded = 4,
        startPrepare = 5,
        classicStartProcess = 6,
        rollonStartProcess = 7,
        folstart = 8,
        inProgress  =9,
        ended = 10,

        /// <summary>
        /// The script states sit at 20 to 24, apart from the phase values.
        /// </summary>
        script_1 = 20,
        script_2 = 21,
        script_3 = 22,
        script_4 = 23,
        script_5 = 24
    }
}
