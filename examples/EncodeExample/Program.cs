// The host's part: starts the encoder server, encodes a generated clip through one remote encoder and stops the server.
using System;
using System.IO;
using System.Threading;
using melvimex.RemoteEncoder;

namespace melvimex.EncodeExample {
    class Program {
        const double fps = 30;
        const int num_channel = 2, freq = 48000;

        static int Main(string[] args) {
            int width = 0, height = 0, frames = 0;
            // Needs five arguments: a listed format (IndexOf gives -1 otherwise), the output path,
            // then positive integer width, height and frame count; else usage and exit code 1.
            if (5 != args.Length || 0 > Array.IndexOf(new[] { "wmv", "lfjts", "mpeg2bd" }, args[0])
                || !int.TryParse(args[2], out width) || !int.TryParse(args[3], out height) || !int.TryParse(args[4], out frames)
                || 0 >= width || 0 >= height || 0 >= frames) {
                Console.Error.WriteLine("usage: EncodeExample.exe wmv|lfjts|mpeg2bd OUTPUT WIDTH HEIGHT FRAMES");
                return 1;
            }
            // Resolved against this process's working directory before the path reaches the
            // encoder and FileInfo.
            var output_path = Path.GetFullPath(args[1]);
            using (Client.createServer()) {
                Client.initialize();
                IRemoteEncoder encoder;
                WmvRemoteEncoder wmv = null;
                if ("wmv" == args[0]) {
                    encoder = wmv = new WmvRemoteEncoder();
                    Client.ensureConnection(wmv);
                    // (long)(1e7 / fps) is 333333 at 30 fps, a frame length in 100-nanosecond
                    // units, the unit of the sample times below.
                    wmv.setProfile(true, width, height, (long)(1e7 / fps), 2000000, 30, false, 0, true, WM_AUDIO_FORMAT.WMA_128KBPS_48KHZ_STEREO);
                } else if ("lfjts" == args[0]) {
                    var lfjts = new LfjtsRemoteEncoder();
                    encoder = lfjts;
                    Client.ensureConnection(lfjts);
                    lfjts.setProfile(8000000, new[] { 4, 3 }, true);
                } else {
                    var mpeg2 = new Mpeg2BDRemoteEncoder();
                    encoder = mpeg2;
                    Client.ensureConnection(mpeg2);
                    mpeg2.setProfile(width, height, fps, 8000000, true, false);
                }
                encoder.begin(output_path, width, height, fps, num_channel, freq);
                // The fill below writes four bytes per pixel, matching only RGB32.
                if (ColorFmt.RGB32 != encoder.getInputVideoColorFormat())
                    throw new InvalidOperationException("unexpected input color format");
                var picture = new byte[width * height * 4];
                // At 48000 Hz and 30 fps a frame holds 1600 samples per channel: tone has 3200
                // interleaved shorts, sound 6400 bytes.
                var samples = (int)(freq / fps);
                var tone = new short[samples * num_channel];
                var sound = new byte[tone.Length * 2];
                for (int frame = 0; frames > frame; ++frame) {
                    // Byte 3 of each pixel is never written and stays 0; the byte casts wrap every
                    // 256 steps.
                    for (int i = 0; picture.Length > i; i += 4) {
                        int x = i / 4 % width, y = i / 4 / width;
                        picture[i] = (byte)(x + frame * 4);
                        picture[i + 1] = (byte)(y + frame * 2);
                        picture[i + 2] = (byte)(frame * 8);
                    }
                    for (int i = 0; tone.Length > i; ++i)
                        tone[i] = (short)(8000 * Math.Sin(2 * Math.PI * 440 * (frame * samples + i / num_channel) / freq));
                    Buffer.BlockCopy(tone, 0, sound, 0, sound.Length);
                    // Frame 3 at 30 fps gives 1000000, shared by picture and sound.
                    var time = (long)(frame * 1e7 / fps);
                    encoder.writeVideo(picture, time);
                    encoder.writeAudio(sound, time);
                }
                encoder.end();
                if (null != wmv) {
                    // Indexing runs only for WMV, after end; it is polled every 100 ms until done.
                    wmv.createIndex(output_path);
                    while (!wmv.createIndexPolling())
                        Thread.Sleep(100);
                    Console.WriteLine("index created: " + wmv.isCreateIndexSucceeded());
                }
                // WMV writes one file; the other formats are reported as video at output_path plus
                // audio beside it with extension .ac3.
                foreach (var path in null != wmv ? new[] { output_path } : new[] { output_path, Path.ChangeExtension(output_path, ".ac3") })
                    Console.WriteLine("{0}: {1} bytes", path, new FileInfo(path).Length);
            }
            return 0;
        }
    }
}
