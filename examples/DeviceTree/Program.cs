/*
 * Parses the JSON file named by the single argument into a Device tree, then walks it depth-first
 * and prints each device, indented two spaces per level, with the designation and designer of
 * every dock and enclosure recognizer that accepts it. Read builds each device and attaches its
 * children recursively through AddChild, so parent links are in place before Print runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using DaldeNor;
using Devices;

namespace DeviceTreeExample
{
    /// <summary>
    /// Reads a device tree from a JSON file and prints, for each device, the docks and enclosures
    /// that recognize it. A device is an object with instanceID, class (USB, NET, HDC, SYSTEM,
    /// MEDIA, DISKDRIVE or a GUID), name, hardwareIDs, removable and children.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: DeviceTree FILE.json");
                // Exit code 2 marks a wrong argument count.
                return 2;
            }

            using (var json = JsonDocument.Parse(File.ReadAllText(args[0])))
            {
                Print(Read(json.RootElement), 0);
            }

            return 0;
        }

        private static Device Read(JsonElement element)
        {
            var className = element.GetProperty("class").GetString();
            // A class such as "usb" maps to the field GUID_DEVCLASS_USB; a value with no such
            // field, such as a GUID string, falls through to Guid.Parse, which throws when it is
            // not a GUID.
            var classField = typeof(DeviceClasses).GetField("GUID_DEVCLASS_" + className.ToUpperInvariant());
            var device = new Device(
                element.GetProperty("instanceID").GetString(),
                classField != null ? (Guid)classField.GetValue(null) : Guid.Parse(className),
                element.TryGetProperty("name", out var name) ? name.GetString() : null,
                element.TryGetProperty("hardwareIDs", out var ids) ? ids.EnumerateArray().Select(id => id.GetString()).ToArray() : new string[0])
            {
                // A missing removable property counts as false.
                IsRemovable = element.TryGetProperty("removable", out var removable) && removable.GetBoolean()
            };

            if (element.TryGetProperty("children", out var children))
            {
                foreach (var child in children.EnumerateArray())
                {
                    device.AddChild(Read(child));
                }
            }

            return device;
        }

        private static void Print(Device device, int depth)
        {
            var matches = Recognizers.AllDocks.Concat(Recognizers.AllEnclosures)
                .Where(recognizer => recognizer.IsRecognized(device))
                .Select(recognizer => $"{recognizer.Designation} ({recognizer.Designer})");
            // A device with no name shows its instance ID, and one that no recognizer accepts
            // shows "-"; at depth 2 the line starts with four spaces.
            Console.WriteLine($"{new string(' ', depth * 2)}{device.DisplayName ?? device.InstanceID}: {string.Join(", ", matches.DefaultIfEmpty("-"))}");

            foreach (var child in device.Children)
            {
                Print(child, depth + 1);
            }
        }
    }
}
