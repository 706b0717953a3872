// Stand-in for Mono.Android's Android.Bluetooth / Android.Bluetooth.LE (and Android.OS.ParcelUuid): the radio simulates ONE wall.
// The simulated wall is Android.Bluetooth.SimulatedWall: it advertises the Nordic UART service, takes writes on its RX
// characteristic, prints each whole LED message ("wall LEDs: l#...#") and keeps it in SimulatedWall.Messages for tests.
// Radio callbacks arrive a few ms later on thread-pool threads, as Android's binder threads deliver them.
namespace Android.Bluetooth
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Android.Bluetooth.LE;
    using Android.Content;

    /// <summary>The simulated wall (not an Android type): the one BLE peripheral this radio can see.</summary>
    public static class SimulatedWall
    {
        public const string Name = "IxdeTia wall";
        public const string Address = "C0:FF:EE:00:00:01";
        public const string ServiceUuid = "6E400001-B5A3-F393-E0A9-E50E24DCCA9E";
        public const string RxUuid = "6E400002-B5A3-F393-E0A9-E50E24DCCA9E";
        public const string TxUuid = "6E400003-B5A3-F393-E0A9-E50E24DCCA9E";

        /// <summary>Every whole message the wall received, in order (lock it while reading from another thread).</summary>
        public static readonly List<string> Messages = new List<string>();

        static readonly StringBuilder buffer = new StringBuilder();
        internal static readonly BluetoothDevice Device = new BluetoothDevice(Name, Address);

        /// <summary>The advertisement as a radio delivers it (62 bytes): flags, the 128-bit service UUID (little-endian), the name.</summary>
        internal static byte[] Advertisement()
        {
            var uuid = Enumerable.Range(0, 16).Select(i => Convert.ToByte(ServiceUuid.Replace("-", "").Substring(i * 2, 2), 16)).Reverse();
            var name = Encoding.UTF8.GetBytes(Name);
            var bytes = new byte[] { 2, 0x01, 0x06, 17, 0x07 }.Concat(uuid).Concat(new[] { (byte)(name.Length + 1), (byte)0x09 }).Concat(name);
            return bytes.Concat(new byte[62]).Take(62).ToArray();
        }

        internal static void ResetBuffer() { lock (buffer) buffer.Clear(); }

        /// <summary>Bytes written to the RX characteristic: appended to the buffer; a whole "l#...#" message is shown and kept.</summary>
        internal static void Receive(byte[] value)
        {
            lock (buffer)
            {
                buffer.Append(Encoding.UTF8.GetString(value));
                var text = buffer.ToString();
                if (text.Length > 2 && text.StartsWith("l#") && text.EndsWith("#"))
                {
                    buffer.Clear();
                    lock (Messages) Messages.Add(text);
                    Console.WriteLine("wall LEDs: " + text);
                }
            }
        }

        /// <summary>Runs a radio callback shortly after, on a thread-pool thread (an exception there ends the process, as on Android).</summary>
        internal static void Later(Action callback, int milliseconds = 20)
        {
            Task.Delay(milliseconds).ContinueWith(_ => ThreadPool.QueueUserWorkItem(__ => callback()));
        }
    }

    public class BluetoothManager : Java.Lang.Object
    {
        internal BluetoothManager() { }

        public BluetoothAdapter Adapter { get; } = new BluetoothAdapter();
    }

    public sealed class BluetoothAdapter : Java.Lang.Object
    {
        readonly HashSet<ILeScanCallback> scans = new HashSet<ILeScanCallback>();

        internal BluetoothAdapter() { }

        public interface ILeScanCallback
        {
            void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord);
        }

        /// <summary>
        /// Always true in this stub, whatever the simulated radio's state; Android reports whether
        /// the adapter is actually turned on.
        /// </summary>
        public bool IsEnabled => true;

        public BluetoothLeScanner BluetoothLeScanner { get; } = new BluetoothLeScanner();

        public bool StartLeScan(ILeScanCallback callback)
        {
            lock (scans) if (!scans.Add(callback)) return false;
            // The wall is reported only once, 100 ms after the scan starts, whereas Android keeps
            // calling OnLeScan with advertisements for as long as the scan runs.
            SimulatedWall.Later(() => { lock (scans) if (!scans.Contains(callback)) return; callback.OnLeScan(SimulatedWall.Device, -60, SimulatedWall.Advertisement()); }, 100);
            return true;
        }

        public void StopLeScan(ILeScanCallback callback) { lock (scans) scans.Remove(callback); }
    }

    public sealed class BluetoothDevice : Java.Lang.Object
    {
        internal BluetoothDevice(string name, string address) { Name = name; Address = address; }

        public string Name { get; }

        public string Address { get; }

        public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback) => ConnectGatt(context, autoConnect, callback, BluetoothTransports.Auto);

        /// <summary>
        /// Context, autoConnect and transport are ignored here, and the connection always succeeds
        /// about 20 ms later; Android may instead report a failure status or, with autoConnect,
        /// wait until the device appears.
        /// </summary>
        public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback, BluetoothTransports transport)
        {
            var gatt = new BluetoothGatt(callback);
            SimulatedWall.Later(() => gatt.OnConnected());
            return gatt;
        }
    }

    public sealed class BluetoothGatt : Java.Lang.Object
    {
        BluetoothGattCallback callback;
        bool connected;

        internal BluetoothGatt(BluetoothGattCallback callback) { this.callback = callback; }

        /// <summary>Empty until DiscoverServices has finished, as on Android.</summary>
        public IList<BluetoothGattService> Services { get; } = new List<BluetoothGattService>();

        internal void OnConnected()
        {
            var cb = callback;
            if (cb == null) return;
            connected = true;
            SimulatedWall.ResetBuffer();
            cb.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Connected);
        }

        public bool DiscoverServices()
        {
            if (!connected) return false;
            SimulatedWall.Later(() =>
            {
                var cb = callback;
                if (cb == null) return;
                lock (Services)
                    if (Services.Count == 0)
                        Services.Add(new BluetoothGattService(Java.Util.UUID.FromString(SimulatedWall.ServiceUuid), new List<BluetoothGattCharacteristic>
                        {
                            new BluetoothGattCharacteristic(Java.Util.UUID.FromString(SimulatedWall.RxUuid), true),
                            new BluetoothGattCharacteristic(Java.Util.UUID.FromString(SimulatedWall.TxUuid), false),
                        }));
                cb.OnServicesDiscovered(this, GattStatus.Success);
            });
            return true;
        }

        /// <summary>Sends the characteristic's value (at most 20 bytes, the rest is cut as with the default MTU) to the wall.</summary>
        public bool WriteCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            var cb = callback;
            // Nothing here checks for an operation still in progress, so back-to-back writes are
            // accepted and WriteType is ignored, whereas Android's BluetoothGatt returns false
            // while an earlier write or discovery still awaits its callback.
            if (!connected || cb == null || characteristic == null || !characteristic.Writable || characteristic.Value == null) return false;
            SimulatedWall.Receive(characteristic.Value.Take(20).ToArray());
            SimulatedWall.Later(() => cb.OnCharacteristicWrite(this, characteristic, GattStatus.Success));
            return true;
        }

        public void Disconnect()
        {
            if (!connected) return;
            connected = false;
            SimulatedWall.ResetBuffer();
            // Delivered only while the callback is still registered: Close right after Disconnect drops it, as on Android.
            SimulatedWall.Later(() => callback?.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Disconnected));
        }

        public void Close() { connected = false; callback = null; }
    }

    public abstract class BluetoothGattCallback : Java.Lang.Object
    {
        public virtual void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState) { }

        public virtual void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status) { }

        public virtual void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status) { }
    }

    public class BluetoothGattService : Java.Lang.Object
    {
        internal BluetoothGattService(Java.Util.UUID uuid, IList<BluetoothGattCharacteristic> characteristics) { Uuid = uuid; Characteristics = characteristics; }

        public Java.Util.UUID Uuid { get; }

        public IList<BluetoothGattCharacteristic> Characteristics { get; }
    }

    public class BluetoothGattCharacteristic : Java.Lang.Object
    {
        internal BluetoothGattCharacteristic(Java.Util.UUID uuid, bool writable) { Uuid = uuid; Writable = writable; }

        internal bool Writable { get; }

        internal byte[] Value { get; private set; }

        public Java.Util.UUID Uuid { get; }

        public GattWriteType WriteType { get; set; } = GattWriteType.Default;

        public bool SetValue(byte[] value) { Value = value; return true; }
    }

    public enum GattStatus { Success = 0, InsufficientAuthentication = 5 }

    public enum ProfileState { Disconnected = 0, Connecting = 1, Connected = 2, Disconnecting = 3 }

    public enum GattWriteType { NoResponse = 1, Default = 2 }

    public enum BluetoothTransports { Auto = 0, Le = 2 }
}

