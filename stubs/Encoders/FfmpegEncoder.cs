// Shared part of the stand-ins for the native encoder wrappers: collects raw frames and sound in temporary files
// and hands the encoding to ffmpeg.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using static System.FormattableString;

namespace melvimex {
    public abstract class FfmpegEncoder : IDisposable {
        protected bool has_video, has_audio;
        private string output_path, video_path, audio_path, video_input, audio_input;

        public void begin(string output_path, int src_width, int src_height, double src_fps, int src_num_channel, int src_freq) {
            Dispose();
            this.output_path = output_path;
            video_path = Path.GetTempFileName();
            audio_path = Path.GetTempFileName();
            video_input = Invariant($" -f rawvideo -pix_fmt bgra -s {src_width}x{src_height} -r {src_fps} -i \"{video_path}\"");
            audio_input = Invariant($" -f s16le -ac {src_num_channel} -ar {src_freq} -i \"{audio_path}\"");
        }

        public ColorFmt getInputVideoColorFormat() {
            return ColorFmt.RGB32;
        }

        public void writeVideo(byte[] buf, long sample_time) {
            append(video_path, buf);
        }

        public void writeAudio(byte[] buf, long time_stamp) {
            append(audio_path, buf);
        }

        public void end() {
            try {
                var ffmpeg = start("-y -v error" + (has_video ? video_input : "") + (has_audio ? audio_input : "") + outputArgs(output_path));
                var error = ffmpeg.StandardError.ReadToEnd();
                ffmpeg.WaitForExit();
                if (0 != ffmpeg.ExitCode)
                    throw new InvalidOperationException("ffmpeg failed: " + error.Trim().Split('\n').Last());
            } finally {
                Dispose();
            }
        }

        public void Dispose() {
            foreach (var path in new[] { video_path, audio_path })
                if (null != path)
                    File.Delete(path);
            video_path = audio_path = null;
        }

        protected abstract string outputArgs(string output_path);

        protected static Process start(string args) {
            return Process.Start(new ProcessStartInfo("ffmpeg", args) { UseShellExecute = false, RedirectStandardError = true });
        }

        private static void append(string path, byte[] buf) {
            using (var file = new FileStream(path, FileMode.Append))
                file.Write(buf, 0, buf.Length);
        }
    }
}
