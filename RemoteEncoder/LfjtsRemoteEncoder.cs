/*
 * Server-side H.264 encoder with Dolby audio and no container, reached by clients through a proxy;
 * setProfile configures the wrapped DShowMCEncoder, and the other members forward straight to it.
 */
using System;

namespace melvimex.RemoteEncoder {
    public sealed class LfjtsRemoteEncoder : RemoteEncoderBase, IRemoteEncoder, IDisposable {
        /// <summary>
        /// Created with the object; because Program registers this type as a singleton, every
        /// client shares this one encoder.
        /// </summary>
        private readonly DShowMCEncoder encoder = new DShowMCEncoder();
        public void Dispose() {
            encoder.Dispose();
        }

        public void setProfile(int video_bitrate, int[] par, bool has_audio) {
            encoder.setProfile(true, has_audio,
                DShowMCEncoder.VideoCodecKind.H264, DShowMCEncoder.AudioCodecKind.DOLBY, DShowMCEncoder.ContainerKind.NONE);
            encoder.setProfileH264(14, 0, DShowMCEncoder.Quality.BD);
            encoder.setProfileH264CBR(video_bitrate);
            encoder.setProfileH264CPBSize(2187500);
            // A null par skips the aspect-ratio call; otherwise par needs at least two elements,
            // and the first two are passed in order.
            if(null != par)
                encoder.setProfileH264PAR(par[0], par[1]);
            encoder.setProfileAC3(12);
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
        #endregion
    }
}
