/*
 * Reads the file as 16-bit samples, pads them with zeros to whole frames, and denoises each frame
 * in place with one state. It prints each frame's returned voice figure and writes back only the
 * original sample count.
 */
#:project ../src/ALBELOR.Audio.csproj
#:property AllowUnsafeBlocks=true
/// Denoises raw 16-bit little-endian mono 48 kHz PCM from args[0] into args[1].
using static ALBELOR.Audio.RNNoise;

var pcm = File.ReadAllBytes(args[0]);
int n = rnnoise_get_frame_size(), length = pcm.Length / 2;
// Rounds up to whole frames. For example, 1000 samples with n = 480 give (1000 + 479) / 480 * 480
// = 1440, and the extra 440 stay zero.
var samples = new short[(length + n - 1) / n * n];
var frame = new float[n];
Buffer.BlockCopy(pcm, 0, samples, 0, length * 2);
unsafe {
    var st = rnnoise_create(null);
    for (int at = 0; at < samples.Length; at += n) {
        for (int i = 0; i < n; i++) frame[i] = samples[at + i];
        fixed (float* p = frame) Console.WriteLine($"frame {at / n}: voice {rnnoise_process_frame(st, p, p):F3}");
        for (int i = 0; i < n; i++) samples[at + i] = (short)frame[i];
    }
    rnnoise_destroy(st);
}
// Copying just length samples drops the padding, so the output is as long as the input.
Buffer.BlockCopy(samples, 0, pcm, 0, length * 2);
File.WriteAllBytes(args[1], pcm);
