namespace Braletor.BRITETIX.Core {
    /// @cond
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class TGSPTransConditionMacroDefs {
    }
    /// @endcond
}
