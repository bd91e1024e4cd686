/*
 * xUnit tests for the native denoiser bindings. They use one 480-sample frame holding a
 * 96-sample-period tone, and a hundredfold quieter copy of it as noise. xUnit builds a fresh
 * instance per test, so each test gets its own state from the field initializer, and Dispose
 * releases it. Process writes into the shared output buffer and returns the frame's figure, which
 * later asserts compare with in-place runs and with the state's exposed buffers.
 */
using System;
using System.Linq;
using ALBELOR.Audio;
using Xunit;
using static ALBELOR.Audio.RNNoise;

public unsafe class RNNoiseTests : IDisposable {
    /// <summary>
    /// The angle i % 96 * π / 48 covers 0 to 2π every 96 samples, giving the period checked later.
    /// </summary>
    static readonly float[] Tone = Enumerable.Range(0, 480).Select(i => 8000 * MathF.Sin(i % 96 * MathF.PI / 48)).ToArray();
    static readonly float[] Noise = Tone.Select(x => x / 100).ToArray();
    readonly float[] output = new float[480];
    readonly DenoiseState* st = rnnoise_create(null);

    public void Dispose() => rnnoise_destroy(st);

    float Process(DenoiseState* state, float[] input) {
        // Output comes before input in the call order.
        fixed (float* i = input, o = output) return rnnoise_process_frame(state, o, i);
    }

    [Fact]
    public void Sizes() {
        Assert.Equal(480, rnnoise_get_frame_size());
        Assert.Equal(22, rnnoise_get_nb_bands());
        Assert.Equal(1728, rnnoise_get_pitch_buf_size());
        Assert.True(rnnoise_get_size() > 4 * 1728);
    }

    [Fact]
    public void StateIsCreatedOrClearedInCallerMemory() {
        // Filling the bytes with 1 means a zero gain can only come from init clearing them.
        fixed (byte* p = Enumerable.Repeat((byte)1, rnnoise_get_size()).ToArray()) {
            Assert.Equal(0, rnnoise_init((DenoiseState*)p, null));
            Assert.Equal(0, rnnoise_get_last_gain((DenoiseState*)p));
        }
    }

    [Fact]
    public void DenoiseDampsNoiseInPlaceAndSilenceGivesZero() {
        var inPlace = Noise.ToArray();
        Assert.True(Process(st, Noise) < 0.1f);
        fixed (float* p = inPlace) rnnoise_process_frame(st, p, p);
        Assert.Equal(output, inPlace);
        Assert.Equal(0, Process(st, new float[480]));
    }

    [Fact]
    public void ModelFromBufferDenoisesAndEmptyBufferGivesNull() {
        fixed (byte* p = new byte[64]) {
            Assert.True(rnnoise_model_from_buffer(p, 0) == null);
            var model = rnnoise_model_from_buffer(p, 64);
            var state = rnnoise_create(model);
            Assert.True(Process(state, Tone) > 0.9f);
            rnnoise_destroy(state);
            rnnoise_model_free(model);
        }
    }

    [Fact]
    public void FiguresFollowTheProcessedFrames() {
        for (int i = 0; i < 4; i++) Process(st, Tone);
        Assert.Equal(96, rnnoise_get_last_period(st));
        Process(st, new float[480]);
        Assert.Equal(Process(st, Noise), rnnoise_get_last_gain(st));
        Assert.Equal(output[1], rnnoise_get_lastg(st)[0] * Noise[1]);
        float ex = rnnoise_get_delayed_Ex(st)[0];
        Assert.True(rnnoise_get_delayed_Exp(st)[0] > ex && ex > rnnoise_get_delayed_Ep(st)[0]);
        Assert.Equal(Noise[9], rnnoise_get_analysis_mem(st)[9]);
        // The latest frame sits at the buffer's end: 1728 - 480 + 9 = 1257.
        Assert.Equal(Noise[9], rnnoise_get_pitch_buf(st)[1257]);
        Assert.Equal(output[9], rnnoise_get_synthesis_mem(st)[9]);
        Assert.Equal(output[9], rnnoise_get_pitch_enh_buf(st)[1257]);
    }
}