namespace Android.Bluetooth.LE
{
    using System.Collections.Generic;

    public sealed class BluetoothLeScanner : Java.Lang.Object
    {
        readonly HashSet<ScanCallback> scans = new HashSet<ScanCallback>();

        internal BluetoothLeScanner() { }

        public void StartScan(ScanCallback callback)
        {
            lock (scans)
                if (!scans.Add(callback)) { SimulatedWall.Later(() => callback.OnScanFailed(ScanFailure.AlreadyStarted)); return; }
            var result = new ScanResult(SimulatedWall.Device, new ScanRecord(new List<Android.OS.ParcelUuid> { new Android.OS.ParcelUuid(Java.Util.UUID.FromString(SimulatedWall.ServiceUuid)) }));
            // As with StartLeScan, one result arrives 100 ms later and the record carries only the
            // service UUID, whereas Android reports matching advertisements repeatedly.
            SimulatedWall.Later(() => { lock (scans) if (!scans.Contains(callback)) return; callback.OnScanResult(ScanCallbackType.AllMatches, result); }, 100);
        }

        public void StopScan(ScanCallback callback) { lock (scans) scans.Remove(callback); }
    }

    public abstract class ScanCallback : Java.Lang.Object
    {
        public virtual void OnScanResult(ScanCallbackType callbackType, ScanResult result) { }

        public virtual void OnScanFailed(ScanFailure errorCode) { }
    }

    public sealed class ScanResult : Java.Lang.Object
    {
        internal ScanResult(BluetoothDevice device, ScanRecord scanRecord) { Device = device; ScanRecord = scanRecord; }

        public BluetoothDevice Device { get; }

        public ScanRecord ScanRecord { get; }
    }

    public sealed class ScanRecord : Java.Lang.Object
    {
        internal ScanRecord(IList<Android.OS.ParcelUuid> serviceUuids) { ServiceUuids = serviceUuids; }

        public IList<Android.OS.ParcelUuid> ServiceUuids { get; }
    }

    public enum ScanCallbackType { AllMatches = 1 }

    public enum ScanFailure { AlreadyStarted = 1, ApplicationRegistrationFailed = 2 }

    public enum ScanMode { Opportunistic = -1, LowPower = 0, Balanced = 1, LowLatency = 2 }
}

namespace Android.OS
{
    public sealed class ParcelUuid : Java.Lang.Object
    {
        public ParcelUuid(Java.Util.UUID uuid) { Uuid = uuid; }

        public Java.Util.UUID Uuid { get; }
    }
}
