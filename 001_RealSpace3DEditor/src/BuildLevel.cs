namespace RealSpace3DEditor
{
    /// <summary>
    /// Stored as RS3D_ActiveBuild. The listener reads -1 as "no mobile build", so the desktop
    /// value is -1 and only the mobile one counts as a mobile build.
    /// </summary>
    public enum BuildLevel : int
    {
        x86 = -1,
        x64 = 1,
    }
}
