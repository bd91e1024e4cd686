namespace ALBELOR.Audio {
    /// A denoise state, opaque in C: callers only hold pointers to it.
    public struct DenoiseState { }

    /// A model, opaque in C: callers only hold pointers to it.
    public struct RNNModel { }
}
