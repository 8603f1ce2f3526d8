/*
 * Runs one job chosen by the first argument. args prints how ArgCollection reads each name.
 * telemetry sets the enabling registry value, submits one event and prints the log files that
 * appeared. storage places disks and volumes in DeviceTable, starts StorageInfoService and prints
 * its disks before and after the last disk departs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppTelemetry;
using Devices;
using Microsoft.AppCenter;
using Microsoft.Win32;
using RocketHelpers;
using StorageInfo;

namespace ConsoleExample
{
    /// <summary>
    /// Runs one job, chosen by the first argument, with the input given after it.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // The when clauses demand each job's minimum arguments. For example, "telemetry 1" has
            // only two, so it falls to the usage text and exit code 2.
            switch (args.FirstOrDefault())
            {
                case "args" when args.Length >= 2:
                    // The names are split on commas, so "a,b" gives two names. The arguments after
                    // them are what ArgCollection reads.
                    return Args(args[1].Split(','), args.Skip(2).ToArray());
                case "telemetry" when args.Length >= 3:
                    return TelemetryJob(args[1], args[2], args.Skip(3));
                case "storage" when args.Length >= 2:
                    return Storage(args.Skip(1));
                default:
                    Console.Error.WriteLine("usage: Console.exe args NAME[,NAME...] [ARGUMENT...]");
                    Console.Error.WriteLine("       Console.exe telemetry ISENABLED EVENT [PROPERTY=VALUE...]");
                    Console.Error.WriteLine("       Console.exe storage disk=NAME,SIZE_GB[,ro] [volume=DRIVE...] [disk=...]");
                    return 2;
            }
        }

        /// <summary>
        /// What ArgCollection answers for each name, over the arguments given.
        /// </summary>
        private static int Args(string[] names, string[] arguments)
        {
            var collection = new ArgCollection(arguments);
            foreach (var name in names)
            {
                Console.WriteLine($"{name}: HasSwitch = {collection.HasSwitch(name)}, TryGetParameter = {collection.TryGetParameter(name) ?? "(null)"}");
            }

            return 0;
        }

        /// <summary>
        /// Sets IsEnabled under HKCU\Software\ConsoleExample\Telemetry, starts Telemetry with that
        /// key and submits the event with its properties.
        /// </summary>
        private static int TelemetryJob(string isEnabled, string eventName, IEnumerable<string> properties)
        {
            var key = Registry.CurrentUser.CreateSubKey(@"Software\ConsoleExample\Telemetry");
            // int.Parse throws on text such as "yes", which ends the job with an exception.
            key.SetValue("IsEnabled", int.Parse(isEnabled), RegistryValueKind.DWord);

            // Only .json files new to the log folder after the submit are counted as sent.
            var before = LogFiles();
            Telemetry.Start("console-example", key);
            var telemetryEvent = Telemetry.Event(eventName);
            // The limit of 2 keeps later equals signs in the value: "k=a=b" gives k and "a=b". A
            // lone "k" gets an empty value.
            foreach (var property in properties.Select(p => p.Split(new[] { '=' }, 2)))
            {
                telemetryEvent = telemetryEvent.SetProperty(property[0], property.Length > 1 ? property[1] : "");
            }

            telemetryEvent.Submit();

            var written = LogFiles().Except(before).ToList();
            Console.WriteLine($"Logs go to {AppCenter.LogFolder}");
            Console.WriteLine(written.Count == 0 ? "Nothing was sent." : "Sent: " + string.Join(", ", written));
            written.ForEach(file => Console.WriteLine(File.ReadAllText(file)));
            return 0;
        }

        /// <summary>
        /// A missing folder gives no files.
        /// </summary>
        private static string[] LogFiles() =>
            Directory.Exists(AppCenter.LogFolder) ? Directory.GetFiles(AppCenter.LogFolder, "*.json") : new string[0];

        /// <summary>
        /// Puts the disks and their volumes into the stand-in device table, starts the service and
        /// prints what it tracks; then the last disk departs and it prints again.
        /// </summary>
        private static int Storage(IEnumerable<string> items)
        {
            var disks = new List<DeviceInterface>();
            var volumes = new List<DeviceInterface>();
            foreach (var item in items.Select(i => i.Split(new[] { '=' }, 2)))
            {
                if (item[0] == "disk")
                {
                    var fields = item[1].Split(',');
                    // The count of disks so far numbers each disk: the second gets \1 and device
                    // number 1. The size is in GiB, so "2.5" gives 2.5 × 2^30 = 2684354560 bytes.
                    // Any field equal to "ro", the name included, makes the disk read-only.
                    var device = new Device(@"USBSTOR\DISK&PROD_" + fields[0] + @"\" + disks.Count, DeviceClasses.GUID_DEVCLASS_DISKDRIVE, fields[0])
                    {
                        Disk = new DiskState { DeviceNumber = disks.Count, Size = (long)(double.Parse(fields[1]) * (1L << 30)), IsReadOnly = fields.Contains("ro") }
                    };
                    // Starts empty so the volumes that follow can append to it.
                    device.Properties[PropertyKeys.DEVPKEY_Device_RemovalRelations] = new string[0];
                    disks.Add(new DeviceInterface(DeviceInterfaceClasses.GUID_DEVINTERFACE_DISK, @"\\?\disk#" + fields[0] + "#" + disks.Count, device));
                }
                else if (item[0] == "volume" && disks.Count > 0)
                {
                    // A volume belongs to the disk listed last before it. A volume given before
                    // any disk is skipped.
                    var disk = disks.Last().Device;
                    // Shares the disk's DiskState, and its drive path gains a backslash: "E:"
                    // gives "E:\".
                    var volume = new Device(@"STORAGE\VOLUME\" + volumes.Count, Guid.Empty, "Volume " + item[1]) { Disk = disk.Disk, DrivePath = item[1] + @"\" };
                    var relations = (string[])disk.Properties[PropertyKeys.DEVPKEY_Device_RemovalRelations];
                    // Appends the volume's instance ID to its disk's removal relations.
                    disk.Properties[PropertyKeys.DEVPKEY_Device_RemovalRelations] = relations.Concat(new[] { volume.InstanceID }).ToArray();
                    volumes.Add(new DeviceInterface(DeviceInterfaceClasses.GUID_DEVINTERFACE_VOLUME, @"\\?\volume#" + volumes.Count, volume));
                }
            }

            // Everything arrives before the service starts, so Start finds it present.
            disks.Concat(volumes).ToList().ForEach(DeviceTable.Arrive);
            using (var service = new StorageInfoService())
            {
                service.Start();
                Print(service);
                if (disks.Count > 0)
                {
                    Console.WriteLine($"-- {disks.Last().DisplayName} departs");
                    // Only the disk departs; its volumes stay in the table.
                    DeviceTable.Depart(disks.Last());
                    Print(service);
                }
            }

            return 0;
        }

        private static void Print(IStorageInfoService service)
        {
            foreach (var disk in service.DiskInfos)
            {
                var volumes = string.Join(", ", disk.RelatedVolumes.Select(v => v.DisplayName));
                // A disk with no related volumes prints "none".
                Console.WriteLine($"Disk {disk.DeviceNumber} {disk.DisplayName}: {disk.Capacity} bytes, ready {disk.IsReady}, read-only {disk.IsReadOnly}, volumes: {(volumes.Length == 0 ? "none" : volumes)}");
            }
        }
    }
}
