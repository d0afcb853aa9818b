/*
 * AR studio states numbered 1 (initing) to 4 (carPlaced); zero has no member.
 */
namespace DB.Environments.PhotoStudio
{
    public enum AR_Studio_State
    {
        initing = 1,
        planeDetecting = 2,
        carPositioning = 3,
        carPlaced = 4,
    }
}
