/*
 * Server-side Windows Media encoder that forwards every call, including profile setup and index
 * creation, to a wrapped WMVEncoder, so that a client proxy can drive it across the IPC channel.
 */
using System;

namespace melvimex.RemoteEncoder {
    public sealed class WmvRemoteEncoder : RemoteEncoderBase, IDisposable, IRemoteEncoder {
        /// <summary>
        /// One encoder per object; as a registered singleton, the server shares it among all
        /// clients, and Dispose passes on to it.
        /// </summary>
        private readonly WMVEncoder encoder = new WMVEncoder();
        public void Dispose() {
            encoder.Dispose();
        }

        #region IRemoteEncoder メンバ

        public void begin(string output_path, int src_width, int src_height, double src_fps, int src_num_channel, int src_freq) {
            encoder.begin(output_path, src_width, src_height, src_fps, src_num_channel, src_freq);
        }
        public void end() {
            encoder.end();
        }

        public ColorFmt getInputVideoColorFormat() {
            return encoder.getInputVideoColorFormat();
        }

        public void writeVideo(byte[] buf, long sample_time) {
            encoder.writeVideo(buf, sample_time);
        }

        public void writeAudio(byte[] buf, long time_stamp) {
            encoder.writeAudio(buf, time_stamp);
        }

        public void setProfile(bool has_video, int width, int height, long avg_time_per_frame, int bit_rate,
            int keyframe_freq, bool use_vbr, int quality, bool has_audio, WM_AUDIO_FORMAT audio_format) {
            encoder.setProfile(has_video, width, height, avg_time_per_frame, bit_rate,
            keyframe_freq, use_vbr, quality, has_audio, audio_format);
        }

        public void createIndex(string file_path) {
            encoder.createIndex(file_path);
        }
        /// <summary>
        /// Index creation is split into a start call, a polling call and a success check, each
        /// forwarded as is with its result returned unchanged.
        /// </summary>
        public bool createIndexPolling() {
            return encoder.createIndexPolling();
        }
        public bool isCreateIndexSucceeded() {
            return encoder.isCreateIndexSucceeded();
        }
        #endregion
    }
}
