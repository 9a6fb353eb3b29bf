/*
 * Enumerates three axis planes, XY, YZ and XZ, numbered 0 to 2.
 */
namespace FoW {
    public enum FogOfWarPlane {
        XY = 0, YZ = 1, XZ = 2
    }
}
