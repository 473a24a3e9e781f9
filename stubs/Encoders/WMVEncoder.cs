// Stand-in for the native wrapper over the Windows Media Format SDK: encodes wmv2 + wmav2 in asf with ffmpeg.
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using static System.FormattableString;

namespace melvimex {
    public sealed class WMVEncoder : FfmpegEncoder {
        private static readonly Dictionary<WM_AUDIO_FORMAT, string> audio_args = new Dictionary<WM_AUDIO_FORMAT, string> {
            { WM_AUDIO_FORMAT.WMA_128KBPS_48KHZ_STEREO, "-b:a 128k -ar 48000 -ac 2" }
        };
        private string profile;
        private Process indexing;
        private string index_path;
        private bool index_succeeded;

        public void setProfile(bool has_video, int width, int height, long avg_time_per_frame, int bit_rate,
            int keyframe_freq, bool use_vbr, int quality, bool has_audio, WM_AUDIO_FORMAT audio_format) {
            this.has_video = has_video;
            this.has_audio = has_audio;
            var rate = use_vbr ? Invariant($"-q:v {31 - quality * 30 / 100}") : Invariant($"-b:v {bit_rate}");
            profile = Invariant($" -c:v wmv2 -pix_fmt yuv420p -s {width}x{height} -r {1e7 / avg_time_per_frame} -g {keyframe_freq} {rate}")
                + " -c:a wmav2 " + audio_args[audio_format];
        }

        protected override string outputArgs(string output_path) {
            return Invariant($"{profile} -f asf \"{output_path}\"");
        }

        public void createIndex(string file_path) {
            index_path = file_path;
            index_succeeded = false;
            indexing = start(Invariant($"-y -v error -i \"{file_path}\" -map 0 -c copy -f asf \"{file_path}.indexed\""));
        }

        public bool createIndexPolling() {
            if (null == indexing)
                return true;
            if (!indexing.HasExited)
                return false;
            indexing.WaitForExit();
            index_succeeded = 0 == indexing.ExitCode;
            indexing = null;
            if (index_succeeded) {
                File.Delete(index_path);
                File.Move(index_path + ".indexed", index_path);
            }
            return true;
        }

        public bool isCreateIndexSucceeded() {
            return index_succeeded;
        }
    }
}
