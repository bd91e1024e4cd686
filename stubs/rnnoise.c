/* Stand-in for librnnoise, the neural-network denoiser that src/RNNoise.cs binds: no network, no
 * weights; each band gets a gain from its energy over a fixed noise floor. */
#include <stdlib.h>
#include <string.h>

#define FRAME_SIZE 480
#define NB_BANDS 22
#define PITCH_BUF_SIZE 1728
#define HISTORY (PITCH_BUF_SIZE - FRAME_SIZE)
#define NOISE_FLOOR 1e5f /* the mean band energy that gets a gain of 0.5 */
#define BAND(i) ((i) * NB_BANDS / FRAME_SIZE)

typedef struct { const void *data; } RNNModel;

typedef struct {
    RNNModel *model;
    float analysis_mem[FRAME_SIZE], synthesis_mem[FRAME_SIZE];
    float pitch_buf[PITCH_BUF_SIZE], pitch_enh_buf[PITCH_BUF_SIZE];
    float last_gain;
    int last_period;
    float lastg[NB_BANDS], delayed_Ex[NB_BANDS], delayed_Ep[NB_BANDS], delayed_Exp[NB_BANDS];
} DenoiseState;

int rnnoise_get_size(void) { return sizeof(DenoiseState); }
int rnnoise_get_frame_size(void) { return FRAME_SIZE; }
int rnnoise_get_nb_bands(void) { return NB_BANDS; }
int rnnoise_get_pitch_buf_size(void) { return PITCH_BUF_SIZE; }

int rnnoise_init(DenoiseState *st, RNNModel *model) {
    memset(st, 0, sizeof *st);
    st->model = model;
    return 0;
}

DenoiseState *rnnoise_create(RNNModel *model) {
    DenoiseState *st = malloc(sizeof *st);
    if (st) rnnoise_init(st, model);
    return st;
}

void rnnoise_destroy(DenoiseState *st) { free(st); }

/* Keeps a frame in mem, and appends it to buf, dropping buf's oldest frame. */
static void keep(float *mem, float *buf, const float *frame) {
    memcpy(mem, frame, FRAME_SIZE * sizeof *buf);
    memmove(buf, buf + FRAME_SIZE, HISTORY * sizeof *buf);
    memcpy(buf + HISTORY, frame, FRAME_SIZE * sizeof *buf);
}

float rnnoise_process_frame(DenoiseState *st, float *out, const float *in) {
    float E[NB_BANDS] = {0}, sum = 0, voiced = 0, best = 0;
    int n[NB_BANDS] = {0};
    const float *x = st->pitch_buf + HISTORY;
    for (int i = 0; i < FRAME_SIZE; i++) {
        E[BAND(i)] += in[i] * in[i];
        n[BAND(i)]++;
    }
    for (int b = 0; b < NB_BANDS; b++) {
        E[b] /= n[b];
        st->lastg[b] = E[b] / (E[b] + NOISE_FLOOR);
        sum += E[b];
        voiced += E[b] * st->lastg[b];
        st->delayed_Exp[b] = st->delayed_Ep[b];
        st->delayed_Ep[b] = st->delayed_Ex[b];
        st->delayed_Ex[b] = E[b];
    }
    keep(st->analysis_mem, st->pitch_buf, in);
    st->last_period = 0;
    for (int lag = 1; lag <= HISTORY; lag++) {
        float c = 0;
        for (int i = 0; i < FRAME_SIZE; i++) c += x[i] * x[i - lag];
        if (c > best) best = c, st->last_period = lag;
    }
    for (int i = 0; i < FRAME_SIZE; i++) out[i] = st->lastg[BAND(i)] * in[i];
    keep(st->synthesis_mem, st->pitch_enh_buf, out);
    return st->last_gain = sum > 0 ? voiced / sum : 0;
}

RNNModel *rnnoise_model_from_buffer(const void *ptr, int len) {
    RNNModel *model = ptr && len > 0 ? malloc(sizeof *model) : NULL;
    if (model) model->data = ptr;
    return model;
}

void rnnoise_model_free(RNNModel *model) { free(model); }

/* The state's figures: its values, or pointers into it. */
#define GETTER(type, name) type rnnoise_get_##name(DenoiseState *st) { return st->name; }
GETTER(float, last_gain) GETTER(int, last_period) GETTER(float *, lastg)
GETTER(float *, delayed_Ex) GETTER(float *, delayed_Ep) GETTER(float *, delayed_Exp)
GETTER(float *, analysis_mem) GETTER(float *, synthesis_mem)
GETTER(float *, pitch_buf) GETTER(float *, pitch_enh_buf)
