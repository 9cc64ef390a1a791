using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace ET9300Utilities
{
    /// <summary>
    /// Handles the NetworkInterface and exposes grealty simplefied get of the network information.
    /// </summary>
    public class NetworkcardHandler
    {
        /// <summary>
        /// The internal NetworkInterface for the actual handling.
        /// </summary>
        private NetworkInterface _Nic;

        /// <summary>
        /// Exposed proetry of the internal network interface
        /// </summary>
        public NetworkInterface Nic
        {
            get
            {
                return _Nic;
            }
        }

        /// <summary>
        /// Instantiates a new network card handler based on a network interface object.
        /// </summary>
        /// <param name="nic">NetworkInterface: the interface that was enumerated from the network.</param>
        public NetworkcardHandler(NetworkInterface nic)
        {
            _Nic = nic;
        }

        /// <summary>
        /// Get a humanreadable name of the internal network interface.
        /// </summary>
        /// <returns>string: the name representation of the network card</returns>
        public override string ToString()
        {
            // Name is preferred, then Id; the base ToString, which returns the type name, is only
            // a last resort.
            if (!string.IsNullOrEmpty(_Nic.Name))
            {
                return _Nic.Name;
            }
            else if (!string.IsNullOrEmpty(_Nic.Id))
            {
                return _Nic.Id;
            }
            else
            {
                return base.ToString();
            }
        }

        /// <summary>
        /// Get all networkcards that are currently available on the system.
        /// </summary>
        /// <returns>All vallid networkcards that are currently available on the system.</returns>
        public static List<NetworkcardHandler> GetNetworkcards()
        {
            List<NetworkcardHandler> list = new List<NetworkcardHandler>();
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            foreach(NetworkInterface nic in nics)
            {
                // Only adapters reported as Ethernet are kept, so wireless, loopback and tunnel
                // adapters are left out regardless of their state.
                if(nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                {
                    list.Add(new NetworkcardHandler(nic));
                }
            }
            return list;
        }

    }
}
