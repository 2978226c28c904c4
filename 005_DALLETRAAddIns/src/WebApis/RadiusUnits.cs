/*
 * Distance units in which a radius can be expressed.
 */
namespace DALLETRA.AddIns.WebApis {
    public enum RadiusUnits {
        Kilometres,
        Miles,
    }
}
