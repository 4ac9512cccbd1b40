/*
 * Travel modes; EnumToString maps each to its OpenRouteService profile name.
 */
namespace ORS
{
    public enum TransportProfile
    {
        DrivingCar,
        CyclingRegular,
        FootWalking
    }
}
