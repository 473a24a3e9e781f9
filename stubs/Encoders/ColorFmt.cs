// Stand-in for the native encoders' input color format: only RGB32 (B, G, R, X bytes, rows top to bottom) is taken.
namespace melvimex {
    public enum ColorFmt {
        RGB32
    }
}
