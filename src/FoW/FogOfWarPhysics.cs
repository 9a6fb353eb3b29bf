/*
 * Enumerates three physics modes, None, Physics2D and Physics3D, numbered 0 to 2.
 */
namespace FoW {
    public enum FogOfWarPhysics {
        None = 0, Physics2D = 1, Physics3D = 2
    }
}
