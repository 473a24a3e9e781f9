/*
 * Server-side MPEG-2 encoder with Dolby audio and no container, wrapping a DShowMCEncoder;
 * setProfile fixes the codec settings, and the IRemoteEncoder members forward to it unchanged.
 */
using System;

namespace melvimex.RemoteEncoder {
    public sealed class Mpeg2BDRemoteEncoder : RemoteEncoderBase, IRemoteEncoder, IDisposable {
        private readonly DShowMCEncoder encoder = new DShowMCEncoder();
        public void Dispose() {
            encoder.Dispose();
        }

        public void setProfile(int width, int height, double fps, int bitrate, bool has_audio, bool? interlace) {
            encoder.setProfile(true, has_audio, 
                DShowMCEncoder.VideoCodecKind.MPEG2, DShowMCEncoder.AudioCodecKind.DOLBY, DShowMCEncoder.ContainerKind.NONE);
            // An fps of exactly 50 is passed as 60, while values such as 29.97 or 25 pass
            // unchanged; width, height and the nullable interlace flag go through as given.
            encoder.setProfileMPEG2(27, 2, DShowMCEncoder.Quality.BD, width, height, 50 == fps ? 60 : fps, interlace);
            // The bitrate is applied as constant bitrate after the MPEG-2 profile call.
            encoder.setProfileMPEG2CBR(bitrate);
            encoder.setProfileAC3(10);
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
