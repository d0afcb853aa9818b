/*
 * Six race stages numbered from 0 in declaration order, with opponentWite first.
 */
namespace DB.Environments
{
    public enum RaceState
    {
        opponentWite,
        tyreHeating,
        prepareToStart,
        witeStart,
        receInProgress,
        raceFinished,
    }
}
