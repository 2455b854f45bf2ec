// Starts the gateway stand-in on its own: it prints the port to open and then sends each line
// typed as a packet towards the program ("<type> <data hex> [<optional hex>]"); an empty line ends.
using System;
using System.Linq;

namespace GatewayStandIn
{
    internal static class Program
    {
        private static void Main()
        {
            using (Gateway gateway = new Gateway { AppDescription = "GATEWAY STAND-IN", ChipID = 0x01020304, BaseID = 0xFF800000 })
            {
                Console.WriteLine("Gateway stand-in on " + gateway.PortName);
                string line;
                while (!string.IsNullOrEmpty(line = Console.ReadLine()))
                {
                    string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    gateway.Send(byte.Parse(parts[0]), Convert.FromHexString(parts.ElementAtOrDefault(1) ?? ""), Convert.FromHexString(parts.ElementAtOrDefault(2) ?? ""));
                }
            }
        }
    }
}
