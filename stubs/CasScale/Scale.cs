// Stand-in for the CAS scale library (CAScentre_DLL_printScale.Scale), a device and vendor library that
// can't be had here. A plain scale: it answers only at a loopback address (Open and every operation
// throw for another address, without sending anything on the network), keeps its PLU memory, and
// prints each operation as one line.
using System;
using System.Collections.Generic;
using System.Net;

namespace CAScentre_DLL_printScale
{
    public class Scale
    {
        private static readonly Dictionary<string, SortedDictionary<uint, string>> Memory = new Dictionary<string, SortedDictionary<uint, string>>();

        public string IP { get; set; }
        public int Type { get; set; }
        public int Port { get; set; }

        public uint pluDept, pluNumber, pluType, pluGroupCode, pluItemCode, pluFixedPrice, pluPrice, pluWeightTare,
            pluDatePack, pluTimePack, pluDateLife, pluTimeLife, pluNumberMsg, pluNumberLabel, pluNumberBarcode,
            pluDateCreate, pluTextNumber, pluSYmbol, pluExtPCS, pluExtOrigin, pluExtBar2, pluExtFixedWeight, pluLP16logoNumber;
        public string pluName1, pluName2, pluStrLogo, pluTextMessage;

        public void Open()
        {
            Console.WriteLine("CAS " + Reach() + ":" + Port + ": connected (type " + Type + ")");
        }

        public void Close()
        {
        }

        public void ClearPluAndMsg()
        {
            Memory[Reach()].Clear();
            Console.WriteLine("CAS " + IP + ": PLUs and messages cleared");
        }

        public void SendPlu()
        {
            var plu = $"PLU {pluNumber} dept {pluDept} \"{pluName1}\" price {pluPrice} item {pluItemCode} pack date {pluDatePack}";
            Memory[Reach()][pluNumber] = plu;
            Console.WriteLine("CAS " + IP + ": " + plu);
        }

        /// <summary>The scale's address when it is reachable; otherwise the operation fails.</summary>
        private string Reach()
        {
            IPAddress address;
            if (!IPAddress.TryParse(IP, out address) || !IPAddress.IsLoopback(address))
                throw new InvalidOperationException("CAS scale " + IP + " does not answer");
            if (!Memory.ContainsKey(IP))
                Memory[IP] = new SortedDictionary<uint, string>();
            return IP;
        }
    }
}
