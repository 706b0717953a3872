/*
 * Platform contract for a Bluetooth LE link. Callers connect, send string data and disconnect.
 * Connection progress arrives through events carrying a BluetoothLE.ConnectionState, and separate
 * events report finding several MoonBoards or none.
 */
using System;

namespace IxdeTia
{
    public interface IBluetoothLE
    {
        event EventHandler DidConnect;
        event EventHandler<BluetoothLE.ConnectionState> DidFailToConnect;
        event EventHandler<BluetoothLE.ConnectionState> DidDisconnect;
        event EventHandler<BluetoothLE.ConnectionState> StateChanged;
        event EventHandler FoundMutipleMoonBoards;
        event EventHandler DidNotFindPeripheral;
        bool IsConnected { get; set; }
        BluetoothLE.ConnectionState State { get; set; }

        void SendData(string data);
        void Connect();
        void Disconnect();
    }
}
