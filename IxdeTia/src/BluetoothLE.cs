/*
 * Holds the fixed BLE identifiers for two kinds of board service, hands them out as lazily built
 * shared lists, and turns a connection state into a message for the user. ServiceUuids and RxUuids
 * each pair one RBL entry with one ADA entry in the same order, so index 0 is the RBL UUID and
 * index 1 the ADA UUID in both lists. GetMessageForState is a plain lookup with a generic fallback
 * text.
 */
using System.Collections.Generic;
using IxdeTia.Extensions;

namespace IxdeTia
{
    public class BluetoothLE
    {
        public const string RBL_SERVICE_UUID = "713D0000-503E-4C75-BA94-3148F18D941E";
        const string RBL_CHAR_RX_UUID = "713D0003-503E-4C75-BA94-3148F18D941E";

        public const string ADA_SERVICE_UUID = "6E400001-B5A3-F393-E0A9-E50E24DCCA9E";
        const string ADA_CHAR_TX_UUID = "6E400002-B5A3-F393-E0A9-E50E24DCCA9E";

        /// <summary>
        /// Both lists start out null and are built by their property on first read, then kept for
        /// the life of the process.
        /// </summary>
        static List<string> serviceUuids;
        static List<string> rxUuids;


        public const int BluetoothConnectionTimeout = 10;

        public enum ConnectionState
        {
            Unknown, Resetting, Unsupported, Unauthorized, PoweredOff, PoweredOn, Disconnected, ApplicationRegistrationFailed
        }

        /// <summary>
        /// Every read after the first returns the same List instance, so an entry a caller adds or
        /// removes is seen by all later readers.
        /// </summary>
        public static List<string> RxUuids
        {
            get
            {
                if (rxUuids.IsNull())
                {
                    rxUuids = new List<string>();
                    rxUuids.Add(RBL_CHAR_RX_UUID);
                    rxUuids.Add(ADA_CHAR_TX_UUID);
                }

                return rxUuids;
            }
        }

        public static List<string> ServiceUuids
        {
            get
            {
                if (serviceUuids.IsNull())
                {
                    serviceUuids = new List<string>();
                    serviceUuids.Add(RBL_SERVICE_UUID);
                    serviceUuids.Add(ADA_SERVICE_UUID);
                }

                return serviceUuids;
            }
        }

        public static string GetMessageForState(ConnectionState state)
        {
            // Unknown and Resetting have no case of their own and keep this text, as does any
            // value outside the enum.
            var message = "Unknown state";
            switch (state)
            {
                case ConnectionState.PoweredOn:
                    message = "Bluetooth is currently powered on.";
                    break;
                case ConnectionState.Unsupported:
                    message = "The platform or hardware does not support Bluetooth Low Energy.";
                    break;
                case ConnectionState.Unauthorized:
                    message = "The application is not authorized to use Bluetooth Low Energy.";
                    break;
                case ConnectionState.PoweredOff:
                    message = "Bluetooth is currently powered off.";
                    break;
                case ConnectionState.ApplicationRegistrationFailed:
                    message = "Unable to start scanning, please disable and re-enable your Bluetooth and try again. If this fails restart the App and/or your device.";
                    break;
                case ConnectionState.Disconnected:
                    // This state's text comes from TextResources; the other states use fixed
                    // English literals.
                    message = TextResources.MessageBluetoothLEDisconnected;
                    break;
                default:
                    break;
            }

            return message;
        }

    }
}
