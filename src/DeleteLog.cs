/*
 * Holds device details and a list of deleted data entries, with no behaviour of its own.
 */
using System;
using System.Collections.Generic;

namespace FastestInstaDp
{
    public class DeleteLog
    {
        public string Model { get; set; }
        public string Manufacture { get; set; }
        public string DeviceName { get; set; }
        public string DeviceVersion { get; set; }
        public string DevicePlateform { get; set; }
        public string Phone { get; set; }
        public string DeviceType { get; set; }
        /// <summary>
        /// Defaults to the local time at which the object is created, unless it is set.
        /// </summary>
        public DateTime DeviceTime { get; set; } = DateTime.Now;
        public List<string> DeleteData { get; set; }
    }
}
