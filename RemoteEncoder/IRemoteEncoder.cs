/*
 * Encoder contract: begin with output path and source format, write timed video and audio buffers,
 * then end.
 */
namespace melvimex.RemoteEncoder {
    public interface IRemoteEncoder {
        void begin(string output_path, int src_width, int src_height, double src_fps, int src_num_channel, int src_freq);
        void end();
        ColorFmt getInputVideoColorFormat();
        void writeVideo(byte[] buf, long sample_time);
        void writeAudio(byte[] buf, long time_stamp);
    }
}
