using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

using VVVV.Nodes;
using VVVV.PluginInterfaces.V2;

/*
 * 
 * Does vvvv's part for the uDrawHID node: reads one HID report a line, as hex bytes, and prints
 * the outputs that the node computes for it.
 * 
 */

namespace uDrawHIDExample
{
    public static class Program
    {
        // Gives each [Input]/[Output] field of the node a spread of its element type, as vvvv does,
        // an input starting at its DefaultString, and returns the pins by name.
        public static Dictionary<string, object> Wire(IPluginEvaluate node)
        {
            var pins = new Dictionary<string, object>();
            foreach (var field in node.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var input = field.GetCustomAttribute<InputAttribute>();
                var output = field.GetCustomAttribute<OutputAttribute>();
                if (input == null && output == null)
                    continue;
                var spread = Activator.CreateInstance(typeof(Spread<>).MakeGenericType(field.FieldType.GetGenericArguments()));
                if (input != null && spread is ISpread<string> text)
                    text[0] = input.DefaultString;
                field.SetValue(node, spread);
                pins[input != null ? input.Name : output.Name] = spread;
            }
            return pins;
        }

        // One line for each output pin: its name and all its slices.
        public static IEnumerable<string> Outputs(Dictionary<string, object> pins)
        {
            foreach (var pin in pins.Where(p => p.Key != "HID Input"))
            {
                dynamic spread = pin.Value;
                var slices = new List<string>();
                for (int i = 0; i < spread.SliceCount; i++)
                    slices.Add(Convert.ToString(spread[i], System.Globalization.CultureInfo.InvariantCulture));
                yield return pin.Key + ": " + string.Join(" ", slices);
            }
        }

        public static void Main()
        {
            var node = new uDrawHIDNode();
            var pins = Wire(node);
            var input = (ISpread<string>)pins["HID Input"];
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                input[0] = Encoding.Latin1.GetString(Convert.FromHexString(line.Replace(" ", "")));
                node.Evaluate(1);
                Console.WriteLine(string.Join(Environment.NewLine, Outputs(pins)));
                Console.WriteLine();
            }
        }
    }
}
