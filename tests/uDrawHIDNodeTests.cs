/*
 * Tests the uDrawHID node through the example's Wire, which gives every pin a fresh spread. Each
 * test builds a raw report of byte values and passes it to the HID Input pin as a string. It then
 * evaluates the node once and reads slice 0 of the named output pins. xUnit makes a new instance
 * for each test, so no node or pin state carries over between tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

using VVVV.Nodes;
using VVVV.PluginInterfaces.V2;
using VVVV.Utils.VMath;
using Xunit;

namespace uDrawHIDTests
{
    public class uDrawHIDNodeTests
    {
        private readonly uDrawHIDNode node = new uDrawHIDNode();
        private readonly Dictionary<string, object> pins;

        public uDrawHIDNodeTests()
        {
            // The field initializer runs before this constructor, so the node already exists when
            // Wire sets its pin fields.
            pins = uDrawHIDExample.Program.Wire(node);
        }

        // Evaluates a report of the given length whose bytes are zero but for the given ones.
        private void Evaluate(int length, params (int index, int value)[] bytes)
        {
            var report = new byte[length];
            // Latin-1 maps each byte 0 to 255 to exactly one char, so the string is as long as the
            // report and keeps every byte value.
            foreach (var (index, value) in bytes)
                report[index] = (byte)value;
            ((ISpread<string>)pins["HID Input"])[0] = Encoding.Latin1.GetString(report);
            node.Evaluate(1);
        }

        /// <summary>
        /// Reports default to 28 bytes, the length the test below calls a report of 28 chars.
        /// </summary>
        private void Evaluate(params (int index, int value)[] bytes) => Evaluate(28, bytes);

        /// <summary>
        /// T must match the pin's element type: casting, for example, a float pin's spread to
        /// ISpread&lt;int&gt; throws.
        /// </summary>
        private T Pin<T>(string name) => ((ISpread<T>)pins[name])[0];

        [Fact]
        public void DecodesEveryOutputOfAReport()
        {
            Evaluate((1, 5), (2, 18), (3, 2), (12, 201), (13, 51), (14, 255), (16, 3), (17, 2), (18, 192), (19, 28),
                     (21, 2), (22, 245), (23, 1), (24, 13), (25, 2));

            Assert.Equal(new[] { "Position: (0.5, 0.5)", "Touch Type: 3", "Pen Pressure: 1", "MultiTouch Distance: 0.2",
                                 "MultiTouch Angle: 10", "DPad: 3", "Buttons: 1 0 1 0", "Additional Buttons: 0 1 1",
                                 "Accelerometer: (0.5, 0.25, 0.75)" }, uDrawHIDExample.Program.Outputs(pins));

            // Only byte 2 is set here, and all three additional buttons read 0, so they follow the
            // latest report.
            Evaluate((2, 4));
            Assert.Contains("Additional Buttons: 0 0 0", uDrawHIDExample.Program.Outputs(pins));
        }

        [Fact]
        public void TouchTypeIsNothingPenEraserOrMultitouch()
        {
            Evaluate((12, 128));
            Assert.Equal(1, Pin<int>("Touch Type"));
            Evaluate((12, 64));
            Assert.Equal(2, Pin<int>("Touch Type"));
            Evaluate((12, 0));
            Assert.Equal(0, Pin<int>("Touch Type"));

            Evaluate((12, 255), (13, 255));
            Assert.Equal(3, Pin<int>("Touch Type"));
            Assert.Equal(1f, Pin<float>("MultiTouch Distance"));
            Assert.Equal(64f, Pin<float>("MultiTouch Angle"));
        }

        [Fact]
        public void DPadFifteenIsNoneAndOtherDirectionsOneMore()
        {
            Evaluate((3, 15));
            Assert.Equal(0, Pin<int>("DPad"));
            Evaluate((3, 0));
            Assert.Equal(1, Pin<int>("DPad"));
        }

        [Fact]
        public void AReportNotOf28CharsLeavesEveryOutput()
        {
            Evaluate((1, 15), (3, 4), (12, 128), (14, 200), (16, 1), (19, 5), (22, 255));
            var before = uDrawHIDExample.Program.Outputs(pins).ToList();

            // A 27-byte report is expected to leave every output exactly as the previous
            // evaluation left it.
            Evaluate(27);

            Assert.Equal(before, uDrawHIDExample.Program.Outputs(pins));
        }

        [Fact]
        public void PositionIsOnlySetOnTheTablet()
        {
            Evaluate((16, 3), (18, 192), (17, 2), (19, 28));
            // This second report differs in bytes 16 to 19, yet Position is expected to keep the
            // first report's value.
            Evaluate((16, 255), (18, 255), (17, 1), (19, 244));
            Assert.Equal(new Vector2D(0.5, 0.5), Pin<Vector2D>("Position"));
        }

        [Fact]
        public void AccelerometerIsClampedToZeroToOne()
        {
            Evaluate((20, 0), (21, 0), (22, 255), (23, 255), (24, 236), (25, 1));
            Assert.Equal(new Vector3D(0, 1, 0), Pin<Vector3D>("Accelerometer"));
        }
    }
}
