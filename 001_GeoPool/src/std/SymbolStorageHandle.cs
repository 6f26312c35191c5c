namespace std
{
    /// <summary>
    /// Native map from symbol element id to symbol handle. Opaque: CALMELIOWriter keeps the managed
    /// table beside it.
    /// </summary>
    internal struct SymbolStorageHandle
    {
    }
}
