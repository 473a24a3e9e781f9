// Stand-in for the native wrapper over the DirectShow H.264, MPEG-2 and AC-3 encoders: encodes with ffmpeg
// into elementary streams, video at output_path and AC-3 beside it.
using System.IO;
using static System.FormattableString;

namespace melvimex {
    public sealed class DShowMCEncoder : FfmpegEncoder {
        public enum VideoCodecKind { H264, MPEG2 }
        public enum AudioCodecKind { DOLBY }
        public enum ContainerKind { NONE }
        public enum Quality { BD }

        private static readonly int[] ac3_kbps = { 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 384, 448, 512, 576, 640 };
        private VideoCodecKind video;
        private int bitrate, cpb_size, ac3_code, width, height;
        private string sar = "1/1";
        private double fps;
        private bool interlace;

        public void setProfile(bool has_video, bool has_audio, VideoCodecKind video, AudioCodecKind audio, ContainerKind container) {
            this.has_video = has_video;
            this.has_audio = has_audio;
            this.video = video;
        }

        public void setProfileH264(int unused_a, int unused_b, Quality unused_quality) { }

        public void setProfileH264CBR(int bitrate) {
            this.bitrate = bitrate;
        }

        public void setProfileH264CPBSize(int cpb_size) {
            this.cpb_size = cpb_size;
        }

        public void setProfileH264PAR(int x, int y) {
            sar = x + "/" + y;
        }

        public void setProfileMPEG2(int unused_a, int unused_b, Quality unused_quality, int width, int height, double fps, bool? interlace) {
            this.width = width;
            this.height = height;
            this.fps = fps;
            this.interlace = true == interlace;
        }

        public void setProfileMPEG2CBR(int bitrate) {
            this.bitrate = bitrate;
        }

        public void setProfileAC3(int code) {
            ac3_code = code;
        }

        protected override string outputArgs(string output_path) {
            var args = "";
            if (has_video && VideoCodecKind.H264 == video)
                args += Invariant($" -c:v libx264 -pix_fmt yuv420p -vf setsar={sar} -b:v {bitrate} -minrate {bitrate} -maxrate {bitrate} -bufsize {cpb_size * 8L} -x264-params nal-hrd=cbr -an -f h264 \"{output_path}\"");
            if (has_video && VideoCodecKind.MPEG2 == video)
                args += Invariant($" -c:v mpeg2video -pix_fmt yuv420p -s {width}x{height} -r {fps} -b:v {bitrate} -minrate {bitrate} -maxrate {bitrate} -bufsize {bitrate}{(interlace ? " -flags +ildct+ilme -top 1" : "")} -an -f mpeg2video \"{output_path}\"");
            if (has_audio)
                args += Invariant($" -c:a ac3 -b:a {ac3_kbps[ac3_code]}k -vn -f ac3 \"{Path.ChangeExtension(output_path, ".ac3")}\"");
            return args;
        }
    }
}
