/*
 * Decodes a 28-character uDraw tablet HID report into vvvv output pins for pen position, touch
 * type, pressure, multitouch distance and angle, D-pad, buttons and tilt. Each character becomes
 * one byte, and values are read from fixed byte offsets. Only slice 0 of the input is read, and
 * each output keeps its last value whenever a report is skipped.
 */
using System;
using System.Linq;
using System.Text;

using VVVV.PluginInterfaces.V1;
using VVVV.PluginInterfaces.V2;

using VVVV.Utils.VColor;
using VVVV.Utils.VMath;


/*
 * 
 * Reading  uDraw Tablet PS3 Controller Device 
 * 
 */

namespace VVVV.Nodes
{
	[PluginInfo(Name = "uDrawHID", Category = "Devices", Help = "Decodes HID Messages from uDraw PS3 controller", Tags = "")]
	public class uDrawHIDNode : IPluginEvaluate
	{
		#region fields & pins
		/// <summary>
		/// Carries the raw report as a string, one character per byte.
		/// </summary>
		[Input("HID Input",DefaultString="")]            
		IDiffSpread<string> FInput;
		[Output("Position")]
		ISpread<Vector2D> FOutputPosition;
        [Output("Touch Type")]
        ISpread<int> FOutputTouchType;
        [Output("Pen Pressure")]
        ISpread<float> FOutputPenPressure;
        [Output("MultiTouch Distance")]
        ISpread<float> FOutputMultiTouchDistance;
        [Output("MultiTouch Angle")]
        ISpread<float> FOutputMultiTouchAngle;
        [Output("DPad")]
        ISpread<int> FOutputDPad;
        [Output("Buttons")]
        ISpread<int> FOutputButtons;
        [Output("Additional Buttons")]
        ISpread<int> FOutputAddButtons;
        [Output("Accelerometer")]
        ISpread<Vector3D> FOutputAccelerometer;
        
        /// <summary>
        /// Holds the bytes of the most recent accepted report and is replaced on every accepted
        /// frame.
        /// </summary>
        private byte[] input;
		#endregion fields & pins
        public void Evaluate(int SpreadMax)
        {
            // Any other length, including an empty string, leaves all outputs as they were on the
            // previous frame.
            if (FInput[0].Length == 28)
            {
                // Code page 28591 is Latin-1, which maps characters 0 to 255 to the byte of the
                // same value, so byte indices match character positions.
                input = Encoding.GetEncoding(28591).GetBytes(FInput[0]);

                // The high byte is at 16 and the low byte at 18. For example, 3 and 192 give 960,
                // which later scales to 0.5.
                int x = input[16] * 256 + input[18];
                // Y follows the same pattern, using bytes 17 and 19.
                int y = input[17] * 256 + input[19];

                // Position is only updated when x <= 1920 and y <= 1080, then scaled so 1920 by
                // 1080 maps to 1 by 1.
                if (x <= 1920 && y <= 1080)
                {
                    FOutputPosition[0] = new Vector2D(x / 1920.0f, y / 1080.0f);
                }

                // 64 -> eraser, 128 -> pen, >191 multitouch   
                if (input[12] == 64)
                    FOutputTouchType[0] = 2;
                else if (input[12] == 128)
                    FOutputTouchType[0] = 1; // pen
                else if (input[12] >= 191)
                {
                    // Checked after the 64 and 128 cases, so those values never reach here.
                    FOutputTouchType[0] = 3;
                    FOutputMultiTouchDistance[0] = input[13] / 255.0f;
                    // The angle is the byte's offset above 191: 191 gives 0 and 255 gives 64. The
                    // distance is byte 13 scaled from 0 to 255 into 0 to 1.
                    FOutputMultiTouchAngle[0] = input[12] - 191.0f;
                }
                else
                    FOutputTouchType[0] = 0; // nothing
           
                // 104 maps to 0 and 255 to 1. For example, 180 gives 76/151, about 0.50. Raw
                // values below 104 give negative pressure.
                FOutputPenPressure[0] = (input[14] - 104.0f) / (255.0f - 104.0f);

                // accelerometer
                FOutputAccelerometer[0] = new Vector3D(input[20] + input[21] << 8, 0, 0) - new Vector3D(0.5, 0.5, 0);

                // 15 means no direction, which gives 0. Other values are shifted up by one, so
                // direction 2 gives 3.
                if (input[3] == 15)
                {
                    FOutputDPad[0] = 0;
                }
                else
                {
                    FOutputDPad[0] = input[3] + 1;
                }


                // The four buttons are bits 0 to 3 of byte 1, each emitted as 0 or 1.
                FOutputButtons.SliceCount = 4;


                if ((input[1] & 1) > 0)
                    FOutputButtons[0] = 1;
                else
                    FOutputButtons[0] = 0;


                if ((input[1] & 2) > 0)
                    FOutputButtons[1] = 1;
                else
                    FOutputButtons[1] = 0;


                if ((input[1] & 4) > 0)
                    FOutputButtons[2] = 1;
                else
                    FOutputButtons[2] = 0;

                if ((input[1] & 8) > 0)
                    FOutputButtons[3] = 1;
                else
                    FOutputButtons[3] = 0;

                // The extra buttons are bits 0, 1 and 4 of byte 2.
                FOutputAddButtons.SliceCount = 3;

                if ((input[2] & 1) > 0)
                    FOutputAddButtons[0] = 1;
                else
                    FOutputAddButtons[0] = 0;


                if ((input[2] & 2) > 0)
                    FOutputAddButtons[1] = 1;
                else
                    FOutputAddButtons[1] = 0;


                if ((input[2] & 16) > 0)
                    FOutputAddButtons[2] = 1;
                else
                    FOutputAddButtons[2] = 0;
   

                // Direct decoding of HID messages for tablet flippage 
                float accelX = input[20] | input[21] << 8;

                // X-axis
                if (accelX < 490f) accelX = 490f;
                // Each axis is read low byte first and then clamped, so the normalized value stays
                // within 0 to 1. For example, 512 gives 22/44 = 0.5.
                if (accelX > 534f) accelX = 534f;

                // Y-axis
                float accelY = input[22] | input[23] << 8;

                if (accelY < 490f) accelY = 490f;
                if (accelY > 534f) accelY = 534f;

                // Z-axis
                float accelZ = input[24] | input[25] << 8;

                // Z uses the window 492 to 536, which is shifted by two from the X and Y window.
                if (accelZ < 492f) accelZ = 492f;
                if (accelZ > 536f) accelZ = 536f;

                // orientation: X pitch (+nose down; -nose up)
                //              Y roll (+left side down; -left side up)
                //              Z rotary axis (+clockwise; -counterclockwise)
                FOutputAccelerometer[0] = new Vector3D((accelX - 490f) / (534f - 490f),
                                                       (accelY - 490f) / (534f - 490f),
                                                       (accelZ - 492f) / (536f - 492f));
            }

        }
	}
}
