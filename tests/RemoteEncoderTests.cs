/*
 * Runs each remote encoder kind against a real server process. withServer lets a job use a freshly
 * created server, disposes it, then polls until it stops answering, so no test leaves one running.
 * encode feeds ten all-zero frames of 64 by 48 video and matching stereo sound, and assertBegins
 * checks the leading bytes of each output.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Threading;
using melvimex.RemoteEncoder;
using Xunit;

namespace melvimex.Tests {
    public class RemoteEncoderTests {
        /// <summary>
        /// Runs once, before any test of this class uses Client.
        /// </summary>
        static RemoteEncoderTests() {
            Client.initialize();
        }

        [Fact]
        public void serverAnswersUntilDisposed() {
            withServer(() => Client.ensureConnection(new WmvRemoteEncoder()));
            // the handle of a server that has already exited disposes quietly
            withServer(() => { Thread.Sleep(200); Client.killServer(); });
        }

        [Fact]
        public void wmvEncodesAndIndexes() {
            var path = Path.Combine(Path.GetTempPath(), "remote-encoder-test.wmv");
            withServer(() => {
                var encoder = new WmvRemoteEncoder();
                encoder.setProfile(true, 64, 48, 333333, 500000, 30, true, 80, true, WM_AUDIO_FORMAT.WMA_128KBPS_48KHZ_STEREO);
                encode(encoder, path);
                encoder.createIndex(path);
                while (!encoder.createIndexPolling())
                    Thread.Sleep(100);
                Assert.True(encoder.isCreateIndexSucceeded());
            });
            assertBegins(path, 0x30, 0x26, 0xB2, 0x75, 0x8E, 0x66, 0xCF, 0x11);
        }

        [Fact]
        public void lfjtsEncodesH264AndAc3() {
            var path = Path.Combine(Path.GetTempPath(), "remote-encoder-test.h264");
            withServer(() => {
                var encoder = new LfjtsRemoteEncoder();
                encoder.setProfile(2000000, new[] { 1, 1 }, true);
                encode(encoder, path);
            });
            assertBegins(path, 0, 0, 0, 1);
            assertBegins(Path.ChangeExtension(path, ".ac3"), 0x0B, 0x77);
        }

        [Fact]
        public void mpeg2BDEncodesInterlacedMpeg2AndAc3() {
            var path = Path.Combine(Path.GetTempPath(), "remote-encoder-test.m2v");
            withServer(() => {
                var encoder = new Mpeg2BDRemoteEncoder();
                encoder.setProfile(64, 48, 30, 2000000, true, true);
                encode(encoder, path);
                // path is the .m2v file just written, so the folder below it cannot exist and end
                // must throw; the same encoder is reused for a second begin.
                encoder.begin(Path.Combine(path, "no-such-folder", "x.m2v"), 64, 48, 30, 2, 48000);
                Assert.Throws<InvalidOperationException>(() => encoder.end());
            });
            assertBegins(path, 0, 0, 1, 0xB3);
            assertBegins(Path.ChangeExtension(path, ".ac3"), 0x0B, 0x77);
        }

        // Returns once the server is gone: under Mono a pipe client also reaches a server about to quit.
        private static void withServer(Action job) {
            using (Client.createServer()) {
                job();
                Thread.Sleep(200);
            }
            // Up to 50 tries 100 ms apart, about 5 s: a RemotingException means nothing answers
            // any more, while each success waits and tries again.
            for (int i = 0; 50 > i; ++i) {
                try {
                    Client.ensureConnection(new WmvRemoteEncoder());
                } catch (RemotingException) {
                    return;
                }
                Thread.Sleep(100);
            }
            Assert.True(false, "the server still answers after its Dispose");
        }

        private static void encode(IRemoteEncoder encoder, string path) {
            // Buffer sizes below follow these values: 64 * 48 * 4 = 12288 bytes per frame, and
            // 1600 samples per channel (48000 / 30) times 2 channels times 2 bytes = 6400; each
            // frame advances 333333 in 100-nanosecond units.
            encoder.begin(path, 64, 48, 30, 2, 48000);
            Assert.Equal(ColorFmt.RGB32, encoder.getInputVideoColorFormat());
            for (int frame = 0; 10 > frame; ++frame) {
                encoder.writeVideo(new byte[64 * 48 * 4], frame * 333333L);
                encoder.writeAudio(new byte[1600 * 2 * 2], frame * 333333L);
            }
            encoder.end();
        }

        private static void assertBegins(string path, params byte[] head) {
            // Take keeps only the first head.Length bytes, so a shorter file gives a shorter
            // sequence and fails too.
            Assert.Equal(head, File.ReadAllBytes(path).Take(head.Length));
        }
    }
}
