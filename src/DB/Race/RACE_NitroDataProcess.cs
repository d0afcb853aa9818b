/*
 * A delegate that takes a DriveNitrous by ref, so it can change the caller's value in place.
 */
namespace DB.Race
{
    public delegate void NitroDataProcess(ref DB.Cars.DriveNitrous obj);
}
