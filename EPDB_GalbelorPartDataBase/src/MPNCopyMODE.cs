namespace EPDB_GalbelorPartDataBase
{
    /// <summary>
    /// What copying a PN does with its MPNs: nothing, attach the source's accepted MPNs, or attach
    /// new copies of them.
    /// </summary>
    public enum MPNCopyMODE
    {
        None,
        Copy,
        CopyNew,
    }
}
