using System.Runtime.InteropServices;

namespace ALBELOR.Audio {
    /// Public methods defined within rnnoise.h
    public partial class RNNoise {
        /// <summary>
        /// The name has no extension, so .NET adds the platform's own prefix and suffix when it
        /// probes for the native library.
        /// </summary>
        const string libName = "librnnoise";

        /// <summary>
        /// Gives the byte count to allocate before calling rnnoise_init.
        /// </summary>
        [DllImport(libName)]
        public static extern int rnnoise_get_size();

        /// <summary>
        /// Every buffer given to rnnoise_process_frame must hold exactly this many samples.
        /// </summary>
        [DllImport(libName)]
        public static extern int rnnoise_get_frame_size();

        /// <summary>
        /// Initializes caller-owned memory in place, which must be at least rnnoise_get_size()
        /// bytes; unlike rnnoise_create, nothing is allocated, so the caller keeps ownership of
        /// that memory.
        /// </summary>
        [DllImport(libName)]
        public unsafe static extern int rnnoise_init(DenoiseState *st, RNNModel *model);

        /// Allocate and initialize a denoise stream instance. The returned pointer shall be opaque and point
        /// to a memory area allocated with malloc().
        [DllImport(libName)]
        public unsafe static extern DenoiseState *rnnoise_create(RNNModel *model);

        /// Frees a denoise stream instance
        [DllImport(libName)]
        public unsafe static extern void rnnoise_destroy(DenoiseState *st);

        /// Processes a chunk of FRAME_SIZE samples.
        /// 
        /// @param in Buffer containing input signal
        /// @param out Buffer containing output signal
        /// 
        /// @returns A float value corresponding to the voice activity detection (VAD) probability of the frame. 0 is noise and 1 is voice.
        [DllImport(libName)]
        public unsafe static extern float rnnoise_process_frame(DenoiseState *st, float *@out, float *@in);


        //RNNModel 
        /// Load a model from a memory buffer.
        /// \param[in] ptr Pointer to the buffer holding the model data
        /// \param[in] len Length of the buffer in bytes
        /// \retval Returns a pointer to the model structure, or NULL on failure.
        [DllImport(libName)]
        public unsafe static extern RNNModel *rnnoise_model_from_buffer(void *ptr, int len);

        /// Free the model.
        /// \param[in,out] model Model to be deallocated
        [DllImport(libName)]
        public unsafe static extern void rnnoise_model_free(RNNModel *model);

        //DenoiseState
        [DllImport(libName)]
        public static extern int rnnoise_get_nb_bands();

        /// <summary>
        /// Gives the element count the caller needs before reading the pitch buffers through a raw
        /// pointer.
        /// </summary>
        [DllImport(libName)]
        public static extern int rnnoise_get_pitch_buf_size();

        [DllImport(libName)]
        public unsafe static extern float rnnoise_get_last_gain(DenoiseState *state);

        [DllImport(libName)]
        public unsafe static extern int rnnoise_get_last_period(DenoiseState *state);

        /// <summary>
        /// The returned pointer points into the state's memory, so it is valid only until that
        /// state is destroyed, and reading it copies nothing.
        /// </summary>
        [DllImport(libName)]
        public unsafe static extern float *rnnoise_get_lastg(DenoiseState *state);

        [DllImport(libName)]
        public unsafe static extern float *rnnoise_get_delayed_Ex(DenoiseState *state);

        [DllImport(libName)]
        public unsafe static extern float *rnnoise_get_delayed_Ep(DenoiseState *state);

        [DllImport(libName)]
        public unsafe static extern float *rnnoise_get_delayed_Exp(DenoiseState *state);

        [DllImport(libName)]
        public unsafe static extern float *rnnoise_get_analysis_mem(DenoiseState *state);

        [DllImport(libName)]
        public unsafe static extern float *rnnoise_get_synthesis_mem(DenoiseState *state);

        [DllImport(libName)]
        public unsafe static extern float *rnnoise_get_pitch_enh_buf(DenoiseState *state);

        [DllImport(libName)]
        public unsafe static extern float *rnnoise_get_pitch_buf(DenoiseState *state);

    }
}
