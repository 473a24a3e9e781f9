// Stand-in for the Windows Media audio formats: each member names a WMA bit rate, sample rate and channel count.
namespace melvimex {
    public enum WM_AUDIO_FORMAT {
        WMA_128KBPS_48KHZ_STEREO
    }
}
