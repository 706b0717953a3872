/*
 * Android BLE implementation of IBluetoothLE, registered as a Xamarin.Forms dependency and also
 * runnable as a bound Android Service. Connect checks permissions and hardware, registers an
 * adapter-state receiver, and starts a timed scan on the thread pool. During the scan, callbacks
 * collect devices that advertise a known service UUID into Services. When the scan ends, one
 * result connects straight away, several open a picker dialog, and none ends in Disconnect.
 * BluetoothCallback then discovers services, stores the RX characteristic and marks the link
 * connected, after which SendData writes a command in chunks paced by write callbacks.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.Content;
using Android.OS;
using Android.Runtime;
using IxdeTia.Extensions;
using ScanMode = Android.Bluetooth.LE.ScanMode;
using System.Collections.Generic;
using Android.Content.Res;
using Android.Media;
using System.Linq;

[assembly: Xamarin.Forms.Dependency(typeof(IxdeTia.Bluetooth))]
namespace IxdeTia
{
    /// <summary>
    /// Bound clients reach this instance through LocalBinder from OnBind. Per-connection fields
    /// below are reset by Disconnect and partly by Connect.
    /// </summary>
    [Service(Name = "bluetoothlegatt.BluetoothLeService", Enabled = true)]
    public class Bluetooth : Service, IBluetoothLE
    {
        public const int REQUEST_ENABLE_BT = 2;

        private LocalBinder binder;

        /// <summary>
        /// Cached by SetLeScanner only on API levels above 19. The non-KitKat scan path uses it for
        /// both StartScan and StopScan.
        /// </summary>
        private global::Android.Bluetooth.LE.BluetoothLeScanner leScanner;

        public event EventHandler DidConnect;
        public event EventHandler<BluetoothLE.ConnectionState> DidDisconnect;
        public event EventHandler<BluetoothLE.ConnectionState> StateChanged;
        public event EventHandler<BluetoothLE.ConnectionState> DidFailToConnect;
        public event EventHandler DidNotFindPeripheral;
        public event EventHandler FoundMutipleMoonBoards;

        /// <summary>
        /// Opened by the Device setter and set back to null in Disconnect. While it is non-null,
        /// assigning Device does not open another connection.
        /// </summary>
        public BluetoothGatt BluetoothGatt { get; private set; }
        /// <summary>
        /// Candidates from the current scan, at most one per device name. It is cleared when a scan
        /// starts and in Disconnect, and stays null when the constructor finds no BLE support.
        /// </summary>
        public List<BluetoothService> Services { get; set; } 
        private BluetoothCallback gattCallback;

        private readonly BluetoothAdapter btAdapter;
        private readonly BluetoothManager manager;
        private readonly LeBroadcastReceiver leBroadcastReceiver;

        /// <summary>
        /// These values match the adapter states carried in the STATE_CHANGED broadcast, which
        /// LeBroadcastReceiver compares against them.
        /// </summary>
        public const int STATE_TURNING_ON = 11;
        public const int STATE_ON = 12;
        public const int STATE_TURNING_OFF = 13;

        public const int STATE_DISCONNECTING = 3;
        public const int STATE_DISCONNECTED = 0;

        /// <summary>
        /// Guards RegisterReceiver so repeated Connect calls register once. Disconnect clears it
        /// after unregistering, so the next Connect registers again.
        /// </summary>
        private bool leReceiverRegistered;
        /// <summary>
        /// Disconnect can be reached from the GATT callback, the scan continuation, the receiver,
        /// OnUnbind and Dispose. This flag makes its cleanup run once until Connect clears it.
        /// </summary>
        private bool hasPerformedCleanup;
        private bool isConnected;
        private bool foundDevice;
        /// <summary>
        /// Set by RaiseDidFailToConnect. The scan continuation then disconnects instead of choosing
        /// a device.
        /// </summary>
        private bool scanFailed;
        /// <summary>
        /// Cancelling this source ends the scan wait early. The continuation still runs, so
        /// scanning stops and the results are handled at once.
        /// </summary>
        private System.Threading.CancellationTokenSource cancelScanToken;
        private BluetoothDevice device;
        public BluetoothDevice Device
        {
            get { return device; }
            set
            {
                device = value;

                // Connecting needs gattCallback, which the FoundDevice setter creates. Every shown
                // caller therefore sets FoundDevice = true before assigning Device.
                if (device.IsNotNull() && BluetoothGatt.IsNull())
                {
                    // On KitKat the connection is opened on the UI thread with the three-argument
                    // overload. Other versions pass BluetoothTransports.Le explicitly.
                    if (Build.VERSION.SdkInt == BuildVersionCodes.Kitkat)
                        Activity.RunOnUiThread(() =>
                        {
                            BluetoothGatt = Device.ConnectGatt(AppContext, false, gattCallback);
                            
                        });
                    else
                        BluetoothGatt = Device.ConnectGatt(AppContext, false, gattCallback, BluetoothTransports.Le);
                }
            }
        }

        /// <summary>
        /// Keyed by upper-case RX UUID. ProcessNextDataPart writes only to the first entry, and
        /// Disconnect empties it.
        /// </summary>
        public Dictionary<string, BluetoothGattCharacteristic> Characteristics = new Dictionary<string, BluetoothGattCharacteristic>();

        private LEScanCallback callback;
        private BluetoothLEScanCallback bluetoothLEScanCallback;

        /// <summary>
        /// Both properties read MainActivity statics, so MainActivity must be set up before this
        /// class is constructed or raises events.
        /// </summary>
        public Context AppContext => MainActivity.AppContext;
        public Activity Activity => MainActivity.AppMainActivity;

        public bool FoundDevice
        {
            get { return foundDevice; }
            set
            {
                foundDevice = value;

                // Setting false only stores the flag. Setting true cancels any pending scan wait
                // and creates the GATT callback once, reusing it across connections.
                if (foundDevice)
                {
                    cancelScanToken?.Cancel();
                    if (gattCallback.IsNull())
                        gattCallback = new BluetoothCallback(this);
                }
            }
        }

        public bool IsConnected
        {
            get { return isConnected; }
            set { isConnected = value; }
        }

        public BluetoothLE.ConnectionState State { get; set; }

        public Bluetooth()
        {
            // On devices below API 19 or without BLE, manager and adapter stay null and Services
            // stays null; Connect reports Unsupported for that case.
            if ((int)Build.VERSION.SdkInt >= 19 && MainActivity.AppContext.PackageManager.HasSystemFeature(global::Android.Content.PM.PackageManager.FeatureBluetoothLe))
            {
                Services = new List<BluetoothService>();
                manager = (BluetoothManager) AppContext.GetSystemService("bluetooth");
                btAdapter = manager.Adapter;
                // Exactly one scan callback exists per instance. KitKat uses the legacy adapter
                // ILeScanCallback, and later versions use a ScanCallback driven through leScanner.
                if (Build.VERSION.SdkInt == BuildVersionCodes.Kitkat)
                    bluetoothLEScanCallback = new BluetoothLEScanCallback(this);
                else
                    callback = new LEScanCallback(this);

                leBroadcastReceiver = new LeBroadcastReceiver(this);
            }
        }

        private void SetLeScanner()
        {
            // Keeps the first non-null scanner the adapter returns. A call made while no scanner
            // is available leaves it null, so a later Connect can fill it.
            if (btAdapter.BluetoothLeScanner.IsNotNull() && leScanner.IsNull())
                leScanner = btAdapter.BluetoothLeScanner;
        }

        /// <summary>
        /// The Raise methods are called from the scan continuation and GATT callbacks, so each one
        /// invokes its event on the UI thread.
        /// </summary>
        public void RaiseFailToFindMoonboard()
        {
            Activity.RunOnUiThread(() => DidNotFindPeripheral?.Invoke(this, EventArgs.Empty));
        }

        public void RaiseStateChanged(BluetoothLE.ConnectionState state)
        {
            Activity.RunOnUiThread(() => StateChanged?.Invoke(this, state));
        }

        public void RaiseDidConnect()
        {
            Activity.RunOnUiThread(() => DidConnect?.Invoke(this, EventArgs.Empty));
        }

        public void RaiseDidFailToConnect(BluetoothLE.ConnectionState state)
        {
            // Flagging and cancelling here makes a still-pending scan wait finish immediately. The
            // continuation then takes its Disconnect branch.
            scanFailed = true;
            cancelScanToken?.Cancel();
            Activity.RunOnUiThread(() => DidFailToConnect?.Invoke(this, state));
        }

        public void RaiseDidFindMultipleMoonBoards()
        {
            // The list shows device names in Services order, so the tapped index e.Which selects
            // the matching entry. Cancel only clears Services; it neither disconnects nor raises
            // an event.
            Activity.RunOnUiThread(() =>
            {
                FoundMutipleMoonBoards?.Invoke(this, EventArgs.Empty);

                AlertDialog dialog = null;
                AlertDialog.Builder builder = new AlertDialog.Builder(MainActivity.AppMainActivity);
                builder.SetSingleChoiceItems(Services.Select(it => it.Device.Name).ToArray(), -1, (sender, e) =>
                {
                    // FoundDevice must come before Device, so that gattCallback exists when the
                    // Device setter connects.
                    FoundDevice = true;
                    Device = Services.ElementAt(e.Which).Device;
                    dialog.Dismiss();
                });
                builder.SetIcon(Resource.Drawable.iBoardBlue);
                builder.SetNegativeButton("Cancel", (sender, e) => { Services.Clear(); });
                builder.SetTitle("Select MoonBoard");
                dialog = builder.Create();
                dialog.Show();
            });
        }

        public void RaiseDidDisconnect(BluetoothLE.ConnectionState state)
        {
            Activity.RunOnUiThread(() => DidDisconnect?.Invoke(this, state));
        }

        public void Connect()
        {
            // Resetting both flags lets a later Disconnect clean up again and lets the next scan
            // choose a device. Without Bluetooth permissions the method returns without raising
            // anything.
            hasPerformedCleanup = false;
            scanFailed = false;

            if (((MainActivity)Activity).HasBluetoothPermissions())
            {
                if (manager.IsNull())
                {
                    RaiseStateChanged(BluetoothLE.ConnectionState.Unsupported);
                    return;
                }

                if (btAdapter.IsNull())
                {
                    RaiseStateChanged(BluetoothLE.ConnectionState.Unsupported);
                    return;
                }

                if ((int)Build.VERSION.SdkInt > 19)
                    SetLeScanner();

                cancelScanToken = new System.Threading.CancellationTokenSource();

                // The receiver is registered before the IsEnabled check. If Bluetooth is off, the
                // STATE_ON broadcast can still call Connect again once the user turns it on.
                if (!leReceiverRegistered)
                {
                    using (var filter = new IntentFilter("android.bluetooth.adapter.action.STATE_CHANGED"))
                    {
                        AppContext.RegisterReceiver(leBroadcastReceiver, filter);
                    }
                    leReceiverRegistered = true;
                }

                if (!btAdapter.IsEnabled)
                {
                    RaiseStateChanged(BluetoothLE.ConnectionState.PoweredOff);
                    return;
                }

                // The scan runs on a thread pool task and is not awaited, so Connect returns
                // immediately.
                Task.Factory.StartNew(async () =>
                {
                    await ScanForDeviceAsync(cancelScanToken.Token);
                }).ConfigureAwait(false);
            }
        }

        private async Task ScanForDeviceAsync(System.Threading.CancellationToken token)
        {
            // Clearing first means only devices seen during this scan can be chosen.
            Services.Clear();

            if (Build.VERSION.SdkInt == BuildVersionCodes.Kitkat)
            {
                btAdapter.StartLeScan((global::Android.Bluetooth.BluetoothAdapter.ILeScanCallback)bluetoothLEScanCallback);
            }
            else
            {
                leScanner.StartScan((ScanCallback)callback);    
            }
            // The scan waits App.Settings.BluetoothTimeout seconds, or less if the token is
            // cancelled. ContinueWith runs either way, so scanning always stops here. For example,
            // two boards found leads to the picker dialog. Zero found with no cancellation raises
            // DidNotFindPeripheral and then disconnects.
            await Task.Delay(TimeSpan.FromSeconds(App.Settings.BluetoothTimeout), token).ContinueWith(it =>
            {
                try
                {
                    if (Build.VERSION.SdkInt == BuildVersionCodes.Kitkat)
                    {
                        btAdapter.StopLeScan((global::Android.Bluetooth.BluetoothAdapter.ILeScanCallback)bluetoothLEScanCallback);
                    }
                    else
                    {
                        leScanner.StopScan((ScanCallback)callback);
                    }

                    if (!scanFailed)
                    {
                        if (Services.Count > 0)
                        {
                            if (Services.Count == 1)
                            {
                                FoundDevice = true;
                                Device = Services[0].Device;
                            }
                            else
                            {
                                RaiseDidFindMultipleMoonBoards();
                            }
                        }
                        else
                        {
                            // A cancelled token means Disconnect or a found device ended the wait,
                            // so no "not found" event is raised.
                            if (!token.IsCancellationRequested)
                                RaiseFailToFindMoonboard();
                            Disconnect();
                        }
                    }
                    else
                    {
                        Disconnect();
                    }
                }
                catch (Java.Lang.IllegalStateException)
                {
                    RaiseStateChanged(BluetoothLE.ConnectionState.PoweredOff);
                }
            });
        }

        public void Disconnect()
        {
            // scanFailed is reset on every call. The rest of the cleanup runs only once per
            // Connect, so repeated calls from different callbacks raise DidDisconnect once.
            scanFailed = false;
            if (!hasPerformedCleanup)
            {
                // Cancelling ends a running scan wait. The continuation's own Disconnect call then
                // finds the cleanup already done.
                cancelScanToken?.Cancel();
                cancelScanToken = null;
                hasPerformedCleanup = true;
                leReceiverRegistered = false;
                FoundDevice = false;
                IsConnected = false;
                Services?.Clear();

                try
                {
                    // UnregisterReceiver throws when the receiver is not registered, for example
                    // when Connect returned before registering it. That exception is ignored.
                    AppContext.UnregisterReceiver(leBroadcastReceiver);
                }
                catch (Exception)
                {

                }

                Characteristics.Clear();

                if (BluetoothGatt.IsNotNull())
                {
                    // The GATT is disconnected, closed and set to null, so a later Device
                    // assignment opens a fresh connection.
                    BluetoothGatt.Disconnect();
                    BluetoothGatt.Close();
                    BluetoothGatt = null;
                }

                RaiseDidDisconnect(BluetoothLE.ConnectionState.Disconnected);
            }
        }

        public void SendData(string command)
        {
            // Assigning a new enumerator drops any unsent parts of an earlier command. Only the
            // first part is written here; OnCharacteristicWrite drives the rest. For example, if
            // ToArrayAtSize(20) gives parts of 20, 20 and 5 characters, three writes happen in
            // sequence.
            if (IsConnected && command.IsNotEmpty())
            {
                dataParts = command.ToArrayAtSize(20).GetEnumerator();
                ProcessNextDataPart();
              
            }
        }
        System.Collections.Generic.IEnumerator<string> dataParts;
        public void ProcessNextDataPart()
        {
            // This relies on a stored characteristic and an open GATT. Both exist once
            // DiscoverGattService has set IsConnected. When no parts remain, the enumerator is
            // released.
            if (dataParts.IsNotNull() && dataParts.MoveNext())
            {
                var characteristic = Characteristics.First().Value;
                characteristic.SetValue(dataParts.Current.ToJavaByteArray());

                BluetoothGatt.WriteCharacteristic(characteristic);
            }
            else
            {
                ClearDataToSend();
            }
        }
        public void ClearDataToSend()
        {
            dataParts = null;
        }

        public override IBinder OnBind(Intent intent)
        {
            // Each bind creates a new LocalBinder around this same instance.
            binder = new LocalBinder(this);
            return binder;
        }

        public override bool OnUnbind(Intent intent)
        {
            // Unbinding and disposal both tear down the scan, receiver and GATT connection through
            // Disconnect.
            Disconnect();
            return base.OnUnbind(intent);
        }

        protected override void Dispose(bool disposing)
        {
            Disconnect();
            base.Dispose(disposing);
        }

        public IList<BluetoothGattService> GetSupportedGattServices()
        {
            // Returns null when no connection is open.
            if (BluetoothGatt.IsNotNull())
                return BluetoothGatt.Services;
            return null;
        }
    }

    /// <summary>
    /// Lets code that binds the service get the Bluetooth instance directly.
    /// </summary>
    public class LocalBinder : Binder
    {
        private readonly Bluetooth service;

        public LocalBinder(Bluetooth service)
        {
            this.service = service;
        }

        public Bluetooth GetService()
        {
            return service;
        }
    }

    public class LeBroadcastReceiver : BroadcastReceiver
    {
        private readonly Bluetooth bluetooth;

        public LeBroadcastReceiver(Bluetooth bluetooth)
        {
            this.bluetooth = bluetooth;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.Action == "android.bluetooth.adapter.action.STATE_CHANGED")
            {
                // The int.MinValue default matches neither constant, so a broadcast without the
                // state extra is ignored.
                int state = intent.GetIntExtra("android.bluetooth.adapter.extra.STATE", int.MinValue);

                if (state == Bluetooth.STATE_ON)
                {
                    bluetooth.Connect();
                }
                else if (state == Bluetooth.STATE_TURNING_OFF)
                {
                    // Disconnect unregisters the receiver, and Connect registers it again. The
                    // later STATE_ON broadcast can then restart scanning.
                    bluetooth.Disconnect();
                    bluetooth.Connect();
                }
            }
        }
    }


    public class BluetoothCallback : BluetoothGattCallback
    {
        private readonly Bluetooth bluetooth;

        public BluetoothCallback(Bluetooth bluetooth)
        {
            this.bluetooth = bluetooth;
        }

        /// <summary>
        /// A successful write waits 50 ms before sending the next part, which paces the chunks. Any
        /// failure status discards the remaining parts.
        /// </summary>
        public override async void OnCharacteristicWrite(global::Android.Bluetooth.BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, [GeneratedEnum] GattStatus status)
        {
            base.OnCharacteristicWrite(gatt, characteristic, status);
            if (status == GattStatus.Success)
            {
                await Task.Delay(50);
                bluetooth.ProcessNextDataPart();
            }
            else
            {
                bluetooth.ClearDataToSend();
            }
        }

        /// <summary>
        /// The status argument is ignored. Connected starts service discovery, whose result arrives
        /// in OnServicesDiscovered, and Disconnected or Disconnecting runs the full cleanup.
        /// </summary>
        public override void OnConnectionStateChange(BluetoothGatt gatt, [GeneratedEnum] GattStatus status, [GeneratedEnum] ProfileState newState)
        {
            switch (newState)
            {
                case ProfileState.Connected:
                    gatt.DiscoverServices();
                    break;
                case ProfileState.Disconnected:
                case ProfileState.Disconnecting:
                    bluetooth.Disconnect();
                    break;
                case ProfileState.Connecting:
                    break;

            }
        }

        /// <summary>
        /// Only a successful discovery can mark the link connected. A failure leaves IsConnected
        /// false and reports the mapped state.
        /// </summary>
        public override void OnServicesDiscovered(BluetoothGatt gatt, [GeneratedEnum] GattStatus status)
        {
            if (status == GattStatus.Success)
            {
                DiscoverGattService();
            }
            else
            {
                bluetooth.IsConnected = false;
                bluetooth.RaiseDidFailToConnect(ConnectionStateFromGattStatus(status));
            }
        }

        private static BluetoothLE.ConnectionState ConnectionStateFromGattStatus(GattStatus status)
        {
            // Only InsufficientAuthentication maps to Unsupported; every other failure status maps
            // to Unknown.
            BluetoothLE.ConnectionState state = BluetoothLE.ConnectionState.Unknown;
            if (status == GattStatus.InsufficientAuthentication)
                state = BluetoothLE.ConnectionState.Unsupported;

            return state;
        }

        private void DiscoverGattService()
        {
            // UUIDs are compared as upper-case dashed strings, so ServiceUuids and RxUuids entries
            // must use that form. After the first matching RX characteristic sets IsConnected,
            // later matches are skipped. One characteristic is therefore stored and DidConnect
            // fires once per connection.
            foreach (var service in bluetooth.GetSupportedGattServices())
            {
                if (BluetoothLE.ServiceUuids.FirstOrDefault(s => s == service.Uuid.ToString().ToUpper()) != null)
                {
                    service.Characteristics.ForEach(c =>
                        {
                            string matchingRxUuid = BluetoothLE.RxUuids.FirstOrDefault(s => s == c.Uuid.ToString().ToUpper());

                            if (matchingRxUuid.IsNotNull() && !bluetooth.IsConnected)
                            {
                                // The RX characteristic is switched to write without response
                                // before it is stored for SendData.
                                c.WriteType = GattWriteType.NoResponse;

                                if (!bluetooth.Characteristics.ContainsKey(matchingRxUuid))
                                    bluetooth.Characteristics.Add(matchingRxUuid, c);

                                bluetooth.IsConnected = true;
                                bluetooth.RaiseDidConnect();
                            }

                        });
                }
            }
        }

    }

    /// <summary>
    /// A device found during a scan, chosen later by index or as the single result.
    /// </summary>
    public class BluetoothService
    {
        public BluetoothDevice Device { get; set; }
        public string ServiceUuid { get; set; }
    }

    public class BluetoothLEScanCallback : Java.Lang.Object, BluetoothAdapter.ILeScanCallback
    {
        private Bluetooth blueTooth;

        public BluetoothLEScanCallback(Bluetooth blueTooth)
        {
            this.blueTooth = blueTooth;
        }

        /// <summary>
        /// Used only on KitKat. The raw advertisement is reversed and hex-encoded, so 128-bit
        /// UUIDs, which are sent little-endian, read in their usual byte order. A device counts as
        /// found when that hex text contains a known service UUID with its dashes removed and no
        /// device of the same name is already listed.
        /// </summary>
        public void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord)
        {
            if (scanRecord.IsNotNull())
            {
                var hexString = BytesToHex(scanRecord);

                if (hexString.IsNotEmpty())
                {
                    hexString = hexString.Replace("-", string.Empty);

                    if (BluetoothLE.ServiceUuids.FirstOrDefault(s => hexString.Contains(s.Replace("-", string.Empty))).IsNotEmpty()
                        && blueTooth.Services.FirstOrDefault(it => it.Device.Name == device.Name).IsNull())
                        blueTooth.Services.Add(new BluetoothService { Device = device });
                }
            }
        }

        private static string BytesToHex(byte[] bytes)
        {
            // BitConverter.ToString gives upper-case hex pairs separated by dashes. For example,
            // bytes 01 AB become "AB-01" after reversing, which the caller turns into "AB01".
            return BitConverter.ToString(bytes.Reverse().ToArray());
        }
    }

    public class LEScanCallback : ScanCallback
    {
        private Bluetooth blueTooth;

        public LEScanCallback(Bluetooth blueTooth)
        {
            this.blueTooth = blueTooth;
        }

        /// <summary>
        /// Called for each advertisement received. Matching is by upper-cased service UUID, and the
        /// device-name check keeps each name to one entry.
        /// </summary>
        public override void OnScanResult([GeneratedEnum] ScanCallbackType callbackType, ScanResult result)
        {
            if (result.IsNotNull() && result.ScanRecord.IsNotNull() && result.ScanRecord.ServiceUuids.IsNotNull())
                result.ScanRecord.ServiceUuids.ForEach(it =>
                {
                    if (it.IsNotNull() && it.Uuid.IsNotNull() && BluetoothLE.ServiceUuids.FirstOrDefault(s => s == it.Uuid.ToString().ToUpper()).IsNotNull() && blueTooth.Services.FirstOrDefault(d => d.Device.Name == result.Device.Name).IsNull())
                    {
                        blueTooth.Services.Add(new BluetoothService { Device = result.Device });
                    }
                });
        }

        public override void OnScanFailed([GeneratedEnum] ScanFailure errorCode)
        {
            base.OnScanFailed(errorCode);
            var state = BluetoothLE.ConnectionState.Unknown;

            if (errorCode == ScanFailure.ApplicationRegistrationFailed)
            {
                // A registration failure is reported as ApplicationRegistrationFailed; all other
                // scan errors are reported as Unknown.
                state = BluetoothLE.ConnectionState.ApplicationRegistrationFailed;
            }
            
            // This goes through RaiseDidFailToConnect, so the pending scan wait ends and the scan
            // continuation disconnects.
            blueTooth.RaiseDidFailToConnect(state);
        }
    }
}
