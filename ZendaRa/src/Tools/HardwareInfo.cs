/*
 * Reads hardware and host identifiers through WMI and SQL Server and turns them into short machine
 * keys for binding a licence to a machine. The workstation key combines the C: volume serial
 * number with the machine name. The server key is the network name that the SQL Server at a
 * connection string reports about itself. Both key builders swallow their own errors and fall back
 * to a fixed literal key, so callers get a non-empty string.
 */
#region

using System;
using System.Data.SqlClient;
using System.Management;

#endregion

namespace ZendaRa.Tools
{
    internal class HardwareInfo
    {
        public string GetCpuId()
        {
            string cpuId = string.Empty;

            try
            {
                var mc = new ManagementClass("win32_processor");
                var moc = mc.GetInstances();

                // Only the first processor instance is read, because the break ends the loop after
                // it; a missing processorID value throws when ToString is called.
                foreach (ManagementObject mo in moc)
                {
                    if (cpuId == "")
                    {
                        cpuId = mo.Properties["processorID"].Value.ToString();
                        break;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return cpuId;
        }

        public string GetMachineName()
        {
            return Environment.MachineName;
        }

        public string GetHddId(char Drive)
        {
            // Builds a WMI object path such as win32_logicaldisk.deviceid="C:" from the drive
            // letter; Get() fetches the object's properties before the serial is read.
            var disk = new ManagementObject(@"win32_logicaldisk.deviceid=""" + Drive.ToString() + @":""");
            disk.Get();
            return disk["VolumeSerialNumber"].ToString();
        }

        public string GetZenvoriaMachineKey()
        {
            return GetZenvoriaMachineKeyCore();
        }

        public string GetZenvoriaServerKey(string ConnectionString)
        {
            return GetZenvoriaServerKeyCore(ConnectionString);
        }

        private string GetZenvoriaMachineKeyCore()
        {
            string machineKey = "";

            try
            {
                string diskId = GetHddId('C');
                string machineId = Environment.MachineName;

                // Keeps the last five characters of the serial, or left-pads a shorter serial with
                // zeros; this five-character value is returned only when the check below fails.
                if (diskId.Length > 5)
                {
                    machineKey = diskId.Substring(diskId.Length - 5, 5);
                }
                else
                {
                    machineKey = diskId.PadLeft(5, '0');
                }

                if (machineId.Length < 5)
                {
                    machineId = machineId.PadLeft(5, '0');
                }
                else
                {
                    machineId = machineId.Substring(machineId.Length - 5, 5);
                }

                // When neither the raw serial nor the machine part is all zeros, the key becomes
                // the whole disk serial followed by the five-character machine part, e.g. serial
                // 1A2B3C4D and name PC1 give 1A2B3C4D00PC1.
                if (diskId != "00000" && machineId != "00000")
                {
                    machineKey = diskId + machineId;
                }
            }
            catch
            {
                //Returner bare standard key
            }
            // The key is shorter than four characters only when a WMI call threw inside the try,
            // since every other path yields at least five characters.
            if (machineKey.Length < 4)
                machineKey = "TRAK2R";

            return machineKey;
        }

        private static string GetZenvoriaServerKeyCore(string ConnectionString)
        {
            string machineKey = "";

            try
            {
                using (var serverConn = new SqlConnection(ConnectionString))
                {
                    serverConn.Open();

                    var cmd = new SqlCommand("EXEC xp_getnetname", serverConn);
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            machineKey = reader.GetString(0);
                        }
                    }

                    // Normalises the length: a name such as SRV1 becomes 00SRV1, and a name over
                    // 30 characters keeps its last 30. An empty read result is also padded, to
                    // 000000, so the default below applies only when an exception left the key
                    // empty.
                    if (machineKey.Length < 6)
                    {
                        machineKey = machineKey.PadLeft(6, '0');
                    }
                    else if (machineKey.Length > 30)
                    {
                        //Vi tager den sidste 30.

                        machineKey = machineKey.Substring(machineKey.Length - 30);
                    }
                }
            }
            catch
            {
            }

            if (machineKey == "")
                machineKey = "TRAK2R";

            return machineKey;
        }
    }
}
