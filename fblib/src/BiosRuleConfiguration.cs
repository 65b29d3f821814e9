/*
 * Holds a BIOS part number and version as strings, both starting empty rather than null.
 */
using System;

namespace fblib
{
    public class BiosRuleConfiguration
    {
        public BiosRuleConfiguration()
        {
            PartNumber = string.Empty;
            Version = string.Empty;
        }

        public string PartNumber { get; set; }
        public string Version{ get; set; }
    }
}
