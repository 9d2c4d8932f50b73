// Stand-in for the Shtrih-M scale driver (AddIn.DrvLPClass), a device and vendor library that can't be
// had here. A plain scale: it answers only at a loopback address (any other address fails without
// sending anything on the network), keeps its PLU memory, and prints each operation as one line.
using System;
using System.Collections.Generic;
using System.Net;

namespace AddIn
{
    public class DrvLPClass
    {
        private static readonly Dictionary<string, SortedDictionary<int, string>> Memory = new Dictionary<string, SortedDictionary<int, string>>();
        private string _connected;

        public int DeviceInterface { get; set; }
        public string LDRemoteHost { get; set; }
        public int Password { get; set; }

        /// <summary>The scale's PLU capacity.</summary>
        public int PLUCount { get; } = 100;

        public int PLUNumber { get; set; }
        public decimal Price { get; set; }
        public decimal Tare { get; set; }
        public int ItemCode { get; set; }
        public string NameFirst { get; set; }
        public string NameSecond { get; set; }
        public int ShelfLife { get; set; }
        public int GroupCode { get; set; }
        public int MessageNumber { get; set; }
        public int PictureNumber { get; set; }
        public string ROSTEST { get; set; }

        /// <summary>0 when connected; -1 when the host can't be reached.</summary>
        public int Connect()
        {
            IPAddress address;
            if (!IPAddress.TryParse(LDRemoteHost, out address) || !IPAddress.IsLoopback(address))
            {
                Console.WriteLine("ShtrihM " + LDRemoteHost + ": no connection");
                return -1;
            }
            _connected = LDRemoteHost;
            if (!Memory.ContainsKey(_connected))
                Memory[_connected] = new SortedDictionary<int, string>();
            Console.WriteLine("ShtrihM " + _connected + ": connected");
            return 0;
        }

        public int Disconnect()
        {
            if (_connected != null)
                Console.WriteLine("ShtrihM " + _connected + ": disconnected");
            _connected = null;
            return 0;
        }

        public int Beep() => _connected == null ? -1 : 0;

        public int DeletePLUData()
        {
            if (_connected == null || PLUNumber < 1 || PLUNumber > PLUCount) return -1;
            Memory[_connected].Remove(PLUNumber);
            Console.WriteLine("ShtrihM " + _connected + ": delete PLU " + PLUNumber);
            return 0;
        }

        public int SetPLUData()
        {
            if (_connected == null || PLUNumber < 1 || PLUNumber > PLUCount) return -1;
            var plu = $"PLU {PLUNumber} \"{NameFirst}\" price {Price:0.00} item {ItemCode} shelf life {ShelfLife}";
            Memory[_connected][PLUNumber] = plu;
            Console.WriteLine("ShtrihM " + _connected + ": " + plu);
            return 0;
        }
    }
}
